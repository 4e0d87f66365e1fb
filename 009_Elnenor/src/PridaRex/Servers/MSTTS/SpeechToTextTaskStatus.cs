using MediaInfoLib;
using Elnenor.Library;
using Elnenor.MAM.JobMgm.Types;
using Elnenor.MAM.Metadata;
using Elnenor.MAM.MetadataInput;
using Elnenor.Utility;
using ElnenorEditorSettings.Voice_Recognition_Settings;
using PridaRex;
using PridaRex.Classes.Bussines_Objects;
using PridaRex.Classes.UserInterface.Windows.ListDisplay;
using PridaRex.STT.CloudStorageIntegration;
using PridaRex.STT.ServerApiTranscriber;
using Newtonsoft.Json;

namespace PridaRex.Servers.MSTTS
{
    /// <summary>
    /// The explicit values 0 to 3 keep the numbers stable if the status is stored or sent as an
    /// int.
    /// </summary>
    public enum SpeechToTextTaskStatus
    {
        NotStarted = 0,
        Processing = 1,
        Succeeded = 2,
        Failed = 3
    }
}
