/*
 * Exports a playlist as an XML playlist file plus one clip file for each video item.
 * WritePlaylistFile asks GenerateBXXFiles for one path per video-track item. GenerateBBXFile loads
 * the asset's metadata, turns in, out and duration into milliseconds using the rate from
 * GetFrameRate, and writes a V3Clip document beside the target file. Each returned path becomes a
 * PlayList Item, and null paths are skipped. Both writers report exceptions through
 * IApplicationInformer and return false or null instead of throwing. writeItems and writeAssetItem
 * build event elements and keep a running frame position in the start field between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Xml;
using System.IO;
using System.Data;
using System.Text;
using System.Xml.Linq;


using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Takes a playlist and writes it to an xml format playlist file, which can be executed from ObmeNo Master Control Software 
    /// </summary>
    /// <remarks>
    ///	Used for VectorBox Nextlevel Integration
    /// </remarks>
    public class ObmenoVectorBoxFileExporter : PlaylistFileExporter
    {
        /// <summary>
        /// Running frame position. Only writeAssetItem assigns it, adding each video item's length,
        /// so the value carries over between calls on the same instance.
        /// </summary>
        long start;

        public override string DefaultExtension
        {
            // Extension of the playlist file; the per-item clip files written by GenerateBBXFile
            // use .bxx.
            get { return ".nlx"; }
        }

        /// <summary>
        /// Pause, Stop and Cancel do nothing in this exporter.
        /// </summary>
        public override void Pause()
        {
            //Nothing to do here
        }

        public override void Stop()
        {
            //Nothing to do here
        }

        public override void Cancel()
        {
            //Nothing to do here
        }
        
        #region Xml Building Methods

        protected override bool WritePlaylistFile()
        {
            try
            {
                XDocument xDoc = new XDocument();
                XElement playList = new XElement("PlayList");
                // All clip files are written here, before the playlist itself, so a later failure
                // leaves them on disk.
                var bxxFiles = GenerateBXXFiles();
                for (int i = 0; i < bxxFiles.Count; i++)
                {
                    // GenerateBXXFile returns null if item.Asset == null
                    if (!String.IsNullOrEmpty(bxxFiles[i]))
                    {
                        // Each entry takes the shape Item, Title, FilePath, holding the full path
                        // of its clip file.
                        var elem = new XElement("Item", new XElement("Title", new XElement("FilePath", bxxFiles[i])));
                        playList.Add(elem);
                    }
                }

                xDoc.Add(playList);
                StringBuilder sb = new StringBuilder();
                // Code page 0 gives the platform's default encoding. Otherwise the encoding from
                // the export settings is used, both for the declaration and for the bytes written.
                Encoding enc = ExportSettings.UseDefaultEncoding ? Encoding.GetEncoding(0) : ExportSettings.FileEncoding;
                // The declaration is written by hand because XDocument.ToString omits it. It
                // names the chosen encoding.
                sb.AppendLine(String.Format("<?xml version=\"1.0\" encoding=\"{0}\"?>", enc.WebName));
                sb.AppendLine(xDoc.ToString());

                // Overwrites any existing file at the target path.
                File.WriteAllText(this.TargetFilePath, sb.ToString(), enc);
                return true;
            }
            catch (Exception e)
            {
                // Any failure in this method, including a write error, is reported and turned into
                // false.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(e));
                return false;
            }
        }

        /// <summary>
        /// Returns one entry per video-track item, in order, with null where GenerateBBXFile gave
        /// none, so index i matches track item i. Audio-track items get no clip file.
        /// </summary>
        List<string> GenerateBXXFiles()
        {
            var bxxFiles = new List<string>();
            for (int i = 0; i < Playlist.VideoTrack.Items.Count; i++)
            {
                var bxxFile = GenerateBBXFile(this.Playlist.VideoTrack[i]);
                bxxFiles.Add(bxxFile);
            }
            return bxxFiles;
        }

        /// <summary>
        /// Returns the path of the written clip file, or null when the item has no asset or any
        /// step throws. A missing frame rate, a missing path or a write error each end in null, and
        /// the item is then left out of the playlist.
        /// </summary>
        string GenerateBBXFile(MtsPlaylistItem item)
        {
            try
            {
                XDocument xDoc = new XDocument();

                if (item.Asset == null)
                {
                    return null;
                }
                item.Asset.LoadMetadata();

                double frRate = GetFrameRate(item);
                // Audio assets use 25 for the timecode conversion, but GetFrameRate runs first and
                // can still throw when it finds no rate.
                if (item.Asset.AssetType == CasObjectType.Audio)
                    frRate = 25;

                string itemName = item.GetItemName();
                //Playlist uses timecode to determin let's convert duration to msec's
                long itemStart = (long)(new CasTimeCode(item.In, frRate).TotalSeconds * 1000);
                // Each conversion truncates to whole milliseconds; for example, 10.5004 seconds
                // becomes 10500.
                long itemTrimOut = (long)(new CasTimeCode(item.Out, frRate).TotalSeconds * 1000);
                // The duration is the asset's Duration metadata from GetDuration, not out minus
                // in.
                long itemDuration = (long)(new CasTimeCode(GetDuration(item), frRate).TotalSeconds * 1000);

                string strScale = "MilliSeconds";
                string strFileType = GetFileType(item);

                string strDefinitionType = GetDefinitionType(item);
                string strDefinitionDescription = String.Empty;
                // Any other definition code, including the empty string, leaves the Description
                // attribute empty.
                if (strDefinitionType.Equals("0x01"))
                {
                    strDefinitionDescription = "High definition";
                }
                else if (strDefinitionType.Equals("0x02"))
                {
                    strDefinitionDescription = "Standard definition";
                }
                string strVideoStandard = GetVideoStandard(item);
                string strAspectRatio = GetAspectRatio(item);

                string itemFilePath = GetPlaylistItemPath(item);

                // FileStart and FileTrimIn both get the in point and FileTrimOut gets the out
                // point, all in milliseconds, as the Scale element states.
                XElement videoStreamElement = new XElement("VideoStreamElement",
                                                new XElement("Name", itemFilePath),
                                                new XElement("StreamPosition", "0"),
                                                new XElement("FileStart", itemStart),
                                                new XElement("FileTrimIn", itemStart),
                                                new XElement("FileTrimOut", itemTrimOut),
                                                new XElement("FileDuration", itemDuration));

                XElement videoStream = new XElement("VideoStream",
                                          new XElement("Duration", itemDuration),
                                          new XElement("FileType", strFileType),
                                          new XElement("DefinitionType", new XAttribute("Description", strDefinitionDescription), strDefinitionType),
                                          new XElement("VideoStandard", strVideoStandard),
                                          new XElement("AspectRatio", strAspectRatio),
                                          new XElement("HasThumbnail", "FALSE"),
                                          new XElement("ThumbnailFrame", "0"),
                                          videoStreamElement);

                XElement v3Clip = new XElement("V3Clip",
                                          new XElement("Code", itemName),
                                          new XElement("Duration", itemDuration),
                                          new XElement("Scale", strScale),
                                          videoStream);
                xDoc.Add(v3Clip);

                StringBuilder sb = new StringBuilder();
                Encoding enc = ExportSettings.UseDefaultEncoding ? Encoding.GetEncoding(0) : ExportSettings.FileEncoding;
                // The clip document gets the same hand-written declaration and encoding as the
                // playlist file.
                sb.AppendLine(String.Format("<?xml version=\"1.0\" encoding=\"{0}\"?>", enc.WebName));
                sb.AppendLine(xDoc.ToString());

                var dir = Path.GetDirectoryName(TargetFilePath);
                // The clip file is named after the asset id and the item's position and placed beside
                // the playlist file, so two items of the same asset keep their own trims.
                var xmlFileName = String.Format("{0}_{1}.bxx", item.AssetID, item.ItemIndex);
                var filePath = Path.Combine(dir, xmlFileName);
                // Overwrites an earlier clip file with the same asset id and item index.
                File.WriteAllText(filePath, sb.ToString(), enc);
                return filePath;
            }
            catch (Exception e)
            {
                // Errors are handled per item, so one bad item does not stop the clip files of the
                // others.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(e));
                return null;
            }
        }

        /// <summary>
        /// Returns the PhysicalAspectRatio metadata string unchanged, or an empty string when there
        /// is no asset; metadata is loaded only if not yet present.
        /// </summary>
        private string GetAspectRatio(MtsPlaylistItem item)
        {
            // 16x9
            if (item.Asset == null)
            {
                return "";
            }

            if (item.Asset.Metadata == null)
            {
                item.Asset.LoadMetadata();
            }
            return item.Asset.Metadata.GetString(CasMetadataField.PhysicalAspectRatio);

        }

        /// <summary>
        /// Joins the height, i or p, and the frame rate truncated to an int. Example: height 576,
        /// interlaced, 25 gives "576i25", and 1080 progressive at 29.97 gives "1080p29".
        /// </summary>
        private string GetVideoStandard(MtsPlaylistItem item)
        {
            // 720x576_25Hz"
            double frRate = GetFrameRate(item);
            if (item.Asset.AssetType == CasObjectType.Audio)
                frRate = 25;

            if (item.Asset == null)
            {
                return "";
            }

            if (item.Asset.Metadata == null)
            {
                item.Asset.LoadMetadata();
            }

            int height = item.Asset.Metadata.GetInt(CasMetadataField.VideoHeight);
            bool isInterlaced = item.Asset.Metadata.GetBool(CasMetadataField.IsInterlaced);

            return String.Format("{0}{1}{2}", height, isInterlaced ? "i" : "p", (int)frRate);
        }

        /// <summary>
        /// Heights of 720 and above give "0x01" and lower heights give "0x02". For example, 720
        /// gives "0x01" and 576 gives "0x02"; an item without an asset gives an empty string.
        /// </summary>
        private string GetDefinitionType(MtsPlaylistItem item)
        {
            // '0x01'=High definition
            // '0x02' Standard definition
            if (item.Asset == null)
            {
                return "";
            }

            if (item.Asset.Metadata == null)
            {
                item.Asset.LoadMetadata();
            }

            int height = item.Asset.Metadata.GetInt(CasMetadataField.VideoHeight);
            if (height >= 720)
            {
                return "0x01";
            }
            return "0x02";
        }

        /// <summary>
        /// Uses the item's own AssetType rather than the asset's; any type other than video and
        /// audio gives an empty string.
        /// </summary>
        private string GetFileType(MtsPlaylistItem item)
        {
            if (item.AssetType == CasObjectType.Video)
                return "0x80000000";
            else if (item.AssetType == CasObjectType.Audio)
                return "0x40000000";
            return String.Empty;
        }

        /// <summary>
        /// Adds video-track events first, then audio-track events, skipping items for which
        /// writeItem returns null.
        /// </summary>
        private void writeItems(XElement eventListElement)
        {
            for (int i = 0; i < this.Playlist.VideoTrack.Items.Count; i++)
            {
                XElement e = writeItem(this.Playlist.VideoTrack[i]);
                if (e != null)
                {
                    eventListElement.Add(e);
                }
            }

            for (int i = 0; i < this.Playlist.AudioTrack.Items.Count; i++)
            {
                XElement e = writeItem(this.Playlist.AudioTrack[i]);
                if (e != null)
                {
                    eventListElement.Add(e);
                }
            }
        }


        /// <summary>
        /// Only Asset and AssetVersion items produce an element; every other item type yields null.
        /// </summary>
        XElement writeItem(MtsPlaylistItem item)
        {
            XElement eventItemElement = null;
            switch (item.ItemType)
            {
                case PlaylistItemType.Asset:
                case PlaylistItemType.AssetVersion:
                    eventItemElement = writeAssetItem(item);
                    break;
            }
            return eventItemElement;
        }

        /// <summary>
        /// Writes the asset item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>XML Element</returns>
        XElement writeAssetItem(MtsPlaylistItem item)
        {
            // Returns null when the asset is missing or is not video, so audio items neither
            // produce an event nor advance start.
            string somValue = "00:00:00:00";
            string offsetValue = "00:00:00:00";

            string itemName = "";

            long endOffset = 0;

            if (item.Asset == null)
            {
                return null;
            }

            item.Asset.LoadMetadata();

            double frRate = GetFrameRate(item);
            if (item.Asset.AssetType == CasObjectType.Audio)
                frRate = 25;

            itemName = item.GetItemName();

            //Playlist uses frames to determin endOffset fro camcorder
            int itemTrimIn = new CasTimeCode(item.In, frRate).TotalFrames;
            int itemTrimOut = new CasTimeCode(item.Out, frRate).TotalFrames;
            long itemDurationInFrames = new CasTimeCode(GetDuration(item), frRate).TotalFrames;

            // Advances by the shorter of the asset duration and the trimmed length, in frames.
            // Example: start 0, in at frame 250, out at frame 750 and a duration of 1000 frames
            // give min(1000, 500) = 500, so start becomes 500.
            endOffset = start + Math.Min(itemDurationInFrames, itemTrimOut - itemTrimIn);
            // som takes the item's in timecode as text.
            somValue = item.InTC.ToString();

            if (item.Asset.AssetType == CasObjectType.Video)
            {
                XElement eventItemElement = new XElement("event",
                    new XAttribute("type", "PrimaryVideo"),
                    new XElement("properties",
                      new XElement("mediaStream",
                        new XAttribute("som", somValue),
                        new XElement("video", new XAttribute("jobType", "Play"))),
                      new XElement("media",
                        new XAttribute("mediaType", "Video"),
                        new XAttribute("mediaName", itemName)),
                      new XElement("schedule",
                        new XAttribute("endType", "Duration"),
                        new XAttribute("endOffset", offsetValue),
                        new XAttribute("startType", "Sequential"))
                  ));

                // start is updated only on this video path.
                start = endOffset;
                return eventItemElement;

            }
            return null;
        }

        /// <summary>
        /// Gets the frame rate.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        double GetFrameRate(MtsPlaylistItem item)
        {
            // Video assets read Framerate and audio assets read AudioSampleRate. If metadata is
            // not loaded, the asset type is neither, or the value is 0, the first stream row is
            // tried next. A rate still at 0 throws, which GenerateBBXFile catches and turns into
            // null.
            double frRate = 0;
            if (item.Asset == null)
            {
                frRate = 0;
            }
            else if (item.Asset.Metadata != null)
            {
                if (item.Asset.AssetType == CasObjectType.Video)
                {
                    frRate = item.Asset.Metadata.GetDouble(CasMetadataField.Framerate);
                }
                else if (item.Asset.AssetType == CasObjectType.Audio)
                {
                    frRate = item.Asset.Metadata.GetDouble(CasMetadataField.AudioSampleRate);
                }

            }

            //Asset is no clip or there is no asset duration in master metadata
            if (frRate == 0)
            {
                frRate = GetFrameRateFromStreams(item.Asset);
            }

            // The value is rounded to three decimals on return, so 29.97002997 becomes 29.97
            // before it reaches CasTimeCode.
            if (frRate == 0)
            {
                throw new Exception("ObmenoPebbleBeachExporter: " + item.Name + ": Could not read frame rate information.");
            }

            //2019 - added rounding of framerate because of German clip 1167664 with framerate 100.00004
            return Math.Round(frRate, 3);
        }

        /// <summary>
        /// Reads the Framerate column of the first stream row only. Columns are identified by the
        /// CasField stored in each column's Tag. A missing table or row gives 0, and any cast or
        /// conversion failure is swallowed and also gives 0.
        /// </summary>
        private static double GetFrameRateFromStreams(CasObject currentObject)
        {
            // this method requires streams loaded in meta data
            DataTable streamsTable = (DataTable)currentObject.Metadata.GetObject(CasMetadataField.Streams);
            if (streamsTable == null)
                return 0;
            DataRow streamRow = Enumerable.Cast<DataRow>(streamsTable.Rows).FirstOrDefault();
            if (streamRow == null)
                return 0;
            try
            {
                for (int colIdx = 0; colIdx < streamsTable.Columns.Count; colIdx++)
                {
                    MtsDataColumn col = (MtsDataColumn)streamsTable.Columns[colIdx];
                    CasField fld = (CasField)col.Tag;
                    if (fld.ID == CasMetadataField.Framerate)
                        return Convert.ToDouble(streamRow[col]);
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        long GetDuration(MtsPlaylistItem item)
        {
            // Without an asset the item's out value is used. With an asset but no loaded metadata
            // the result is 0; otherwise it is the Duration metadata value.
            long dur = 0;
            if (item.Asset == null)
            {
                dur = item.Out;
            }
            else if (item.Asset.Metadata != null)
            {
                dur = item.Asset.Metadata.GetLong(CasMetadataField.Duration);
            }
            return dur;
        }

        /// <summary>
        /// Virtual, so a derived exporter can change how item paths are produced. A missing asset
        /// gives an empty string. An asset without a stored full path throws, which GenerateBBXFile
        /// reports and turns into null.
        /// </summary>
        protected virtual string GetPlaylistItemPath(MtsPlaylistItem item)
        {
            string itemFullPath;

            if (item.Asset == null)
            {
                return "";
            }
            if (item.Asset.Metadata == null)
            {
                item.Asset.LoadMetadata();
            }

            itemFullPath = item.Asset.Metadata.GetFullPath();
            if (string.IsNullOrEmpty(itemFullPath))
            {
                throw new Exception("path data could not be read from the playlist item");
            }
            // The remap applies only when both locations are set and the path starts with the UNC
            // prefix. For example, "\\srv\cc\a.mxf" with UNC "\\srv\cc" and local "D:\cc" gives
            // "D:\cc\a.mxf". Leading separators of the remainder are dropped before combining.
            if (!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal))
            {
                // The prefix test is case-sensitive, so a path that differs from the UNC setting
                // only in letter case is returned unchanged.
                if (itemFullPath.IndexOf(ExportSettings.CentContLocationUNC) == 0)
                {
                    itemFullPath = itemFullPath.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    itemFullPath = Path.Combine(ExportSettings.CentContLocationLocal, itemFullPath);
                }
            }
            return itemFullPath;
        }
        #endregion
    }
}
