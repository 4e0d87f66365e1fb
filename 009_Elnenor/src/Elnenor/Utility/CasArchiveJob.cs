/*
 * Defines the serializable records that carry an archive server job between client and server:
 * share credentials, per-source credentials for joins, retrieve settings, the job itself, and the
 * CasArchivePackage envelope that holds the job. A caller builds a package, whose constructor
 * creates the job; it sets the package's Type, which is copied onto the job, fills in the job's
 * properties, and turns the package into bytes with ToByteArray. The receiving side rebuilds it
 * with FromByteArray. Both Clone methods are shallow member copies, so any reference-typed member
 * is shared between the original and the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Media.Transcode;
using MI2Settings;

namespace Elnenor.Utility
{
    /// <summary>
    /// Credentials for reaching a network share: x is the user name (domain-qualified when it
    /// holds a backslash), y the domain, z the password, m whose credentials these are, k the
    /// share root they are for.
    /// IsRemote marks a share on another machine rather than an archive server's own disk.
    /// </summary>
    [Serializable]
    public class CasNetConnParam
    {
        public string x;
        public string y;
        public string z;
        public CasSessionUserType m;
        /// <summary>The share root these credentials are tried on.</summary>
        public string k;
        public bool IsRemote;

        /// <summary>
        /// Every field is a string, an enum or a bool, so this shallow copy shares nothing mutable
        /// with the original. Changing a field on the copy never affects the original.
        /// </summary>
        public CasNetConnParam Clone()
        {
            return (CasNetConnParam)MemberwiseClone();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(y) || (x != null && x.Contains("\\")) ? x : y + "\\" + x;
        }
    }

    /// <summary>
    /// A source file of a join job and the credentials to reach it.
    /// </summary>
    [Serializable]
    public class NetworkConnectionParam
    {
        /// <summary>
        /// One entry of a job's NetworkConnectionParams list, so each source path of a join can
        /// have its own credentials.
        /// </summary>
        public string sourcePath;
        public CasNetConnParam NetworkConParam;
    }





    /// <summary>
    /// Where and how an archive request is retrieved: target folder, which files (source, proxy,
    /// storyboard), transcoding by asset kind, trimming, and the objects it applies to.
    /// </summary>
    [Serializable]
    public class CasRetrieveParam
    {
        /// <summary>
        /// The object list starts empty rather than null, and trimming starts off. This only holds
        /// for instances built through this constructor.
        /// </summary>
        public CasRetrieveParam()
        {
            RetrieveObjList = new CasObjectCollection();
            Trim = MtsTrimMode.NoTrim;
        }

        public string FolderPath { get; set; }
        public string NameFormat { get; set; }
        public bool FormatterEnable { get; set; }
        public string AVIDContentFolder { get; set; }
        public bool RunLocal { get; set; }
        public bool FromPrepare { get; set; }
        public bool OnlyFile { get; set; }
        public bool OnlyProxy { get; set; }
        public bool RetrieveProxy { get; set; }
        public bool RetrieveStoryboard { get; set; }
        public bool DownloadProxyAtOnce { get; set; }
        public bool Transcode { get; set; }
        public MtsTranscodeProfile VideoProfile { get; set; }
        public MtsTranscodeProfile AudioProfile { get; set; }
        public MtsTranscodeProfile ImageProfile { get; set; }
        public MtsTranscodeProfile SequenceProfile { get; set; }
        public MtsOverlaySettings VideoOverlay { get; set; }
        public MtsOverlaySettings ImageOverlay { get; set; }
        public MtsOverlaySettings SequenceOverlay { get; set; }
        public MtsTrimMode Trim { get; set; }
        public bool TrimSequence { get; set; }
        public CasTrimParamater TrimParam { get; set; }

        /// <summary>
        /// This field and the object list below are marked NonSerialized. A formatter that honors
        /// the attribute leaves them out, so the receiving side must not count on them after a
        /// round trip.
        /// </summary>
        [NonSerialized]
        private CasObject m_SelectedBin;
        public CasObject SelectedBin { get { return m_SelectedBin; } set { m_SelectedBin = value; } }

        [NonSerialized]
        private CasObjectCollection m_RetrieveObjList;
        public CasObjectCollection RetrieveObjList { get { return m_RetrieveObjList; } set { m_RetrieveObjList = value; } }

        /// <summary>
        /// A copy for one job: the settings are copied, the object list is shared.
        /// </summary>
        public CasRetrieveParam Clone()
        {
            // Besides the object list, the transcode profiles, overlays, TrimParam and SelectedBin
            // are also shared by reference. Only the value-typed and string properties become
            // independent, so changing a profile through one copy changes it for every copy.
            return (CasRetrieveParam)MemberwiseClone();
        }
    }

    /// <summary>
    /// One archive server job (archive, retrieve, proxy, join, delete...): which object, which
    /// files from and to where, how (transcode, trim, move), with which credentials, for which
    /// storage, and how it went. It travels inside a CasArchivePackage between client and server.
    /// </summary>
    [Serializable]
    public class CasArchiveJob
    {
        /// <summary>
        /// Each instance gets a new random JobID, so two jobs built separately never share an ID. A
        /// job that is cloned or deserialized keeps the ID it already had.
        /// </summary>
        public CasArchiveJob()
        {
            // A new job is an Archive job with New file creation and no trimming. Its time added
            // is the local time at construction.
            JobID = Guid.NewGuid().ToString();
            ProgressArg = new MtsProgressArg();
            Type = CasArchiveCommand.Archive;
            Task = CasArchiveCommand.Archive;
            FileCreationType = CasFileCreationType.New;
            Trim = MtsTrimMode.NoTrim;
            // The four object ID properties and RefObjectID start at -1 rather than 0. Code that
            // checks whether an ID was set compares against -1.
            ObjectID = -1;
            ExistingObjectID = -1;
            ParentObjectID = -1;
            MainParentObjectID = -1;
            RefObjectID = -1;
            // MinValue stands for no folder date given.
            FolderDate = DateTime.MinValue;
            TimeAdded = DateTime.Now;
            ErrorCode = CasMasError.None;
        }

        // identity
        public string JobID { get; set; }
        public string JobDisplayName { get; set; }
        public CasArchiveCommand Type { get; set; }
        public CasArchiveCommand Task { get; set; }
        public string Name { get; set; }
        public string ObjectGUID { get; set; }
        public int ObjectID { get; set; }
        public CasObjectType ObjectType { get; set; }
        public CasObjectType AssetType { get; set; }
        public int ExistingObjectID { get; set; }
        public string ParentObjectGUID { get; set; }
        public int ParentObjectID { get; set; }
        public string MainParentObjectGUID { get; set; }
        public int MainParentObjectID { get; set; }
        public bool ParentDeleting { get; set; }
        public string OwnerProjectGUID { get; set; }
        public int RefObjectID { get; set; }
        public string RefProjectGUID { get; set; }
        public string RequestGUID { get; set; }
        public string ILMRuleGUID { get; set; }
        public string ILMRuleName { get; set; }
        public string ConnectionID { get; set; }
        public string OwnerComputerName { get; set; }
        public string CurrentUserID { get; set; }
        public string CurrentUserName { get; set; }
        public string CurrentWindowsUserName { get; set; }
        public bool FromElnenorOnline { get; set; }
        public bool FromBatchTranscode { get; set; }
        public object Tag { get; set; }
        public DateTime TimeAdded { get; set; }

        // what to do
        public CasFileCreationType FileCreationType { get; set; }
        public MtsFileAccessType FileAccessType { get; set; }
        public bool ArcFile { get; set; }
        public bool ArcProxy { get; set; }
        public bool ArcWebProxy { get; set; }
        public bool RetFile { get; set; }
        public bool RetProxy { get; set; }
        public bool ProxyFirst { get; set; }
        public bool OnlyRetrieveProxy { get; set; }
        public bool Move { get; set; }
        public ArrayList MoveSourceList { get; set; }
        public bool CanDelete { get; set; }
        public bool DeleteSourceAfterCreateProxy { get; set; }
        public bool DoNotPush { get; set; }
        public bool DoNotReplaceIP { get; set; }
        public bool DoNotConvertIPFrom { get; set; }
        public bool AutoFolderCreation { get; set; }
        public DateTime FolderDate { get; set; }
        public bool IsArchiveRequested { get; set; }
        public bool IsOfflineArchive { get; set; }
        public bool IsProxyOfflineArchive { get; set; }
        public bool SourceIsOffline { get; set; }
        public bool RunLocal { get; set; }
        public MtsSharedArhiving ShareArchiving { get; set; }
        public MtsDoubleCopyOfflineState DoubleCopyOfflineState { get; set; }
        /// <summary>1: update the file size after the job; 3: also for the proxy.</summary>
        public int UpdateFileSizeParam { get; set; }
        public CasRetrieveParam RetrieveParam { get; set; }
        public string RetrieveFolder { get; set; }
        public string RetrieveProxyPath { get; set; }

        // paths
        public string ArchiveSourcePath { get; set; }
        public string ArchiveProxyPath { get; set; }
        public string LocalArchiveSourcePath { get; set; }
        public string LocalArchiveProxyPath { get; set; }
        public string DestinationPath { get; set; }
        public string ProxyDestinationPath { get; set; }
        public string WebProksiArchivePath { get; set; }
        public string WebProksiDestinationPath { get; set; }
        public string WebProksiLocalArchivePath { get; set; }
        public string TempSourcePath { get; set; }
        public string FormerPath { get; set; }
        public string DoubleCopyPath { get; set; }
        public string DoubleCopyProxyPath { get; set; }
        public string IndexFilePath { get; set; }
        public string ArchiveEntryID { get; set; }
        /// <summary>
        /// DiskSerialNumber is the key by which the server side looks up the target disk, for
        /// example through GetDiskBySerialNumber of the server list.
        /// </summary>
        public long DiskSerialNumber { get; set; }
        /// <summary>Bytes the job moves; a field so file-name helpers can add to it by ref.</summary>
        public long TotalLength;

        // attachments
        public int AttachmentID { get; set; }
        public string AttachmentName { get; set; }
        public string AttachmentPath { get; set; }
        public string AttachmentTag { get; set; }

        // transcode / trim / join
        public bool Transcode { get; set; }
        public bool TranscodeAsAttach { get; set; }
        public string TranscodeEx { get; set; }
        public string ProxyTranscodeEx { get; set; }
        public MtsTranscodeProfile TranscodeProfile { get; set; }
        public MtsTranscodeProfile ProxyProfile { get; set; }
        public MtsTranscodeProfile WebProxyProfile { get; set; }
        public MtsOverlaySettings TranscodeOverlay { get; set; }
        public MtsOverlaySettings ProxyOverlay { get; set; }
        public MtsOverlaySettings WebProxyOverlay { get; set; }
        public MtsTrimMode Trim { get; set; }
        public CasTrimParamater TrimParam { get; set; }
        public CasTrimParamater ProxyTrimParam { get; set; }
        public List<AVJoinItem> JoinList { get; set; }
        public string AVIDContentFolder { get; set; }
        public string MpsIP { get; set; }
        public Elnenor.Servers.MPS.MPSPackage MpsPackage { get; set; }

        // credentials
        public CasNetConnParam ConnectionParam { get; set; }
        public CasNetConnParam ConnectionParamForSource { get; set; }
        public CasNetConnParam ConnectionParamForSourceArchive { get; set; }
        public CasNetConnParam RemoteConnectionParam { get; set; }
        public List<NetworkConnectionParam> NetworkConnectionParams { get; set; }

        // storage kinds
        public bool IsCacheA { get; set; }
        public string CacheAServer { get; set; }
        public string CacheAUser { get; set; }
        public string CacheAPassword { get; set; }
        public bool IsFlashNetSGL { get; set; }
        public ArchiveFlashNetSettings FlashNetSettings { get; set; }
        public bool IsSonyODA { get; set; }
        public ArchiveSonyODASettings SonyODASettings { get; set; }
        public bool IsArchiwareP5 { get; set; }
        public ArchiveArchiwareP5Settings ArchiwareP5Settings { get; set; }
        public bool IsAmazonS3 { get; set; }
        public ArchiveAmazonS3Settings AmazonS3Settings { get; set; }
        public bool IsDiva { get; set; }
        public ArchiveDivaSettings DivaSettings { get; set; }
        public bool IsGoogleCloudStorage { get; set; }
        public ArchiveGoogleCloudStorageSettings GoogleCSSettings { get; set; }
        public bool IsStornext { get; set; }
        public ArchiveStorenextSettings StorenextSettings { get; set; }
        public bool IsRDX { get; set; }
        public bool IsXenData { get; set; }
        public string XenDataWorklowServerName { get; set; }
        public int XenDataWorklowServerPort { get; set; }
        public bool IsPartialRestoreEnabled { get; set; }
        public string PartailRestoreIndexServerURL { get; set; }
        public string PartailRestoreContentFolder { get; set; }
        public string PartailRestoreMOV_XML_Folder { get; set; }
        public string PartailRestoreMXF_XML_Folder { get; set; }
        public string PartailRestoreXML_Result_Folder { get; set; }

        // outcome
        public MtsProgressArg ProgressArg { get; set; }
        public CasMasError ErrorCode { get; set; }
        public bool FileSuccess { get; set; }
        public bool ProxyFileSuccess { get; set; }
        public bool WebProxyFileSuccess { get; set; }
        public string FileSignature { get; set; }
        public FileInfo Fileinfo { get; set; }
        public FileInfo ProxyFileinfo { get; set; }
        public FileInfo WebProxyFileinfo { get; set; }

        public override string ToString()
        {
            // For example, an Archive job named "clip" gives "Archive: clip (" followed by its
            // JobID and ")".
            return Type + ": " + Name + " (" + JobID + ")";
        }
    }

    /// <summary>
    /// The envelope of an archive server command: the command, its job, and a free value (a
    /// count, a GUID...). It goes over the wire as the bytes ToByteArray gives.
    /// </summary>
    [Serializable]
    public class CasArchivePackage
    {
        public CasArchivePackage()
        {
            // The job is created before any Type assignment, so the Type setter always finds a job
            // to copy onto. The job's Type is Archive from its own constructor, while m_Type
            // starts at the enum's default value until the setter runs.
            Job = new CasArchiveJob();
        }

        /// <summary>
        /// Backing field for Type. It is kept separately from Job.Type, so the package's command
        /// stays available even when there is no job.
        /// </summary>
        private CasArchiveCommand m_Type;

        /// <summary>The command; it is the job's type too (the server runs the job by it).</summary>
        public CasArchiveCommand Type
        {
            get { return m_Type; }
            set
            {
                m_Type = value;
                // The copy happens only when a job is there. If Job is later replaced, the new job
                // keeps its own Type, so set Job first and Type after it.
                if (Job != null)
                    Job.Type = value;
            }
        }

        /// <summary>
        /// Job has a public setter and may be set to null or to another job. The Type and
        /// FileCreationType members guard against null.
        /// </summary>
        public CasArchiveJob Job { get; set; }

        public object Tag { get; set; }

        /// <summary>The job's file creation type.</summary>
        public CasFileCreationType FileCreationType
        {
            // With no job, the getter reports New, which is the default a new job would have.
            get { return Job == null ? CasFileCreationType.New : Job.FileCreationType; }
            // Setting this creates a job when there is none. That job's Type is Archive from its
            // constructor, not the package's current Type.
            set { if (Job == null) Job = new CasArchiveJob(); Job.FileCreationType = value; }
        }

        public byte[] ToByteArray()
        {
            // Serializes the whole package, job included, in one call. The receiving side reads it
            // back with FromByteArray.
            return MtsConverter.ToByteArray(this);
        }

        public static CasArchivePackage FromByteArray(byte[] data)
        {
            // The cast uses as, so bytes that rebuild into an object of another type give null
            // instead of throwing. Callers must check the result for null.
            return MtsConverter.ToObject(data) as CasArchivePackage;
        }

        public override string ToString()
        {
            // For example, a package whose job is named "clip" gives its Type followed by " clip".
            // With no job, only the Type is shown.
            return Type + (Job != null ? " " + Job.Name : "");
        }
    }
}
