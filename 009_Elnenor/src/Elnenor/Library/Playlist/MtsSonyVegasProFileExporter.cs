/*
 * Exports a playlist as a semicolon-separated marker text file. It writes one header row of quoted
 * column names, then one line per asset item on the video track, then on the audio track, then an
 * extra audio line for each video asset already written. Line IDs come from m_ID, which keeps
 * counting across all three passes. Start times run on from m_longStartTime, which restarts at 0
 * for the audio track. writeAssetItem stores each video line in m_videoTrackStrings so that
 * AddAudioTrackOfVideo can copy it with audio values swapped in. Pause, Stop and Cancel throw
 * NotImplementedException.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Elnenor.Library.Enums;
using Elnenor.MAM;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist
{
    ///<summary>
    /// Exporter class for SonyvegasPro markerfile
    ///</summary>
    public class MtsSonyVegasProFileExporter : PlaylistFileExporter
    {
        /// <summary>Trailing column values of a video line</summary>
        public static string VideoPartString = " 0.0000; 0.0000; 1.000000; 4; 0.000000; 4; 0.000000; 0; -1; 4; 4; 0.000000; FALSE; 0; 0";
        /// <summary>Trailing column values of an audio line</summary>
        public static string AudioPartString = " 10.0000; 10.0000; 1.000000; 2; 0.000000; -2; 0.000000; 0; -1; -2; 2; 0.000000; FALSE; 0; 0";

        /// <summary>
        /// Opened by WritePlaylistFile and also used directly by AddAudioTrackOfVideo, which runs
        /// inside it before the finally block closes the file.
        /// </summary>
        private StreamWriter m_FileWriter;
        /// <summary>
        /// The next line ID. It starts at 1 in the constructor and is only ever incremented, once
        /// per line written.
        /// </summary>
        private int m_ID;
        /// <summary>
        /// The running start position on the current track, in the same units as item.Duration.
        /// Each item's StartTime is the sum of the durations of the items before it on that track.
        /// </summary>
        private long m_longStartTime;
        /// <summary>
        /// Holds the lines of Video assets only. Image assets also get the VIDEO media type but are
        /// not copied.
        /// </summary>
        private List<string> m_videoTrackStrings = new List<string>();

        ///<summary>
        ///<para>Create a new instance if exporter for vegas pro marker files</para>
        ///</summary>
        public MtsSonyVegasProFileExporter()
        {
            TargetFileFormat = PlaylistFileFormat.Vegas_Pro;
            m_ID = 1;
        }


        ///<summary>
        ///<para>Get the file extension of sony vegas pro file</para>
        ///</summary>
        public override string DefaultExtension
        {
            get { return ".txt"; }
        }


        ///<summary>
        ///<para>Does not implemented</para>
        ///</summary>
        public override void Pause()
        {
            throw new NotImplementedException();
        }

        ///<summary>
        ///<para>Does not implemented</para>
        ///</summary>
        public override void Stop()
        {
            throw new NotImplementedException();
        }

        ///<summary>
        ///<para>Does not implemented</para>
        ///</summary>
        public override void Cancel()
        {
            throw new NotImplementedException();
        }

        ///<summary> Writes the playlist to the target file </summary>
        protected override bool WritePlaylistFile()
        {
            try
            {
                // UseDefaultEncoding selects Encoding.Default; otherwise the configured
                // FileEncoding is used.
                Encoding fileEncoding = ExportSettings.UseDefaultEncoding ? Encoding.Default : ExportSettings.FileEncoding;
                m_FileWriter = new StreamWriter(TargetFilePath, false, fileEncoding);
                writeHeader(m_FileWriter);
                writeItems(m_FileWriter);
                return true;
            }
            catch (Exception exc)
            {
                // Any failure, including one while writing items, is reported through
                // IApplicationInformer and turned into a false result instead of propagating.
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                informer.ExceptionMessage(this, new MtsExceptionArg(exc));
                return false;
            }
            finally
            {
                if (m_FileWriter != null)
                    m_FileWriter.Close();
            }
        }

        private void writeHeader(StreamWriter writer)
        {
            // There are thirty column names. Each data line fills the first fifteen columns itself
            // and the last fifteen from VideoPartString or AudioPartString.
            const string HEADER = "\"ID\";\"Track\";" +
                                    "\"StartTime\";\"Length\";" +
                                    "\"PlayRate\";\"Locked\";\"Normalized\";\"StretchMethod\";\"Looped\";" +
                                    "\"OnRuler\";\"MediaType\";\"FileName\";\"Stream\";\"StreamStart\";\"StreamLength\";" +
                                    "\"FadeTimeIn\";\"FadeTimeOut\";\"SustainGain\";" +
                                    "\"CurveIn\";\"GainIn\";" +
                                    "\"CurveOut\";\"GainOut\";" +
                                    "\"Layer\";\"Color\";" +
                                    "\"CurveInR\";\"CurveOutR\";" +
                                    "\"PlayPitch\";\"LockPitch\";\"FirstChannel\";\"Channels\"";

            writer.WriteLine(HEADER);
        }

        private void writeItems(StreamWriter writer)
        {
            // A track is written whenever its flag is set in TracksToWrite, so setting both flags
            // writes both tracks.
            bool writeVideoTrack = ((TracksToWrite & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack);
            bool writceAudioTrack = ((TracksToWrite & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack);

            if (writeVideoTrack)
            {
                for (int i = 0; i < Playlist.VideoTrack.ItemCount; i++)
                {
                    writeItem(writer, Playlist.VideoTrack[i]);
                }
            }

            //set to 0 on every new track
            m_longStartTime = 0;

            if (writceAudioTrack)
            {
                for (int i = 0; i < Playlist.AudioTrack.ItemCount; i++)
                {
                    writeItem(writer, Playlist.AudioTrack[i]);
                }
            }

            // Runs after both tracks regardless of which flags were set, so copies are added
            // whenever m_videoTrackStrings holds lines.
            AddAudioTrackOfVideo();
        }


        private bool writeItem(StreamWriter writer, MtsPlaylistItem item)
        {
            bool error = false;
            PlaylistItemType itemType = item.ItemType;
            // Only Asset and InterclipAsset items produce a line. Other item types are skipped and
            // advance neither the start time nor the ID.
            switch (itemType)
            {
                case PlaylistItemType.Asset:
                case PlaylistItemType.InterclipAsset:
                    error = writeAssetItem(writer, item);
                    break;
            }

            return error;
        }

        private bool writeAssetItem(StreamWriter writer, MtsPlaylistItem item)
        {
            // An item that has an ID but no loaded asset is fetched from the project database. If
            // that lookup fails, the item is skipped without writing a line.
            if (item.AssetID > 0 && item.Asset == null)
            {
                item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);
                if (item.Asset == null)
                    return false;
            }

            // Metadata is reloaded when it is missing or holds fewer than five items, before
            // GetFullPath reads it.
            if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5)
                item.Asset.LoadMetadata();

            StringBuilder builder = new StringBuilder();

            //ID
            string str = m_ID.ToString();
            builder.Append(str + "; ");
            m_ID++;
            //Track
            //AUDIO OR VIDEO ITEM
            bool isVideoItem = (item.Asset.AssetType == CasObjectType.Video || item.Asset.AssetType == CasObjectType.Image);
            string str1 = isVideoItem ? "1" : "0";
            builder.Append(str1 + "; ");
            //StartTime\" 
            string str2 = (m_longStartTime / 10000d).ToString();
            // Times are divided by 10000; for example, a start of 50000000 prints as 5000. The
            // running total advances only after StartTime has been printed, so the next item
            // starts where this one ends.
            builder.Append(str2 + "; ");
            m_longStartTime += item.Duration;
            //Length\"
            string str3 = (item.Duration / 10000d).ToString();
            builder.Append(str3 + "; ");
            //PlayRate\"
            string str4 = "1.0000";
            builder.Append(str4 + "; ");
            //Locked\"
            string str5 = "FALSE";
            builder.Append(str5 + "; ");
            //Normalized\"
            string str6 = "FALSE";
            builder.Append(str6 + "; ");
            //StretchMethod\"
            string str7 = "0";
            builder.Append(str7 + "; ");
            //Looped\"
            string str8 = "TRUE";
            builder.Append(str8 + "; ");
            //OnRuler\"
            string str9 = "FALSE";
            builder.Append(str9 + "; ");
            //MediaType\"
            string str10 = isVideoItem ? "VIDEO" : "AUDIO";
            builder.Append(str10 + "; ");
            //FileName\"
            string str11 = item.Asset.Metadata.GetFullPath().ToLower();
            // Maps a central-storage UNC path to its local mount. For example, with UNC
            // "\\srv\media" and local "M:\", "\\srv\media\a\b.mxf" becomes "M:\a\b.mxf".
            // The prefix match ignores case, and leading separators are trimmed from the remainder
            // so Path.Combine keeps the local part.
            if (!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC)
              && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal)
              && str11.IndexOf(ExportSettings.CentContLocationUNC, StringComparison.OrdinalIgnoreCase) == 0)
            {
                str11 = str11.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart('\\');
                str11 = Path.Combine(ExportSettings.CentContLocationLocal, str11);
            }
            builder.Append("\"" + str11 + "\"; ");
            //Stream
            string str12 = "0";
            builder.Append(str12 + "; ");
            //StreamStart\"
            string str13 = (item.In / 10000d).ToString();
            builder.Append(str13 + "; ");
            //StreamLength\"
            string str14 = (item.Duration / 10000d).ToString();
            builder.Append(str14 + "; ");
            //FadeTimeIn\"
            //FadeTimeOut\"
            //Sustain Gain
            string str15 = isVideoItem ? VideoPartString : AudioPartString;
            builder.Append(str15 + "; ");

            //write line
            writer.WriteLine(builder.ToString());
            // Only Video assets are kept for the audio copies, and the stored text is identical to
            // the line just written.
            if (item.Asset.AssetType == CasObjectType.Video)
                m_videoTrackStrings.Add(builder.ToString());

            return false;
        }

        private void AddAudioTrackOfVideo()
        {
            if (m_videoTrackStrings.Count == 0)
                return;

            foreach (var videoTrackString in m_videoTrackStrings)
            {
                // Swapping the trailing block replaces the fixed video columns with the audio
                // values before the line is split.
                var audioTrackString = videoTrackString.Replace(VideoPartString, AudioPartString);
                // Splitting on ';' keeps each value's leading space, and the pieces line up with
                // the header columns: 0 is ID, 1 is Track and 10 is MediaType.
                var split = audioTrackString.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // The copy gets a fresh ID from the shared counter, Track 0 and MediaType AUDIO.
                // Its StartTime, Length, FileName and stream values stay those of the video line.
                split[0] = m_ID.ToString();
                split[1] = "0";
                split[10] = "AUDIO";

                string newLine = "";
                for (int i = 0; i < split.Length; i++)
                {
                    newLine += split[i] + "; ";
                }

                //extra ; on last
                newLine = newLine.Remove(newLine.Length - 2, 2);

                m_FileWriter.WriteLine(newLine);

                m_ID++;
            }
        }
    }
}
