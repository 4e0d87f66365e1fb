 using System;
using System.Drawing;

namespace Elnenor.MAM.Media.AudioVideo
{
    /// <summary>
    /// Each frame carries the frame rate and its position, so handlers do not need to look these
    /// up.
    /// </summary>
    public delegate void StoryboardFrameHandler(Image frame, double _frameRate, double _position);

    /// <summary>
    /// Frames arrive through FrameReady until Finished is raised. GetFrame and ClearFrames work on
    /// the frames this extractor produced.
    /// </summary>
    public interface IStoryboardFrameExtractor : IDisposable
    {
        /// <summary>
        /// Event per storyboard frame available
        /// </summary>
        event StoryboardFrameHandler FrameReady;

        /// <summary>
        /// Event when storyboard generation is complete
        /// </summary>
        event Action Finished;

        /// <summary>
        /// Storyboard üret
        /// </summary>
        bool Create(string filePath, string realExtension, double interval, int sampleCount, int[] frameNumbers, int frameWidth, int frameHeight,
            double frameRate, double inPosition, double outPosition, bool IsEncrypted, string key );

        /// <summary>
        /// Storyboard işlemini durdur 
        /// </summary>
        void Cancel();

        /// <summary>
        /// Storyboard frame örneği al, 
        /// </summary>
        Image GetFrame(int frameNo);

        /// <summary>
        /// Üretilmiş olan frameleri temizle
        /// </summary>
        void ClearFrames();
    }
}
