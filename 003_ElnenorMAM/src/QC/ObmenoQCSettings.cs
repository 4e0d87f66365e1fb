/*
 * Holds QC options: library name, an on/off switch, audio and video checks, and report saving.
 */
namespace Elnenor.MAM.QC
{
    public class ObmenoQCSettings
    {
        public string SelectedQCLibraryName { get; set; }
        public bool EnableQC { get; set; }
        public bool VerifyAudioFiles { get; set; }
        public bool VerifyVideoFiles { get; set; }
        public bool SaveReportData { get; set; }

        public ObmenoQCSettings Clone()
        {
           // All fields are strings or bools, so the shallow copy shares no mutable state.
           return (ObmenoQCSettings)this.MemberwiseClone();
        }
    }
}
