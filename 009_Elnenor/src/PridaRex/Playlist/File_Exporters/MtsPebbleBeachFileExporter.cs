/*
 * Writes a playlist as an XML document: a marinaPlaylist root holding a properties/history element
 * and an eventList with one event per video clip. WritePlaylistFile builds the tree, walks the
 * video track and then the audio track through writeItem, and writes the text in the chosen
 * encoding. Each clip's start-of-media and length come from its in and out points and a frame
 * rate. That rate is read from asset metadata or, failing that, from the first row of the streams
 * table. The start field carries a running frame total from one video event to the next within a
 * single write.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Playlist;
using Elnenor.MAM.Services;



namespace PridaRex.Playlist.File_Exporters
{
    //version using xml system
    class MtsPebbleBeachFileExporter : PlaylistFileExporter
    {
        /// <summary>
        /// Running frame total of the video events written so far; it is reset to zero at the start
        /// of each write and advanced by each video event's length.
        /// </summary>
        long start;

        public MtsPebbleBeachFileExporter() : base()
        {
        }

        public override string DefaultExtension
        {
            get { return ".xml"; }
        }

        /// <summary>
        /// Pause, Stop and Cancel do nothing; the whole file is produced in one call to
        /// WritePlaylistFile.
        /// </summary>
        public override void Pause()
        {
        }

        public override void Stop()
        {
        }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Returns true once the file is written. A missing frame rate or any other error while
        /// building the tree is reported through the application informer and returns false before
        /// anything is written to TargetFilePath.
        /// </summary>
        protected override bool WritePlaylistFile()
        {
            try
            {
                XDocument doc = new XDocument();
                start = 0;

                // Properties
                string comment = ""; // Comment
                // A default DateTime, so the created time attribute holds DateTime.MinValue as
                // formatted by the current culture.
                DateTime time =  new DateTime(); // Time
                string author = ""; // author
                XElement property = GeneratePropertiesElemant(comment, time, author);

                // EventList
                XElement eventList = new XElement("eventList");
                writeItems(eventList);

                XElement marinaPlaylist = new XElement("marinaPlaylist", property, eventList);

                doc.Add(marinaPlaylist);

                // Encoding.GetEncoding(0) represents to default encoding
                System.Text.Encoding encoding = ExportSettings.UseDefaultEncoding ? System.Text.Encoding.GetEncoding(0) : ExportSettings.FileEncoding;

                StringBuilder sb = new StringBuilder();
                // The declaration names the encoding the file is written in.
                sb.AppendLine("<?xml version=\"1.0\" encoding=\"" + encoding.WebName + "\"?>");
                // XDocument.ToString leaves out the XML declaration, which is why it is added by
                // hand on the line above.
                sb.AppendLine(doc.ToString());

                File.WriteAllText(TargetFilePath, sb.ToString(), encoding);
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
                return false;
            }
        }

        /// <summary>
        /// Video items are added first, then audio items; any item for which writeItem returns null
        /// is left out.
        /// </summary>
        private void writeItems(XElement eventListElement)
        {
            for (int i = 0; i < Playlist.VideoTrack.Items.Count; i++)
            {
                XElement videoClip = writeItem(Playlist.VideoTrack[i]);
                if (videoClip != null)
                {
                    eventListElement.Add(videoClip);
                }
            }

            for (int j = 0; j < Playlist.AudioTrack.Items.Count; j++)
            {
                XElement audioClip = writeItem(Playlist.AudioTrack[j]);
                if (audioClip != null)
                {
                    eventListElement.Add(audioClip);
                }
            }
        }

        /// <summary>
        /// Only Asset and SubClip items can produce an event; every other item type returns null
        /// and is skipped.
        /// </summary>
        private XElement writeItem(MtsPlaylistItem item)
        {
            XElement element = null;
            switch (item.ItemType)
            {
                case PlaylistItemType.Asset:
                case PlaylistItemType.SubClip:
                    element = writeAssetItem(item);
                    break;
            }
            return element;
        }

        private XElement writeAssetItem(MtsPlaylistItem item)
        {
            string starttime = "00:00:00:00";
            string endtime = "00:00:00:00";
            string fileName = "";
            long endFrames = 0;

            // Items without an asset produce no event and leave the running start unchanged.
            if (item.Asset == null)
            {
                return null;
            }
            item.Asset.LoadMetadata();

            double frameRate = GetFrameRate(item);
            // Audio assets are timed at a fixed 25 frames per second whatever their metadata says.
            if (item.Asset.AssetType == CasObjectType.Audio)
            {
                frameRate = 25;
            }

            fileName = item.GetItemName();

            // In, out and asset duration are converted to frame counts at the clip's frame rate.
            // endFrames adds the shorter of the asset length and the marked range to the running
            // start.
            int cIn = new CasTimeCode(item.In, frameRate).TotalFrames;
            int cOut = new CasTimeCode(item.Out, frameRate).TotalFrames;
            long Dur = new CasTimeCode(GetDuration(item), frameRate).TotalFrames;

            endFrames = start + Math.Min(Dur, (cOut - cIn));
            // The event length is the shorter of the asset duration and Out minus In, written as a
            // timecode at the clip's rate. For example, a duration of 1000 with In 200 and Out 450
            // gives 250.
            endtime = new CasTimeCode(Math.Min(GetDuration(item), item.Out - item.In), frameRate).ToString();

            // The start-of-media attribute is the item's own in-point timecode, not the running
            // playlist position.
            starttime = item.InTC.ToString();

            // Only video assets produce an event and all other asset types return null, so the
            // audio-track pass adds an event only for items whose asset is video.
            switch (item.Asset.AssetType)
            {
                case CasObjectType.Video:
                    XElement clipVideo = new XElement("event", new XAttribute("type", "PrimaryVideo"),
                        new XElement("properties",
                        new XElement("mediaStream", new XAttribute("som", starttime),
                        new XElement("video", new XAttribute("jobType", "Play"))),
                        new XElement("media", new XAttribute("mediaType", "Video"), new XAttribute("mediaName", fileName)),
                        new XElement("schedule", new XAttribute("endType", "Duration"), new XAttribute("endOffset", endtime), new XAttribute("startType", "Sequential"))));
                    // Only written video events move the running start forward.
                    start = endFrames;
                    return clipVideo;
                default:
                    return null;
            }
        }

        private XElement GeneratePropertiesElemant(string comment, DateTime time, string author)
        {
            XElement property = new XElement("properties",
                    new XElement("history",
                    new XElement("created", new XAttribute("comment", comment),
                        new XAttribute("time", time.ToString()),
                        new XAttribute("author", author))));
            return property;
        }

        /// <summary>
        /// Reads the rate for the asset's type from metadata and falls back to the streams table
        /// when that gives zero. It throws when both give zero, and otherwise rounds to three
        /// decimals, so 29.97002997 becomes 29.97.
        /// </summary>
        private double GetFrameRate(MtsPlaylistItem item)
        {
            double frameRate = 0.0;

            if (item.Asset == null)
            {
                frameRate = 0.0;
            }
            else if (item.Asset.Metadata != null)
            {
                if (item.Asset.AssetType == CasObjectType.Video)
                {
                    frameRate = item.Asset.Metadata.GetDouble(MetadataType.FrameRateVideo);
                }
                if (item.Asset.AssetType == CasObjectType.Audio)
                {
                    frameRate = item.Asset.Metadata.GetDouble(MetadataType.FrameRateAudio);
                }
            }

            if (frameRate == 0)
            {
                frameRate = GetFrameRateFromStreams(item.Asset);
            }

            if (frameRate == 0)
            {
                throw new Exception("MtsPebbleBeachExporter: " + item.Name + ": Could not read frame rate information.");
            }

            return Math.Round(frameRate, 3);
        }

        /// <summary>
        /// Looks only at the first stream row and returns the value of the first column tagged as
        /// the video frame rate. No table, no row, no such column, or any cast or conversion error
        /// yields zero.
        /// </summary>
        private static double GetFrameRateFromStreams(CasObject currentObject)
        {
            DataTable dtStreams = (DataTable)currentObject.Metadata.GetObject(MetadataType.Streams);

            if (dtStreams == null)
            {
                return 0.0;
            }

            DataRow row = dtStreams.Rows.Cast<DataRow>().FirstOrDefault();

            if (row == null)
            {
                return 0.0;
            }

            try
            {
                for (int columnIndex = 0; columnIndex < dtStreams.Columns.Count; columnIndex++)
                {
                    MtsDataColumn column = (MtsDataColumn)dtStreams.Columns[columnIndex];
                    CasField field = (CasField)column.Tag;
                    if (field.ID == MetadataType.FrameRateVideo)
                    { 
                        // Video
                        return Convert.ToDouble(row[column]);
                    }
                }
            }
            catch (Exception)
            {
            }

            return 0.0;
        }

        /// <summary>
        /// Without an asset, the out point is used as the duration; with an asset but no metadata
        /// it is zero, which makes the event length zero.
        /// </summary>
        private long GetDuration(MtsPlaylistItem item)
        {
            long duration = 0;

            if (item.Asset == null)
            {
                duration = item.Out;
            }
            else if (item.Asset.Metadata != null)
            {
                duration = item.Asset.Metadata.GetLong(MetadataType.Duration);
            }

            return duration;
        }
    }
}
