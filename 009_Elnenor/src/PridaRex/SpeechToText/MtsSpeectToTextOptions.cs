/*
 * Holds speech-to-text settings. Clone makes a shallow copy, so both copies share the same
 * OutputFormats array.
 */
namespace PridaRex.SpeechToText
{
    public class MtsSpeectToTextOptions
    {
        public bool AutoCreateTranscript { get; set; }

        public string DefaultLanguage { get; set; }

        public string[] OutputFormats { get; set; }

        public MtsSpeectToTextOptions Clone()
        {
            return (MtsSpeectToTextOptions)this.MemberwiseClone();
        }
    }
}
