using System.Drawing;
using System.Runtime.CompilerServices;
using Media.Thumbnails;
using Elnenor.Player.Engine;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;

namespace Elnenor.Player.Utils
{
    public class MediaInfoMediaInfoReader : IThumbnailProvider
    {
        /// <summary>
        /// This logger is resolved when the type initialises. An ILoggerFactory must already be
        /// registered by then, or GetService is called before registration.
        /// </summary>
        private static readonly ILogger logger =
            ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MediaInfoMediaInfoReader));
        private double thumbnailPosition = 00.650;
        
        
        
        public double ThumbnailPosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Image GetThumbnail(string sourcePath, TimeCode thumbTime, bool isAudio)
        {
            return null;
        }

        /// <summary>
        /// thumbTime may be null, and createThumbnail defaults to true. Null is returned as the
        /// body stands, so callers must check the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MediaInfo GetMediaInfo(string sourcePath, TimeCode? thumbTime = null,
            bool createThumbnail = true)
        {
            return null;
        }

        /// <summary>
        /// GetInfo returns null in the body shown, so callers must handle a null MediaInformation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MediaInformation GetInfo(string fileName)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadRawInfo(string path)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadField(string path, string field)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MediaInformation ParseInfo(string output)
        {
            return null;
        }

        /// <summary>
        /// ParseInt and ParseLong return 0 for any input as written, so 0 cannot be told apart from
        /// a parse failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ParseInt(string value)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static long ParseLong(string value)
        {
            return 0;
        }
    }
}
