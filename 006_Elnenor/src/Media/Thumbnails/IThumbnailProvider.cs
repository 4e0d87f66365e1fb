using System.Drawing;
using Elnenor.Player;
using Elnenor.Player.Engine;

namespace Media.Thumbnails
{
    /// <summary>
    /// Represents a thumbnail and media info provider.
    /// </summary>
    internal interface IThumbnailProvider
    {
        /// <summary>
        /// Gets or set thumbnail position.
        /// </summary>
        double ThumbnailPosition { get; set; }

        /// <summary>
        /// Gets the source thumbnail.
        /// </summary>
        Image GetThumbnail(string path, TimeCode position, bool useCache);

        /// <summary>
        /// Gets the media info.
        /// </summary>
        /// <param name="sourcePath">Video path.</param>
        /// <param name="thumbnailPosition">The thumbnail position.</param>
        /// <param name="generateThumbnail">Indicates if thumbnail must be generated.</param>
        /// <returns></returns>
        MediaInfo GetMediaInfo(string sourcePath, TimeCode? thumbnailPosition = null, bool generateThumbnail = true);
    }
}
