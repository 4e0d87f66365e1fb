using System;
using System.Drawing;

namespace Elnenor.MAM.Media.AudioVideo
{
    /// <summary>
    /// Reads thumbnails embedded in a file. ReadAll reports each frame through FrameReady and
    /// signals the end through Finished.
    /// </summary>
    public interface IEmbeddedThumbnailsReader : IDisposable
    {
        /// <summary>
        /// Event per thumbnail
        /// </summary>
        event StoryboardFrameHandler FrameReady;

        /// <summary>
        /// Event when extraction is complete
        /// </summary>
        event Action Finished;

        /// <summary>
        /// Dosyaya mp4 olarak set edilen thumbnaili al
        /// </summary>
        /// <returns></returns>
        Image ReadMainThumbnail();

        /// <summary>
        /// Async olarak calisip tum frameleri ceker
        /// </summary>
        bool ReadAll();

        /// <summary>
        /// Extractionu iptal et
        /// </summary>
        void Cancel();
    }
}
