/*
 * Exports the playlist as an xmeml version 4 document: one sequence with a single video track and
 * one audio track per audio channel, written to TargetFilePath under an XML declaration that names
 * the chosen encoding. WritePlaylistFile builds the empty sequence and its tracks, then writeItems
 * passes the video-track items and then the audio-track items to writeItem. Asset and bumper items
 * become clipitems with file descriptions and link elements, while GPI and command items only move
 * the timeline position. The field start holds that position in frames; it is reset at the
 * beginning of each export and each handled item moves it forward. The data-retrieval helpers read
 * values from asset metadata and use 0, a default or an exception when a value is missing, and
 * item paths can be remapped to a local location and converted to Mac form.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Text;
using System.Linq;
using System.Drawing.Imaging;
using System.IO.Packaging;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using System.Runtime.InteropServices;
using System.Data;

namespace Elnenor.Library.Playlist{

    /// <summary>
    /// Elnenor CLASS - Exports FCP *.xml FILES.
    /// can be opened in Apple Final Cut Pro7
    /// </summary>
    internal class MtsFinalCutPro7FileExporter : PlaylistFileExporter
    {
        /// <summary>
        /// Used in place of a channel count of 0, both for the number of audio tracks and for each
        /// asset item.
        /// </summary>
        private const int defaultAudioChannelCount = 2;
        /// <summary>
        /// Timeline position in frames where the next clip begins; writeAssetItem sets it to the
        /// clip's end and writeEventItem adds the event's out frames, so the order of items decides
        /// every clip's start.
        /// </summary>
        private long start = 0;

        /// <summary>
        /// Target platform for media paths; the parameterless constructor leaves it at its default
        /// value, and GetPlaylistItemPath(item) passes it on.
        /// </summary>
        private FinalCutProFileExportOperatingSystem OS;
        public override string DefaultExtension{ get { return ".xml"; } }
        /// <summary>
        /// The export is one synchronous write, so Pause, Stop and Cancel have no effect.
        /// </summary>
        public override void Pause(){}
        public override void Stop(){}
        public override void Cancel(){}

        public MtsFinalCutPro7FileExporter() {}
        public MtsFinalCutPro7FileExporter(FinalCutProFileExportOperatingSystem os) 
        {
            OS = os;
        }

        protected override bool WritePlaylistFile()
        {
            try
            {
                XDocument xd = new XDocument();


                // The total duration in frames becomes the sequence duration.
                CasTimeCode duration = Playlist.GetTotalDuration();
                double framerate = Playlist.FrameRate;
                String name = Playlist.ObjectName;
                

                //Get Max Channelcount from Playlist
                int channelCount = GetMaxAudioChannelCount();
                // With no channel metadata on any item, two audio tracks are still created so that
                // clips have tracks to be placed on.
                if (channelCount == 0) channelCount = defaultAudioChannelCount;

                // Reset so that a second export on the same instance also starts at frame 0.
                start = 0;

                // The skeleton contains media/video and media/audio, and every later
                // Element("media") lookup depends on that shape.
                XElement sequenceElement = GenerateSequenceElemant(name, duration.TotalFrames, framerate);
                XElement videoElement = sequenceElement.Element("media").Element("video");
                XElement audioElement = sequenceElement.Element("media").Element("audio");

                
                XElement videoTrack0Element = GenerateTrackElement();
                videoElement.Add(videoTrack0Element);
                
                // One audio track per channel; asset items place channel i on track i, so the
                // track count must cover the largest item. For example, a maximum of 4 channels
                // gives 4 audio tracks.
                for (int i = 0; i < channelCount; i++)
                {
                    XElement audioTrackIElement = GenerateTrackElement();
                    audioElement.Add(audioTrackIElement);
                }

                writeItems(sequenceElement);

                // The sequence is complete before being wrapped, so the root holds the whole
                // result.
                XElement xmemlElement = new XElement("xmeml", new XAttribute("version", 4), sequenceElement);
                xd.Add(xmemlElement);

                StringBuilder sb = new StringBuilder();

                // Encoding.GetEncoding(0) gives the system default code page on .NET Framework;
                // the declaration below names the encoding the file is written in.
                Encoding encoding = ExportSettings.UseDefaultEncoding ? Encoding.GetEncoding(0) : ExportSettings.FileEncoding;

                // XDocument.ToString leaves out the XML declaration, so it is written by hand so
                // that it matches the encoding passed to WriteAllText.
                sb.AppendLine("<?xml version=\"1.0\" encoding=\"" + encoding.WebName + "\"?>");
                sb.AppendLine("<!DOCTYPE xmeml>");
                sb.AppendLine(xd.ToString());

                // The file is written only after the whole document has been built, so an
                // exception thrown while building it leaves the target untouched.
                File.WriteAllText(TargetFilePath, sb.ToString(), encoding);

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from anywhere in the export, including a missing frame rate or path,
                // are reported through the application informer and turned into a false result.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
                return false;
            }
        }

        /// <summary>
        /// start carries over from the video track to the audio track, so audio-track items follow
        /// all video-track items on the timeline. For example, if the video items end at frame 500,
        /// the first audio-track item starts at 500.
        /// </summary>
        private void writeItems(XElement sequenceElement)
        {
            //Video
            for (int i = 0; i < Playlist.VideoTrack.Items.Count; i++)
            {
                writeItem(sequenceElement, Playlist.VideoTrack[i]);
            }

            for (int i = 0; i < Playlist.AudioTrack.Items.Count; i++)
            {
                writeItem(sequenceElement, Playlist.AudioTrack[i]);
            }
            
        }

        /// <summary>
        /// Item types other than the four handled here return false and leave start unchanged;
        /// writeItems ignores the result.
        /// </summary>
        private bool writeItem(XElement sequenceElement, MtsPlaylistItem item)
        {
            bool success = false;
            switch (item.ItemType)
            {
                case PlaylistItemType.Asset:
                case PlaylistItemType.Bumper:
                    success = writeAssetItem(sequenceElement, item);
                    break;
                case PlaylistItemType.GPI:
                case PlaylistItemType.Command:
                    success = writeEventItem(sequenceElement, item);
                    break;
            }
            return success; 
        }

        private bool writeEventItem(XElement sequenceElement, MtsPlaylistItem item)
        {
            // Events produce no clip but push the next clip back by the event's out timecode in
            // frames.
            start = start + item.OutTC.TotalFrames;
            return true;
        }

        private bool writeAssetItem(XElement sequenceElement, MtsPlaylistItem item)
        {
            XElement videoElement = sequenceElement.Element("media").Element("video");
            XElement audioElement = sequenceElement.Element("media").Element("audio");
            long end = 0;


            // Items without an asset are skipped without moving start.
            if (item.Asset == null) return false;
            // Metadata is loaded before the frame rate, duration, channel, size and path lookups
            // that follow.
            item.Asset.LoadMetadata();
            
            // GetFrameRate is called even for audio assets, so an audio asset without a readable
            // rate still throws before the fixed rate is applied.
            double framerate = GetFrameRate(item);
            
            // Audio assets are always described with a timebase of 25.
            if (item.Asset.AssetType == CasObjectType.Audio)
            {
                framerate = 25;
            }

            String itemName = item.GetItemName();
            String pathURL = getGUID();
            // In, Out and the file duration are converted to frame counts at the item's frame
            // rate.
            int inFrame = new CasTimeCode(item.In, framerate).TotalFrames;
            int outFrame = new CasTimeCode(item.Out, framerate).TotalFrames;
            long durationFrame = new CasTimeCode(GetDuration(item), framerate).TotalFrames;
            int itemChannelcount = GetAudioChannelCount(item);
            int itemSampleRate = GetAudioSampleRate(item);

            if (itemChannelcount == 0) itemChannelcount = defaultAudioChannelCount;
            
            // The clip runs for the shorter of the file duration and the in-to-out span. For
            // example, start 100, in 50, out 300 and duration 200 give min(200, 250) = 200, so end
            // = 300.
            end = start + Math.Min(durationFrame, (outFrame - inFrame));

            switch (item.Asset.AssetType)
            {
                // Channel 1 gets the full clipitem with its file description on audio track 0;
                // every further channel gets a clip that references the same file id on its own
                // track.
                case CasObjectType.Audio:
                    XElement audioAssetElement = GenerateAudioClipItemElement(itemName, durationFrame, framerate, inFrame, outFrame, start, end, GetPlaylistItemPath(item), itemSampleRate, itemChannelcount);

                    // The clip is appended to track 0 only after the loop, so the count plus 1 is
                    // the 1-based index it will have there.
                    int assetNumberTMP = audioElement.Element("track").Elements("clipitem").Count() + 1;
                    XElement audioAssetLinkSource = GenerateLinkSourceElement(audioAssetElement.Attribute("id").Value, "audio", 1, assetNumberTMP);
                    audioAssetElement.Add(audioAssetLinkSource);

                    //Iterate with channel counter
                    for (int i = 1; i < itemChannelcount; i++)
                    {
                        string audioAssetAssosiatedFileId = audioAssetElement.Element("file").Attribute("id").Value;
                        XElement newAudioAssosiatedItemElement = GenerateAssosiatedAudioClipItemElement(itemName, durationFrame, framerate, inFrame, outFrame, start, end, audioAssetAssosiatedFileId);
                        audioElement.Elements("track").ToList()[i].Add(newAudioAssosiatedItemElement);
                        // Counted after the clip has been appended, so this is that clip's 1-based
                        // index on its track.
                        int assosiatedClipIndex = audioElement.Elements("track").ToList()[i].Elements("clipitem").Count();
                        XElement linkAssetElement = GenerateLinkTargetElement(newAudioAssosiatedItemElement.Attribute("id").Value, "audio", (i + 1), assosiatedClipIndex, 1);
                        audioAssetElement.Add(linkAssetElement);
                    }
                    audioElement.Elements("track").ToList()[0].Add(audioAssetElement);
                    start = end;

                    break;

                // The video clip goes on the single video track, and every audio channel, track 0
                // included, gets an associated audio clip linked back to it.
                case CasObjectType.Video:
                    XElement videoAssetElement = GenerateVideoClipItemElement(itemName, durationFrame, framerate, inFrame, outFrame, start, end, GetPlaylistItemPath(item), GetVideoWidth(item), GetVideoHeight(item), itemChannelcount);

                    int videoClipIndex = videoElement.Element("track").Elements("clipitem").Count() + 1;
                    XElement linkVideoElement = GenerateLinkSourceElement(videoAssetElement.Attribute("id").Value, "video", 1, videoClipIndex);
                    videoAssetElement.Add(linkVideoElement);

                    //Iterate with channel counter
                    for (int i = 0; i < itemChannelcount; i++)
                    {
                        string assetFileId = videoAssetElement.Element("file").Attribute("id").Value;
                        XElement newAssociatedAudioElement = GenerateAssosiatedAudioClipItemElement(itemName, durationFrame, framerate, inFrame, outFrame, start, end, assetFileId);
                        audioElement.Elements("track").ToList()[i].Add(newAssociatedAudioElement);
                        int associatedClipIndex = audioElement.Elements("track").ToList()[i].Elements("clipitem").Count();
                        XElement linkAssetElement = GenerateLinkTargetElement(newAssociatedAudioElement.Attribute("id").Value, "audio", (i + 1), associatedClipIndex, 1);
                        videoAssetElement.Add(linkAssetElement);
                    }
                    videoElement.Element("track").Add(videoAssetElement);
                    // Asset types other than audio and video write nothing and do not move start.
                    start = end;

                    break;
            }

            return true;
        }

        /// <summary>
        /// A new random value on each call, so every sequence, clip and file id is distinct;
        /// associated clips refer to a file by copying its id.
        /// </summary>
        private string getGUID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The timebase is written in its double string form, for example 25 or 29.97.
        /// </summary>
        private XElement GenerateSequenceElemant(string name, long duration, double timebase)
        {
            XElement sequenceElement = new XElement("sequence",
                new XAttribute("id", getGUID()),
                new XElement("uuid", getGUID()),
                new XElement("name", name),
                new XElement("duration", duration),
                new XElement("rate", new XElement("timebase", timebase)),
                new XElement("media",
                    new XElement("video"),
                    new XElement("audio")
                )
            );

            return sequenceElement;
        }

        /// <summary>
        /// in and out are positions in the source in frames, while start and end are positions on
        /// the sequence timeline.
        /// </summary>
        private XElement GenerateVideoClipItemElement(string name, long duration, double timebase, double pIn, double pOut, double pStart, double pEnd, string pathurl, int width, int height, int channelcount)
        {
            XElement fileElement = GenerateVideoFileElement(name, pathurl, timebase, duration, width, height, channelcount);
            XElement clipItemElement = new XElement("clipitem",
                new XAttribute("id", getGUID()),
                new XElement("name", name),
                new XElement("duration", duration),
                new XElement("rate",
                    new XElement("timebase", timebase)
                ),
                new XElement("in", pIn),
                new XElement("out", pOut),
                new XElement("start", pStart),
                new XElement("end", pEnd),
                fileElement
            );
            return clipItemElement;
        }

        private XElement GenerateAudioClipItemElement(string name, long duration, double timebase, double pIn, double pOut, double pStart, double pEnd, string pathurl, long samplerate, int channelcount)
        {
            XElement fileElement = GenerateAudioFileElement(name, pathurl, timebase, duration, samplerate, channelcount);
            XElement clipItemElement = new XElement("clipitem",
                new XAttribute("id", getGUID()),
                new XElement("name", name),
                new XElement("duration", duration),
                new XElement("rate",
                    new XElement("timebase", timebase)
                ),
                new XElement("in", pIn),
                new XElement("out", pOut),
                new XElement("start", pStart),
                new XElement("end", pEnd),
                fileElement
            );
            return clipItemElement;
        }

        /// <summary>
        /// The file element holds only an id, which refers to the full file description inside the
        /// primary clip.
        /// </summary>
        private XElement GenerateAssosiatedAudioClipItemElement(string name, long duration, double timebase, double pIn, double pOut, double pStart, double pEnd, string fileid)
        {
            XElement clipItemElement = new XElement("clipitem",
                            new XAttribute("id", getGUID()),
                            new XElement("name", name),
                            new XElement("duration", duration),
                            new XElement("rate",
                                new XElement("timebase", timebase)
                            ),
                            new XElement("in", pIn),
                            new XElement("out", pOut),
                            new XElement("start", pStart),
                            new XElement("end", pEnd),
                            new XElement("file", new XAttribute("id", fileid))
                        );
            return clipItemElement;
        }

        /// <summary>
        /// The audio channel count is included so that the video file also describes its embedded
        /// audio.
        /// </summary>
        private XElement GenerateVideoFileElement(string name, string pathurl, double timebase, long duration, int width, int height, int channelcount)
        {
            XElement fileElement = new XElement("file",
                new XAttribute("id", getGUID()),
                new XElement("name", name),
                new XElement("pathurl", pathurl),
                new XElement("rate",
                    new XElement("timebase", timebase)
                ),
                new XElement("duration", duration),
                new XElement("media",
                    new XElement("video",
                        new XElement("duration", duration),
                        new XElement("samplecharacteristics",
                        new XElement("width", width),
                        new XElement("height", height))
                    ),
                    new XElement("audio",
                        new XElement("channelcount", channelcount)
                    )
                )
            );
            return fileElement;
        }

        private XElement GenerateAudioFileElement(string name, string pathurl, double timebase, long duration, long samplerate, int channelcount)
        {
            XElement fileElement = new XElement("file",
                new XAttribute("id", getGUID()),
                new XElement("name", name),
                new XElement("pathurl", pathurl),
                new XElement("rate",
                    new XElement("timebase", timebase)
                ),
                new XElement("duration", duration),
                new XElement("media",
                    new XElement("audio",
                        new XElement("samplecharacteristics",
                            new XElement("samplerate", samplerate)
                        ),
                        new XElement("channelcount", channelcount)
                    )
                )
            );
            return fileElement;
        }

        /// <summary>
        /// Placed on the primary clip to name the clip itself; trackindex and clipindex are
        /// 1-based.
        /// </summary>
        private XElement GenerateLinkSourceElement(string linkclipref, string mediatype, int trackindex, int clipindex)
        {
            XElement linkElement = new XElement("link", 
                new XElement("linkclipref", linkclipref), 
                new XElement("mediatype", mediatype), 
                new XElement("trackindex", trackindex), 
                new XElement("clipindex", clipindex));

            return linkElement;
        }

        /// <summary>
        /// Differs from the source link only by the groupindex, which is 1 for every link added
        /// here.
        /// </summary>
        private XElement GenerateLinkTargetElement(string linkclipref, string mediatype, int trackindex, int clipindex, int groupindex)
        {

            XElement linkElement = new XElement("link", 
                new XElement("linkclipref", linkclipref), 
                new XElement("mediatype", mediatype), 
                new XElement("trackindex", trackindex), 
                new XElement("clipindex", clipindex), 
                new XElement("groupindex", groupindex));

            return linkElement;
        }

        private XElement GenerateTrackElement()
        {
            XElement trackElement = new XElement("track");
            return trackElement;
        }
        #region Dataretrieval Functions

        /// <summary>
        /// Items on both the video track and the audio track are read, so every item's channels
        /// affect how many audio tracks are created.
        /// </summary>
        private int GetMaxAudioChannelCount()
        {
            int maxChannelCount = 0;

            foreach (MtsPlaylistTrack track in new[] { Playlist.VideoTrack, Playlist.AudioTrack })
            {
                for (int i = 0; i < track.Items.Count; i++)
                {
                    MtsPlaylistItem item = track.Items[i];
                    // Metadata is loaded only when it is missing, so items that already have it
                    // are not reloaded.
                    if (item.Asset != null && item.Asset.Metadata == null) item.Asset.LoadMetadata();
                    int channelCount = GetAudioChannelCount(item);
                    if (channelCount > maxChannelCount) maxChannelCount = channelCount;
                }
            }
            return maxChannelCount;
        }

        /// <summary>
        /// Returns 0 when there is no asset or no metadata, and callers replace 0 with the default
        /// count.
        /// </summary>
        private int GetAudioChannelCount(MtsPlaylistItem item)
        {
            int channelCount = 0;
            if (item.Asset == null)
            {
                channelCount = 0;
            }
            else if (item.Asset.Metadata != null)
            {
                channelCount = item.Asset.Metadata.GetInt((int)CasFieldID.FileAudioChannelCount);
            }

            return channelCount;
        }

        /// <summary>
        /// Returns 0 when there is no asset or no metadata, and that 0 is written as the sample
        /// rate.
        /// </summary>
        private int GetAudioSampleRate(MtsPlaylistItem item)
        {
            int sampleRate = 0;
            if (item.Asset == null)
            {
                sampleRate = 0;
            }
            else if (item.Asset.Metadata != null)
            {
                sampleRate = item.Asset.Metadata.GetInt((int)CasFieldID.FileAudioSampleRate);
            }

            return sampleRate;

        }

        /// <summary>
        /// Returns 0 when there is no asset or no metadata; GetVideoHeight follows the same rule.
        /// </summary>
        private int GetVideoWidth(MtsPlaylistItem item)
        {
            int itemWidth = 0;
            if (item.Asset == null)
            {
                itemWidth = 0;
            }
            else if (item.Asset.Metadata != null)
            {
                itemWidth = item.Asset.Metadata.GetInt((int)CasFieldID.FileVbrVideoWidth);
            }
            return itemWidth;
        }

        private int GetVideoHeight(MtsPlaylistItem item)
        {
            int itemHeight = 0;
            if (item.Asset == null)
            {
                itemHeight = 0;
            }
            else if (item.Asset.Metadata != null)
            {
                itemHeight = item.Asset.Metadata.GetInt((int)CasFieldID.FileVbrVideoHeight);
            }
            return itemHeight;
        }

        /// <summary>
        /// Without an asset the item's Out value is used; with an asset but no metadata the result
        /// is 0.
        /// </summary>
        private long GetDuration(MtsPlaylistItem item)
        {
            long itemDuration = 0;
            if (item.Asset == null)
            {
                itemDuration = item.Out;
            }
            else if (item.Asset.Metadata != null)
            {
                itemDuration = item.Asset.Metadata.GetLong((int)CasFieldID.FileDuration);
            }
            return itemDuration;
        }

        /// <summary>
        /// Video assets read the video frame rate field and audio assets read the FileTime field as
        /// a double; a result of 0 falls back to the stream table.
        /// </summary>
        private double GetFrameRate(MtsPlaylistItem item)
        {
            double fps = 0.00;
            if (item.Asset == null)
            {
                fps = 0.00;
            }
            else if (item.Asset.Metadata != null)
            {
                if (item.Asset.AssetType == Library.Enums.CasObjectType.Video)
                {
                    fps = item.Asset.Metadata.GetDouble((int)CasFieldID.FileVbrVideoFrameRate);
                }
                if (item.Asset.AssetType == Library.Enums.CasObjectType.Audio)
                {
                    fps = item.Asset.Metadata.GetDouble((int)CasFieldID.FileTime);
                }
            }

            if (fps == 0.00)
            {
                fps = GetFrameRateFromStreams(item.Asset);
            }

            if (fps == 0.00)
            {
                // A rate that is still 0 stops the export, and WritePlaylistFile reports it.
                throw new Exception("FinalCutProPlayListExport: " + item.Name + ": Could not read frame rate information.");
            }
            else
            {
                // Rounded to three decimals, so 29.97002997 becomes 29.97.
                return Math.Round(fps, 3);
            }
        }

        /// <summary>
        /// Looks at the first row of the stream table and returns the value of the column whose
        /// field tag is the video frame rate; a missing table, an empty table or any failed cast or
        /// conversion gives 0.
        /// </summary>
        private static double GetFrameRateFromStreams(CasObject currentObject)
        {
            DataTable streamTable = currentObject.Metadata.GetObject((int)CasFieldID.FileStreams) as DataTable;
            if (streamTable == null) return 0.00;

            DataRow firstRow = streamTable.Rows.Cast<DataRow>().FirstOrDefault();
            if (firstRow == null) return 0.00;

            try
            {
                for (int i = 0; i < streamTable.Columns.Count; i++)
                {
                    MtsDataColumn column = (MtsDataColumn)streamTable.Columns[i];
                    CasField field = (CasField)column.Tag;
                    if (field.ID == (int)CasFieldID.FileVbrVideoFrameRate)
                    {
                        return Convert.ToDouble(firstRow[column]);
                    }
                }
            }
            catch (Exception)
            {
            }

            return 0.00;
        }

        protected string GetMACPath(string path)
        {
            string volumes = "Volumes";
            string macPath = null;

            //remove UNC slashes \\ if they exist
            if (path.StartsWith("\\\\"))
                path = path.Substring(2);

            // With no backslash, IndexOf returns -1, so the whole path is kept.
            path = path.Substring(path.IndexOf("\\") + 1).Replace("\\", "/");

            macPath = string.Format("{0}/{1}/{2}", "file://localhost", volumes, path);

            return macPath;
        }

        protected virtual String GetPlaylistItemPath(MtsPlaylistItem item)
        {
            return GetPlaylistItemPath(item, OS);
        }

        protected virtual String GetPlaylistItemPath(MtsPlaylistItem item , FinalCutProFileExportOperatingSystem os)
        {
            // An item without an asset gets an empty path.
            if (item.Asset == null) return "";
            if (item.Asset.Metadata == null) item.Asset.LoadMetadata();

            string playlistItemPath = item.Asset.Metadata.GetFullPath();

            if (string.IsNullOrEmpty(playlistItemPath))
                throw new Exception("path data could not be read from the playlist item");
            
            // The remap is applied only when both locations are set and the path begins with the
            // UNC location. For example, UNC \\srv\content and local D:\content turn
            // \\srv\content\clip.mxf into \clip.mxf, then clip.mxf, then D:\content\clip.mxf.
            if(!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal) && playlistItemPath.IndexOf(ExportSettings.CentContLocationUNC) == 0)
            {
                playlistItemPath = playlistItemPath.Remove(0, ExportSettings.CentContLocationUNC.Length);
                playlistItemPath = Path.Combine(ExportSettings.CentContLocationLocal, playlistItemPath.TrimStart('\\', '/'));
            }

            // The Mac conversion runs after the remap, so it works on the local path when a remap
            // took place.
            if (os == FinalCutProFileExportOperatingSystem.MAC)
            {
                return GetMACPath(playlistItemPath);
            }

            return playlistItemPath;
        }
        #endregion
    }
}
