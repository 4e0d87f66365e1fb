/*
 * Lists speech-to-text task states: not started, processing, succeeded and failed, numbered 0 to
 * 3.
 */
using MediaInfoLib;
using Elnenor.Library;
using Elnenor.Utility;
using PridaRex;
using PridaRex.Classes.Bussines_Objects;
using Newtonsoft.Json;

namespace PridaRex.Servers.MSTTS
{
    public enum SpeechToTextTaskStatus
    {
        NotStarted = 0,
        Processing = 1,
        Succeeded = 2,
        Failed = 3
    }
}
