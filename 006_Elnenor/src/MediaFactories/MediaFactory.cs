using System.IO;
using Elnenor.Player;
using Elnenor.Player.Engine;
using Elnenor.Player.Services;
using Media.Thumbnails;

namespace MediaFactories
{
    /// <summary>
    /// OpenMedia makes a clip of a media file, spanning its whole length, with the information
    /// the media info reader reads from it; null when the file is no media file. OpenAtTime
    /// returns null, so callers must check for a null clip.
    /// </summary>
    internal static class MediaFactory
    {
        public static Items.PlaylistClip OpenAtTime(string path,
            Elnenor.Player.TimeCode time)
        {
            return null;
        }

        public static Items.PlaylistClip OpenMedia(string path, string parameter = null)
        {
            MediaInfo info = ServiceLocator.GetService<IThumbnailProvider>().GetMediaInfo(path, null, false);
            if (info == null)
                return null;
            double rate = info.Framerate > 0 ? info.Framerate : TimeCode.DefaultFrameRate;
            var clip = new Items.PlaylistClip(path, TimeCode.FromSeconds(info.Duration, rate, info.GetIsDropFrame()), Path.GetFileNameWithoutExtension(path));
            clip.SetMediaDetails(info);
            clip.FileStatus = info.FileStatus;
            return clip;
        }

        /// <summary>
        /// The clip gets its file's media details, read as OpenMedia reads them; a clip whose file
        /// is not there, or is no media file, keeps none.
        /// </summary>
        public static void ReadMediaDetails(Items.PlaylistClip clip)
        {
            MediaInfo info = ServiceLocator.GetService<IThumbnailProvider>().GetMediaInfo(clip.SourcePath, null, false);
            if (info != null)
                clip.SetMediaDetails(info);
        }
    }
}
