/*
 * Writes a playlist's video track to a .airx playout file as a flat series of XML elements, one
 * per line, with no enclosing root written here. WritePlaylistFile opens the target as UTF-16 and
 * writes header waits. It then writes one element per video item, choosing the writer by item type
 * and event subtype. Asset items get a file path relative to the playlist file, after an optional
 * remap from a UNC location to a local one taken from ExportSettings. Logo preset events write
 * nothing, but they set a flag that fills the logo attribute of the asset items after them.
 */
using Elnenor.Library.Enums;
using Elnenor.MAM;
using Elnenor.MAM.Services;
using Elnenor.Utility;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Elnenor.Library.Playlist
{
    public class MtsSoftlabPlayoutXML : PlaylistFileExporter
    {
        #region Members

        /// <summary>
        /// Opened and closed within each WritePlaylistFile call.
        /// </summary>
        private StreamWriter m_FileWriter;

        #endregion Members

        #region Properties

        public override string DefaultExtension
        {
            get { return ".airx"; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Pause, Stop and Cancel are not supported by this writer, and each throws
        /// NotSupportedException.
        /// </summary>
        public override void Pause()
        {
            throw new NotSupportedException();
        }
        public override void Stop()
        {
            throw new NotSupportedException();
        }
        public override void Cancel()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Any exception while writing is reported through the registered IApplicationInformer and
        /// gives false instead of propagating. The finally block closes the writer in both cases,
        /// and an existing target file is overwritten rather than appended to.
        /// </summary>
        protected override bool WritePlaylistFile()
        {
            try
            {
                // Encoding.Unicode is UTF-16 little-endian, so the new file starts with its byte
                // order mark.
                var encoding = Encoding.Unicode;

                m_FileWriter = new StreamWriter(TargetFilePath, false, encoding);

                writeHeader(m_FileWriter);
                writeItems(m_FileWriter);

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
                return false;
            }
            finally
            {
                if (m_FileWriter != null)
                    m_FileWriter.Close();
            }
        }

        /// <summary>
        /// Writes only the video track. The returned flags are ignored, and an item returning false
        /// has written nothing, so such items are simply left out of the file.
        /// </summary>
        private void writeItems(StreamWriter writer)
        {
            for (int i = 0; i < Playlist.VideoTrack.ItemCount; i++)
                writeItem(writer, Playlist.VideoTrack[i]);
        }

        /// <summary>
        /// Picture and VideoAudio items go to writeAssetItem and Event items to writeEventItem. Any
        /// other type writes nothing and returns false.
        /// </summary>
        private bool writeItem(StreamWriter writer, MtsPlaylistItem item)
        {
            bool isResultOK = false;

            switch (item.ItemType)
            {
                case PlaylistItemType.Picture:
                case PlaylistItemType.VideoAudio:
                    isResultOK = writeAssetItem(writer, item);
                    break;
                case PlaylistItemType.Event:
                    isResultOK = writeEventItem(writer, item);
                    break;
            }

            return isResultOK;
        }

        /// <summary>
        /// Subtypes not listed here write nothing and return false.
        /// </summary>
        private bool writeEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            switch (item.SubType)
            {
                case PlaylistItemSubType.EventLogoPreset:
                    return processLogoPresetEventItem(item);
                case PlaylistItemSubType.EventGPI:
                    return writeGPIEventItem(writer, item);
                case PlaylistItemSubType.EventWait:
                case PlaylistItemSubType.EventWaitUntil:
                case PlaylistItemSubType.EventWaitTimeCode:
                    return writeWaitEventItem(writer, item);
                case PlaylistItemSubType.EventStop:
                case PlaylistItemSubType.EventStopCue:
                    return writeStopEventItem(writer, item);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both stop subtypes become a wait for the operator, and none of the item's values are
        /// used.
        /// </summary>
        private bool writeStopEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            var outputElement = new XElement("wait",
                     new XAttribute("start", "operator"));

            writer.WriteLine(outputElement.ToString());

            return true;
        }
        /// <summary>
        /// EventWait becomes a pause lasting DurationTC. EventWaitUntil and EventWaitTimeCode both
        /// become a timed wait that uses DurationTC as the time.
        /// </summary>
        private bool writeWaitEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            XElement outputElement = null;
            if (item.SubType == PlaylistItemSubType.EventWait)
            {
                outputElement = new XElement("pause",
                    new XAttribute("duration", item.DurationTC));
            }
            else
            {
                outputElement = new XElement("wait",
                    new XAttribute("start", "time active"),
                    new XAttribute("time", item.DurationTC));
            }
            writer.WriteLine(outputElement.ToString());

            return true;
        }
        /// <summary>
        /// The gpiid attribute comes from the item's GPINo property. It is left out when that
        /// property is missing or empty, because XElement skips null content.
        /// </summary>
        private bool writeGPIEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            string gpiNo = null;

            if (item.AdditionalProperties.ContainsKey("GPINo"))
            {
                gpiNo = item.AdditionalProperties["GPINo"];
            }

            var outputElement = new XElement("gpi",
                    string.IsNullOrEmpty(gpiNo) ? null : new XAttribute("gpiid", gpiNo));

            writer.WriteLine(outputElement.ToString());

            return true;
        }

        /// <summary>
        /// Null until a logo preset event is seen. This class never resets it, so the last value
        /// carries over to every later asset item.
        /// </summary>
        private bool? isLogoon;

        /// <summary>
        /// Records the logo state for the asset items that follow, writes nothing and so returns
        /// false. Any preset type other than 0 or 1, including the missing-value -1, leaves the
        /// state unchanged. A non-numeric value makes int.Parse throw, and WritePlaylistFile
        /// reports that as a failed write.
        /// </summary>
        private bool processLogoPresetEventItem(MtsPlaylistItem item)
        {
            int presetType = -1;

            if (item.AdditionalProperties.ContainsKey("LogoPresetType"))
                presetType = int.Parse(item.AdditionalProperties["LogoPresetType"]);

            if (presetType == 0)// 0=On, 1=Off
                isLogoon = true;
            if (presetType == 1)// 0=On, 1=Off
                isLogoon = false;

            return false;
        }

        /// <summary>
        /// Gets the relative path of a target file, looking from a to direction.
        /// </summary>
        /// <param name="fromPath">Source path.</param>
        /// <param name="toPath">Destination path.</param>
        /// <returns></returns>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (String.IsNullOrEmpty(fromPath))
                throw new ArgumentNullException("fromPath");

            if (String.IsNullOrEmpty(toPath))
                throw new ArgumentNullException("toPath");

            // Both paths must be absolute, because the Uri constructor throws UriFormatException
            // on a relative path.
            var fromUri = new Uri(fromPath);
            var toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.

            // The result is relative to the folder of fromPath. For example, from C:\out\list.airx
            // to C:\media\a.mxf gives ../media/a.mxf, which becomes ..\media\a.mxf after the
            // separator swap on Windows. UnescapeDataString turns escapes such as %20 back into
            // spaces.
            Uri relativeUri = fromUri.MakeRelativeUri(toUri);
            var relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            if (toUri.Scheme.ToUpperInvariant() == "FILE")
            {
                relativePath = relativePath.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        private bool writeAssetItem(StreamWriter writer, MtsPlaylistItem item)
        {
            // An item that has only an AssetID is loaded from its project's database. If that
            // lookup fails, the item is skipped.
            if (item.AssetID > 0 && item.Asset == null)
            {
                item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);
                if (item.Asset == null)
                    return false;
            }

            // Metadata is reloaded when it is missing or holds fewer than five items, so the
            // duration key and full path below can be read.
            if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5)
                item.Asset.LoadMetadata();

            CasTimeCode fullDurTC = item.Asset.Metadata.GetTimeCode(1081);
            CasTimeCode itemDurTC = new CasTimeCode(item.Duration, 100d);

            bool isImageAsset = item.Asset.AssetType == CasObjectType.Image;
            bool isAudioAsset = item.Asset.AssetType == CasObjectType.Audio;
            bool isVideoAsset = item.Asset.AssetType == CasObjectType.Video;

            string tagName = "";

            // Any other asset type leaves tagName empty. XElement rejects an empty name, so that
            // write throws and WritePlaylistFile returns false.
            if (isImageAsset)
                tagName = "picture";
            else if (isAudioAsset)
                tagName = "sound";
            else if (isVideoAsset)
                tagName = "movie";

            // When the item's duration differs from the file duration under key 1081, markin and
            // actual_duration_from_file="0" are written. When they match, file_duration is written
            // instead, and it is omitted if the file duration is unknown.
            bool isInOutDiff = false;
            if (fullDurTC != null)
                isInOutDiff = fullDurTC.Time != itemDurTC.Time;

            // The path is lowercased, and the prefix test ignores case, so CentContLocationUNC
            // may be written in any case. The path written out stays lowercase.
            string isDestFilePath = item.Asset.Metadata.GetFullPath().ToLower();
            // The remap applies only when both locations are set. For example, with UNC
            // \\host\share and local D:\media, the path \\host\share\clips\a.mxf becomes
            // D:\media\clips\a.mxf.
            if (!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal))
            {
                if (isDestFilePath.IndexOf(ExportSettings.CentContLocationUNC, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    isDestFilePath = isDestFilePath.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart('\\', '/');
                    isDestFilePath = Path.Combine(ExportSettings.CentContLocationLocal, isDestFilePath);
                }
            }
            // The file attribute is relative to the playlist file's location, unless the two paths
            // have different URI schemes.
            var destinationFilePath = MakeRelativePath(TargetFilePath, isDestFilePath);
            // XElement drops null attributes, so only the optional attributes that apply appear.
            // The logo attribute reads none, on or off from isLogoon.
            var outputElement = new XElement(tagName,new XAttribute("title", item.Name),
                    new XAttribute("file", destinationFilePath),
                    new XAttribute("crossfade", "0.04"),
                    new XAttribute("duration", item.OutTC),
                    new XAttribute("logo", isLogoon.HasValue == false ? "none" : isLogoon.Value ? "on" : "off"),
                    isInOutDiff ? new XAttribute("markin", item.InTC) : null,
                    isInOutDiff ? new XAttribute("actual_duration_from_file", "0") : null,
                    !isInOutDiff && fullDurTC != null ? new XAttribute("file_duration", fullDurTC) : null
                    );
            
            writer.WriteLine(outputElement.ToString());
            return true;
        }

        /// <summary>
        /// The header always starts with a follow wait. With PlayOnSchedule set, a timed wait
        /// follows, and it carries a time only when ScheduleTime is not null and a date only when
        /// ScheduleDate is not DateTime.MinValue.
        /// </summary>
        private void writeHeader(StreamWriter writer)
        {
            writer.WriteLine("<wait start=\"follow\" />");

            if (ExportSettings.PlayOnSchedule)
            {
                var outputElement = new XElement("wait",
                        new XAttribute("start", "time"),
                        new XAttribute("preload", "0.20"),
                        ExportSettings.ScheduleTime != null ? new XAttribute("time", string.Format("{0:hh:mm:ss}", ExportSettings.ScheduleTime)) : null,
                        ExportSettings.ScheduleDate != DateTime.MinValue ? new XAttribute("date", ExportSettings.ScheduleDate.ToString("yyyy-MM-dd")) : null
                    );
                writer.WriteLine(outputElement.ToString());
            }
        }

        #endregion Methods
    }
}
