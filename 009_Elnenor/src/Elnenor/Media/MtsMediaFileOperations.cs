using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media;
using Elnenor.MAM.Services;
using Elnenor.Media.Transcode;
using Elnenor.Servers.MPS;
using Elnenor.Utility;
using MI2Settings;

namespace Elnenor.Media
{
    /// <summary>
    /// File operations on an asset's media: the transcode and proxy an asset's bin asks for, the
    /// output extension of a transcode profile, thumbnails, document text, aspect ratios.
    /// </summary>
    public static class MtsMediaFileOperations
    {
        private const int ThumbnailWidth = 160;
        private const int ThumbnailHeight = 120;

        /// <summary>
        /// Transcodes an asset with the transcode profile of its bin's library options (for its
        /// kind), silently, as the bin's options say.
        /// </summary>
        public static bool Transcode(CasObject obj)
        {
            if (obj == null || obj.ParentObject == null || obj.ParentObject.LibraryOptions == null)
                return false;
            MtsTranscodeSettings settings = createSettings(obj, obj.ParentObject.LibraryOptions.TranscodeProfiles, false);
            if (settings == null)
                return false;
            settings.AssetCreation = obj.ParentObject.LibraryOptions.AssetCreation;
            settings.DeleteSourceFile = obj.ParentObject.LibraryOptions.DeleteSourceFile;
            return TranscodeHelper.Transcode(obj, settings, false);
        }

        /// <summary>
        /// Makes an asset's proxy with the proxy profile of its bin (for its kind), named with the
        /// bin's proxy prefix and suffix.
        /// </summary>
        public static bool CreateProxy(CasObject obj)
        {
            if (obj == null || obj.ParentObject == null || obj.ParentObject.ProxySettings == null)
                return false;
            MtsProxyOptions options = obj.ParentObject.ProxySettings;
            MtsTranscodeSettings settings = createSettings(obj, options.Profiles, true);
            if (settings == null)
                return false;
            settings.AssetCreation = AssetCreationMode.UpdatingProxy;
            settings.TargetFileName = options.Prefix + Path.GetFileNameWithoutExtension(obj.Metadata.GetFullPath()) + options.Suffix;
            return TranscodeHelper.Transcode(obj, settings, false);
        }

        private static MtsTranscodeSettings createSettings(CasObject obj, MtsTrancodeProfilesHolder profiles, bool forProxy)
        {
            if (profiles == null)
                return null;
            MtsTranscodeSettings settings = new MtsTranscodeSettings();
            settings.Silent = true;
            settings.ForProxy = forProxy;
            settings.Objects = new CasObjectCollection() { obj };
            switch (obj.AssetType)
            {
                case CasObjectType.Video:
                    settings.VideoProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, profiles.VideoProfile);
                    if (settings.VideoProfile == null) return null;
                    break;
                case CasObjectType.Audio:
                    settings.AudioProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, profiles.AudioProfile);
                    if (settings.AudioProfile == null) return null;
                    break;
                case CasObjectType.Image:
                    settings.ImageProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, profiles.ImageProfile);
                    if (settings.ImageProfile == null) return null;
                    break;
                case CasObjectType.Sequence:
                    settings.SequenceProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, profiles.SequenceProfile);
                    if (settings.SequenceProfile == null) return null;
                    break;
                default:
                    return null;
            }
            return settings;
        }

        /// <summary>
        /// True when the objects can be transcoded now: no processing server is needed, or one
        /// was found (its name in <paramref name="mpsName"/>). With showMessage the user is told
        /// when none was found.
        /// </summary>
        public static bool CheckTranscodeOperation(CasObjectCollection coll, bool forProxy, out string mpsName, bool showMessage, bool forWebProxy)
        {
            mpsName = null;
            if (coll == null || coll.Count == 0)
                return false;
            if (!TranscodeHelper.CheckIfMPSNeeded(coll))
                return true;
            mpsName = MPSHelper.SelectMPSForTranscode(coll[0].OwnerProject, true);
            if (!string.IsNullOrEmpty(mpsName))
                return true;
            if (showMessage)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                    informer.MsgBox(null, CasLang.GetStatement("CasMasError", CasMasError.MPSNotFound.ToString()));
            }
            return false;
        }

        /// <summary>
        /// The extension (with the dot) of the files a profile makes: the image profile's format,
        /// the video profile's container, the CarbonCoder preset file's; null when unknown.
        /// </summary>
        public static string GetTranscodeExtension(MtsTranscodeProfile profile)
        {
            if (profile == null)
                return null;
            MtsImageTranscodeProfile image = profile.Profile as MtsImageTranscodeProfile;
            if (image != null)
                return GetDefaultExtension(image.DestinationFormatElnenor);
            MI2EncoderCompressionSettings video = profile.Profile as MI2EncoderCompressionSettings;
            if (video != null && !string.IsNullOrEmpty(video.GetFileExtension()))
                return video.GetFileExtension().StartsWith(".") ? video.GetFileExtension() : "." + video.GetFileExtension();
            MtsCarbonCoderProfile carbon = profile as MtsCarbonCoderProfile;
            if (carbon != null && !string.IsNullOrEmpty(carbon.FilePath))
                return Path.GetExtension(carbon.FilePath);
            if (!string.IsNullOrEmpty(profile.FormatCategory))
                return "." + profile.FormatCategory.Split('.')[0].ToLowerInvariant();
            return null;
        }

        /// <summary>The usual extension (with the dot) of a format; empty for Unknown.</summary>
        public static string GetDefaultExtension(CasFormat format)
        {
            switch (format)
            {
                case CasFormat.Unknown: return string.Empty;
                case CasFormat.QT: return ".mov";
                case CasFormat.Text: return ".txt";
                case CasFormat.ThreeGP: return ".3gp";
                case CasFormat.H264: return ".mp4";
                case CasFormat.HLS: return ".m3u8";
                default: return "." + format.ToString().ToLowerInvariant();
            }
        }

        /// <summary>
        /// The extension a file had before its last one ("clip.mxf.enc" gives ".mxf"); its own
        /// extension when it has only one.
        /// </summary>
        public static string GetOldExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            string inner = Path.GetExtension(Path.GetFileNameWithoutExtension(path));
            return string.IsNullOrEmpty(inner) ? Path.GetExtension(path) : inner;
        }

        /// <summary>
        /// The thumbnail of a file: images are scaled down from the file; other kinds are asked of
        /// the file format (of the registered file format manager) the extension belongs to. An
        /// encrypted file is decrypted to a temporary copy first.
        /// </summary>
        public static CasThumbnail GetThumbnail(string filePath, CasObjectType assetType, CasFormat format, MtsThumbnailOptions options, bool isEncrypted, string key)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return null;
            string path = filePath;
            try
            {
                if (isEncrypted)
                {
                    path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + GetOldExtension(filePath));
                    CasEncryption.DecryptFile(filePath, path, key);
                }
                int quality = options == null ? 75 : options.Quality;
                if (assetType == CasObjectType.Image)
                {
                    using (Image image = Image.FromFile(path))
                    using (Image thumb = image.GetThumbnailImage(ThumbnailWidth, Math.Max(1, ThumbnailWidth * image.Height / Math.Max(1, image.Width)), null, IntPtr.Zero))
                        return new CasThumbnail(thumb, quality);
                }
                IThumbnailExtracter extracter = getFormat(path) == null ? null : getFormat(path).GetThumbnailExtracter();
                if (extracter == null)
                    return null;
                Image frame = extracter.GetThumbnail(path, ThumbnailWidth, ThumbnailHeight);
                return frame == null ? null : new CasThumbnail(frame, quality);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (path != filePath && File.Exists(path))
                    File.Delete(path);
            }
        }

        private static ObmenoFileFormat getFormat(string path)
        {
            IFileFormatManager manager = ServiceLocator.GetService<IFileFormatManager>();
            if (manager == null || manager.Formats == null)
                return null;
            string ext = Path.GetExtension(path);
            return manager.Formats.FirstOrDefault(f => f != null && (string.Equals(f.DefaultExtension, ext, StringComparison.OrdinalIgnoreCase)
                || (f.Extensions != null && f.Extensions.Exists(e => string.Equals(e, ext, StringComparison.OrdinalIgnoreCase)))));
        }

        /// <summary>
        /// The text of a document: plain text, HTML and XML files are read as they are; other
        /// documents give null.
        /// </summary>
        public static string GetFullTextFromDocument(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext == ".txt" || ext == ".csv" || ext == ".xml" || ext == ".htm" || ext == ".html" || ext == ".srt")
                return File.ReadAllText(path);
            return null;
        }

        /// <summary>
        /// The aspect ratio of a frame size, reduced (1920x1080 gives 16:9); 0:0 for an empty size.
        /// </summary>
        public static Size CalculatAspectRatio(Size size)
        {
            if (size.Width <= 0 || size.Height <= 0)
                return new Size(0, 0);
            int a = size.Width, b = size.Height;
            while (b != 0)
            {
                int t = a % b;
                a = b;
                b = t;
            }
            return new Size(size.Width / a, size.Height / a);
        }
    }
}
