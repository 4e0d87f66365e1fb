/*
 * Holds on/off switches for face, visual concept, OCR and audio similarity analysis, each with its
 * own interval and scene detection method.
 */
namespace PridaRex.AI
{
    public class MtsAISettings
    {
        public bool AnalyzeForFace { get; set; }

        public bool AnalyzeForVisualConcepts { get; set; }

        public bool AnalyzeForOCR { get; set; }
        
        public bool AnalyzeForAudioSimilarity { get; set; }

        public MtsAISettings.AnalyzeOptions VisualConceptOptions { get; set; }

        public MtsAISettings.AnalyzeOptions FaceOptions { get; set; }

        public MtsAISettings.AnalyzeOptions OCROptions { get; set; }

        public MtsAISettings.AnalyzeOptions AudioOptions { get; set; }

        /// <summary>
        /// Creating all four option objects here keeps their getters from returning null on a fresh
        /// settings object.
        /// </summary>
        public MtsAISettings()
        {
            VisualConceptOptions = new MtsAISettings.AnalyzeOptions();
            FaceOptions = new MtsAISettings.AnalyzeOptions();
            OCROptions = new MtsAISettings.AnalyzeOptions();
            AudioOptions = new MtsAISettings.AnalyzeOptions();
        }

        /// <summary>
        /// MemberwiseClone copies the four option references, so the clone and the original share
        /// the same AnalyzeOptions objects; changing an Interval on one shows in both.
        /// </summary>
        public MtsAISettings Clone()
        {
            return (MtsAISettings)MemberwiseClone();
        }

        public class AnalyzeOptions
        {
            public int Interval { get; set; }
            public  SceneDetectionMethods DetectionMethod { get; set; }

            public AnalyzeOptions()
            {
                // Interval starts at 25, while DetectionMethod keeps its default of none, value 0.
                this.Interval = 25;
            }
        }       
    }

    public enum SceneDetectionMethods
    {
        none = 0,
        content = 1,
        histogram = 2,
        adaptive = 3,
        hash = 4,
        threshold = 5
    }
}
