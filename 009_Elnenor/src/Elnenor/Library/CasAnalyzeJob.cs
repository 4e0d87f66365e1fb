/*
 * Describes a bin analysis job. AnalyzeBinParameters carries the project, the selected object, the
 * flags and option numbers choosing which work to redo, and the scheduling, recurrence and expiry
 * settings; CasAnalyzeJob pairs those parameters with a job ID and a status. Both types use binary
 * serialization: a field marked OptionalField may be absent from the data being read and then
 * keeps its default, while any other field must be present. The analyzer and tag on a job are
 * skipped by serialization. GetSummary flattens the parameters into one semicolon-separated
 * string.
 */
using System;


namespace Elnenor.Library
{
    [Serializable]
    public class AnalyzeBinParameters
    {
        public string ProjectID;
        public int SelectedObjectID;
        public string ProjectName;
        public string SelectedObjectName;
        /// <summary>
        /// OptionalField covers only the one field that follows it, so ResetMetadata and the flags
        /// after it, up to Transcode, are not optional.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public bool ResetThumbnail;
        public bool ResetMetadata;
        public bool ReloadMetadatafromMetadataFile;
        public bool CreateTranscript;
        public bool AnalyzeForAI;
        public bool ResetProxy;
        public bool ResetWebProxy;
        public bool ResetStoryboard;
        [System.Runtime.Serialization.OptionalField]
        public bool Transcode;
        [System.Runtime.Serialization.OptionalField]
        public bool CreateFileSignature;
        public bool ApplyToSubBins;

        public bool IsArchiveProject;

        /// <summary>
        /// Only ResetThumbnailOption is optional; the option fields below it must be present in
        /// serialized data.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public int ResetThumbnailOption;
        public int ResetProxyOption;
        public int ResetWebProxyOption;
        public int ResetStoryboardOption;
        public int ResetIndexOption;
        public int ResetChecksumOption;
        public bool ResetOCRAnalysis;
        /// <summary>
        /// New instances start immediately and have zero Duration and WaitPeriod unless a caller
        /// changes them.
        /// </summary>
        public bool StartImmediately = true;
        public DateTime StartDate;
        public DateTime EndDate;
        public DateTime StartTime;
        public DateTime EndTime;
        public int PeriodUnit;
        public int UnitCount;
        public JobRecurrence Recurrence;
        public TimeSpan Duration=TimeSpan.Zero;
        public TimeSpan WaitPeriod = TimeSpan.Zero;
        public Elnenor.Servers.MPS.JobExpirationType MPSJobExpirationType;
        public DateTime MPSJobExpireDate;
        public TimeSpan MPSJobExpireDuration;


        /// <summary>
        /// A negative option means no index reset; 0 or more means reset. For example,
        /// ResetIndexOption = -1 gives false, and 0 or 2 gives true.
        /// </summary>
        public bool ResetIndex
        {
            get { return ResetIndexOption > -1; }
        }
        /// <summary>
        /// Follows the same rule as ResetIndex: -1 gives false, and 0 or more gives true.
        /// </summary>
        public bool ResetChecksum
        {
            get { return ResetChecksumOption > -1; }
        }
        public bool EnableFilter;
        public CasSearch Filter;

        [System.Runtime.Serialization.OptionalField]
        public bool DeleteAsset;
        [System.Runtime.Serialization.OptionalField]
        public bool DeleteAssetWithSource;

        /// <summary>
        /// Most flags are reduced to the first letter of "True" or "False", so each appears as T or
        /// F. ResetIndex, CreateTranscript and AnalyzeForAI are written in full. Dates and times
        /// use the current culture's short formats. A result starts like
        /// "Obj=12;Name=Clips;Mtdt=T;Thm=F;...". EndDate, EndTime, the filter and the delete flags
        /// are not part of the string.
        /// </summary>
        public string GetSummary()
        {
            // A null SelectedObjectName is joined as an empty string, which gives "Name=;".
            string str = "Obj=" + this.SelectedObjectID.ToString() + ";Name=" + this.SelectedObjectName + ";Mtdt=" + this.ResetMetadata.ToString().Substring(0, 1);
            str += ";Thm=" + this.ResetThumbnail.ToString().Substring(0, 1);
            str += ";Prx=" + this.ResetProxy.ToString().Substring(0, 1) + ";WPrx=" + this.ResetWebProxy.ToString().Substring(0, 1) + ";Sb=" + this.ResetStoryboard.ToString().Substring(0, 1);
            str += ";Trns=" + this.Transcode.ToString().Substring(0, 1) + ";Indx=" + this.ResetIndex.ToString() + ";SubBins=" + this.ApplyToSubBins.ToString().Substring(0, 1);
            str += ";PrxOp=" + this.ResetProxyOption.ToString() + ";WPrxOp=" + this.ResetWebProxyOption.ToString() + ";SbOp=" + this.ResetStoryboardOption.ToString() + ";IndxOp=" + this.ResetIndexOption.ToString() +
                ";ChecksumOp=" + ResetChecksumOption.ToString();
            str += ";OCRAnl=" + this.ResetOCRAnalysis.ToString().Substring(0, 1) + ";StrNow=" + this.StartImmediately.ToString().Substring(0, 1) + ";MPSJbExpType=" + this.MPSJobExpirationType.ToString();
            str += ";MPSJbExpDt=" + this.MPSJobExpireDate.ToShortDateString() + ";MPSJbExpDur=" + this.MPSJobExpireDuration.ToString();
            str += ";StDt=" + this.StartDate.ToShortDateString() + ";StTm=" + this.StartTime.ToShortTimeString();
            str += ";Dur=" + this.Duration.ToString() + ";WtPer=" + this.WaitPeriod.ToString() +  ";PerU=" + this.PeriodUnit.ToString() + ";UCnt=" + this.UnitCount.ToString();
            str += ";Rcr=" + this.Recurrence.ToString() + ";Transcribe=" + this.CreateTranscript.ToString();
            str += ";AnalyzeForAI=" + this.AnalyzeForAI.ToString();
            return str;
        }
    }

    [Serializable]
    public class CasAnalyzeJob
    {
        public string JobID;                                // unique identifier for the job in CDS

        public CasAnalyzeJobStatus Status;                 // status of the job
        /// <summary>
        /// The parameters are serialized with the job, so every field of AnalyzeBinParameters must
        /// stay serializable too.
        /// </summary>
        public AnalyzeBinParameters AnalyzeParameters;

        public int PercentCompleted;                        // for internal use, not persisted in CDS

        [NonSerialized]
        public CasBinAnalyzer Analyzer;                    // runtime-only, not serialized or persisted in CDS

        [NonSerialized]
        public object Tag;                                  // runtime-only, not serialized or persisted in CDS
    }
}
