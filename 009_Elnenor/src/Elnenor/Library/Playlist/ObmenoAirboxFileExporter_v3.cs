/*
 * Writes a playlist to a line-oriented text file of '#'-tagged lines. WritePlaylistFile opens the
 * target with the chosen encoding, writes the header lines, then writes the items of the video
 * and/or audio tracks picked by TracksToWrite, video first, and closes the writer in a finally
 * block. Per-item writers branch on item type and event subtype. Each writes a #LISTID line plus
 * its own tags; clip items also get a semicolon-separated line with path, in, out and name. Random
 * 15-digit IDs come from one Random held by the instance and are stored back on the playlist and
 * on each item. Static helpers build time-stamped file names, pair marker rows from asset metadata
 * into trim points, and build a clip text block for a single asset.
 */
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
namespace Elnenor.Library.Playlist
{
    public class ObmenoAirboxFileExporter_v3 : PlaylistFileExporter
    {

        /// <summary>
        /// Writer for the file being exported. It is opened in WritePlaylistFile and closed in that
        /// method's finally block, so it is only usable during that call.
        /// </summary>
        System.IO.StreamWriter m_FileWriter;
        /// <summary>
        /// Source for every ID this instance generates. writeHeader and writeItem share it, so all
        /// IDs in one file come from a single sequence.
        /// </summary>
        Random m_Random;

        public ObmenoAirboxFileExporter_v3()
        {
            TargetFileFormat = PlaylistFileFormat.AirBox_v3;
            // The seed is the low 32 bits of the current tick count. Two exporters created within
            // the same tick get the same seed and so the same ID sequence.
            m_Random = new Random((int)DateTime.Now.Ticks);
        }
        public override string DefaultExtension
        {
            get { return ".ply"; }
        }

        public override void Pause()
        {
            throw new NotImplementedException("Method or operation is not implemented");
        }

        public override void Stop()
        {
            throw new NotImplementedException("Method or operation is not implemented");
        }

        public override void Cancel()
        {
            throw new NotImplementedException("Method or operation is not implemented");
        }

        protected override bool WritePlaylistFile()
        {
            try
            {
                // When UseDefaultEncoding is set, Encoding.GetEncoding(0) gives the system default
                // code page. Otherwise the encoding from the settings is used as given.
                Encoding enc = ExportSettings.UseDefaultEncoding ? System.Text.Encoding.GetEncoding(0) : ExportSettings.FileEncoding;
                // append is false, so an existing file at TargetFilePath is overwritten.
                m_FileWriter = new System.IO.StreamWriter(TargetFilePath, false, enc);

                // Any exception from header or item writing lands in the catch below. One failing
                // item therefore stops the whole export and leaves a partly written file behind.
                writeHeader(m_FileWriter);
                writeItems(m_FileWriter);
                return true;
            }
            catch (Exception e)
            {
                // Errors are reported through the informer service instead of being rethrown, so
                // callers only see the false result.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(e));
                return false;
            }
            finally
            {
                // Closing flushes the buffered text; without it the tail of the file could be
                // lost.
                if (m_FileWriter != null)
                    m_FileWriter.Close();
            }
        }

        private void writeHeader(StreamWriter writer)
        {
            // The playlist's ObjectName is written as is, with no escaping.
            writer.WriteLine("#LISTNAME " + this.Playlist.ObjectName);
            long startTimeTicks = 0;
            if (this.Playlist.PlayOnSchedule)
            {
                // Start ticks are read only for scheduled playlists. Unscheduled playlists, and
                // negative values, start the playlist time code at zero.
                startTimeTicks = this.Playlist.Metadata.GetLong(3303);
                if (startTimeTicks < 0) startTimeTicks = 0;
            }
            CasTimeCode playlistStartTime = new CasTimeCode(startTimeTicks, Playlist.FrameRate);
            string start = playlistStartTime.ToString();
            // FVS uses frames in playlist time
            if (start.IndexOf('.') > 0)
                start = start.Remove(start.IndexOf('.'));
            // The text is cut at the first '.', so a string such as '01:00:00.05' is written as
            // '01:00:00'.
            writer.WriteLine("#PLAYLISTTC " + start);
            if (Playlist.LoopPlaylist)
                writer.WriteLine("#LOOP");

            // A new ID replaces the stored one when the settings ask for it on every export, or
            // when none exists yet. It is written back to the playlist, so a later export can
            // reuse it.
            if (ExportSettings.AlwaysGeneratePlaylistId || string.IsNullOrEmpty(Playlist.PlaylistID))
            {
                Playlist.PlaylistID = generateRandomID(m_Random);
            }
            writer.WriteLine("#PLAYLISTID " + Playlist.PlaylistID);
            // The #STARTTIME header line is written only when scheduling is on and both a date and
            // a time are set.
            if (ExportSettings.PlayOnSchedule && ExportSettings.ScheduleDate != DateTime.MinValue && ExportSettings.ScheduleTime != null)
            {
                // The offset counts whole days from today's midnight, since Days drops any partial
                // day. A ScheduleDate two days ahead gives 2 at any hour; yesterday at midnight
                // gives -1.
                TimeSpan diff = ExportSettings.ScheduleDate - DateTime.Today.Date;
                int daysFromToday = diff.Days;
                string tod = ExportSettings.ScheduleTime.ToString();
                //Removing fraction of seconds which causes problems.
                if (tod.IndexOf('.') > -1)
                    tod = tod.Remove(tod.IndexOf('.'));
                // Uses the same field layout as writeClipStartTime. After the fixed 1 and the time
                // of day come -1, -1 and 0 in the slots that method fills from StartEarlier,
                // StartLater and the overlap resolution, then an empty field and the day offset.
                writer.WriteLine("#STARTTIME 1;" + tod + ";-1;-1;0;;" + daysFromToday.ToString());
            }
        }

        private void writeItems(StreamWriter writer)
        {
            // Each flag tests its own bit, so both tracks, one of them, or neither can be written.
            bool writeVideo = (TracksToWrite & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack;
            bool writeAudio = (TracksToWrite & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack;

            if (writeVideo)
            {
                // All video items come before any audio item, and within a track the order follows
                // the track index.
                for (int i = 0; i < Playlist.VideoTrack.ItemCount; i++)
                {
                    // The result of writeItem is ignored, so an item that is skipped leaves no
                    // trace in the file.
                    writeItem(writer, Playlist.VideoTrack[i]);
                }
            }
            if (writeAudio)
            {
                for (int i = 0; i < Playlist.AudioTrack.ItemCount; i++)
                {
                    writeItem(writer, Playlist.AudioTrack[i]);
                }
            }
        }

        private bool writeItem(StreamWriter writer, MtsPlaylistItem item)
        {
            bool written = false;

            // Entry IDs persist on the item and are reused by later exports; only empty ones are
            // filled here.
            if (string.IsNullOrEmpty(item.PlaylistEntryID))
                item.PlaylistEntryID = generateRandomID(m_Random);

            // UniqueExportID is replaced on every call, so it differs between exports of the same
            // item.
            item.UniqueExportID = generateRandomID(m_Random);

            // Asset and interclip asset items share one writer. NotSet and any unlisted type write
            // nothing and return false.
            switch (item.ItemType)
            {
                case PlaylistItemType.Asset:
                case PlaylistItemType.InterclipAsset:
                    written = writeAssetItem(writer, item);
                    break;
                case PlaylistItemType.EmptyTime:
                    written = writeEmptyAssetItem(writer, item);
                    break;
                case PlaylistItemType.Note:
                    written = writeNoteItem(writer, item);
                    break;
                case PlaylistItemType.Event:
                    written = writeEventItem(writer, item);
                    break;
                case PlaylistItemType.NotSet:
                    written = false;
                    break;
                default:
                    break;
            }

            return written;
        }

        private bool writeAssetItem(StreamWriter writer, MtsPlaylistItem item)
        {
            //Always check for loading asset by ID. There may be an object in cache with wrong meatdata.
            if (item.AssetID > 0 && item.Asset == null)
            {
                // The asset is fetched from the project database, reached through the item's track
                // and playlist. If that lookup fails, the item is skipped before any line is
                // written.
                item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);
                if (item.Asset == null)
                    return false;
            }
            // Metadata with fewer than five entries is reloaded before the size, duration and path
            // below are read from it.
            if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5)
                item.Asset.LoadMetadata();
            if (ExportSettings.ExportMetadata)
                writeExtraMetadata(writer, item);
            writer.WriteLine("#LISTID " + item.PlaylistEntryID);
            // Most formats are written under their enum name; only MPG1 and MPG2 are renamed to
            // MPEG1 and MPEG2.
            MtsFileFormat fileType = item.Asset.GetFileFormat();
            string fileFormat = fileType.ToString();
            if (fileType == MtsFileFormat.MPG1)
                fileFormat = "MPEG1";
            else if (fileType == MtsFileFormat.MPG2)
                fileFormat = "MPEG2";
            writer.WriteLine("#TYPE " + fileFormat);

            // A negative FixedStartTime means the item has no fixed start, and then no #STARTTIME
            // line is written.
            if (item.FixedStartTime >= 0)
                writeClipStartTime(writer, item);
            if (item.LoopClip)
                writer.WriteLine("#CLIPLOOP");
            // The size value comes from the asset's metadata, not from the item.
            writer.WriteLine("#ANALYZEDSIZE " + item.Asset.Metadata.GetInt(1032));
            if (!string.IsNullOrEmpty(item.Star))
                writer.WriteLine("#PERFORMER " + item.Star);
            if (!string.IsNullOrEmpty(item.Category))
                writer.WriteLine("#CATEGORY " + item.Category);
            // The #TC line appears only for a positive TimeCode and is written as seconds.
            if (item.TimeCode > 0)
                writer.WriteLine("#TC " + getSecondsString(item.TimeCode));

            CasTimeCode objDuration = item.Asset.Metadata.GetTimeCode(1081);
            CasTimeCode origStartEndDiff = new CasTimeCode(item.Duration, 100d);
            // When the asset's stored duration equals the item's Duration (wrapped at a rate of
            // 100), the in field is left empty. Any difference marks the item as trimmed, and the
            // in point is written.
            bool writeTrimInOut = objDuration.Time != origStartEndDiff.Time;
            // The path is lower-cased before the prefix test, and the UNC prefix in settings is
            // matched without regard to case.
            string fullPath = item.Asset.Metadata.GetFullPath().ToLower();

            // The path is remapped only when both locations are set and the lowercased path starts
            // with the UNC prefix.
            if (!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal) && fullPath.IndexOf(ExportSettings.CentContLocationUNC, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // After removing the prefix, leading backslashes are trimmed from the rest so
                // Path.Combine keeps the local root.
                fullPath = fullPath.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart('\\');
                // Example: prefix '\\srv\media', local root 'd:\playout' and path
                // '\\srv\media\news\a.mxf'. Removing the prefix and trimming gives 'news\a.mxf',
                // which becomes 'd:\playout\news\a.mxf'.
                fullPath = System.IO.Path.Combine(ExportSettings.CentContLocationLocal, fullPath);
            }
            if (!string.IsNullOrEmpty(item.Note))
                writer.WriteLine("#NOTES " + item.Note);

            // The clip line reads path;in;out;;name. The in field is empty for untrimmed items,
            // and the field after out stays empty here.
            writer.Write(fullPath + ";");
            if (writeTrimInOut)
                writer.Write(getSecondsString(item.In) + ";");
            else
                writer.Write(";");
            writer.Write(getSecondsString(item.Out) + ";;");
            // Without an item name, the file name without its extension is used instead, e.g. 'a'
            // for '...\a.mxf'.
            if (string.IsNullOrEmpty(item.Name))
                writer.WriteLine(System.IO.Path.GetFileNameWithoutExtension(fullPath));
            else
                writer.WriteLine(item.Name);
            return true;
        }

        private bool writeClipStartTime(StreamWriter writer, MtsPlaylistItem item)
        {
            // The fixed start is turned into a time code at the playlist's frame rate and cut at
            // the first '.', just like the header's start time.
            CasTimeCode cst = new CasTimeCode(item.FixedStartTime, item.OwnerTrack.OwnerPlaylist.FrameRate);
            string playlistTime = cst.ToString();
            if (playlistTime.IndexOf('.') > -1)
                playlistTime = playlistTime.Remove(playlistTime.IndexOf('.'));
            writer.Write("#STARTTIME 1;" + playlistTime + ";");
            // After the time come StartEarlier, StartLater, the overlap resolution as its integer
            // enum value, an empty field, and then the day.
            writer.Write(item.StartEarlier.ToString() + ";");
            writer.Write(item.StartLater.ToString() + ";");
            int overlapReso = (int)item.CustomOverlapResolution;
            writer.Write(overlapReso.ToString() + ";;");
            // Everyday items get -1 in the day field; all other items get their DayOffset.
            if (item.Everyday)
                writer.WriteLine("-1");
            else
                writer.WriteLine(item.DayOffset.ToString());

            return true;
        }

        private void writeExtraMetadata(StreamWriter writer, MtsPlaylistItem item)
        {
        }

        private bool writeEmptyAssetItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Missing");

            if (item.FixedStartTime >= 0)
                writeClipStartTime(writer, item);
            if (item.LoopClip)
                writer.WriteLine("#CLIPLOOP");
            // Empty-time items have no asset, so the size here is a fixed literal rather than a
            // metadata value.
            writer.WriteLine("#ANALYZEDSIZE 61505997557989375");
            if (!string.IsNullOrEmpty(item.Star))
                writer.WriteLine("#PERFORMER " + item.Star);
            if (!string.IsNullOrEmpty(item.Category))
                writer.WriteLine("#CATEGORY " + item.Category);
            if (item.TimeCode > 0)
                writer.WriteLine("#TC " + getSecondsString(item.TimeCode));
            // #MISSING comes after the optional tags and before #NOTES.
            writer.WriteLine("#MISSING");
            if (!string.IsNullOrEmpty(item.Note))
                writer.WriteLine("#NOTES " + item.Note);
            CasTimeCode origStartEndDiff = new CasTimeCode(item.Duration, 100d);
            // The placeholder clip line has no path and no name after the trailing ';;'. Its in
            // point is written only when In is positive, not by a duration comparison.
            writer.Write("Undefined clip;");
            if (item.In > 0)
                writer.Write(getSecondsString(item.In) + ";");
            else
                writer.Write(";");
            writer.WriteLine(getSecondsString(item.Out) + ";;");

            return true;
        }

        private bool writeNoteItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            // Note items carry only the ID, the type and the note text, with no clip line.
            writer.WriteLine("#TYPE Note");
            writer.WriteLine("#Event Note " + item.Note);
            return true;
        }

        private bool writeEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            bool written = false;

            // Unlisted subtypes write nothing and return false, which writeItems ignores.
            switch (item.SubType)
            {
                case PlaylistItemSubType.EventStop:
                    written = writeStopEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventStopCue:
                    written = writeStopCueEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventReturn:
                    written = writeReturnEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventWait:
                    written = writeWaitEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventWaitUntil:
                    written = writeWaitUntilEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventWaitTimeCode:
                    written = writeWaitTCEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventLogoPreset:
                    written = writeLogoPresetEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventGPI:
                    written = writeGPIEventItem(writer, item);
                    break;
                case PlaylistItemSubType.EventKramerSwitcher:
                    written = writeKrSwitcherEventItem(writer, item);
                    break;
                default:
                    break;
            }

            return written;
        }

        private bool writeStopEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            // Stop, StopCue and Return events each write three fixed lines and use no item field
            // besides the entry ID.
            writer.WriteLine("#TYPE Event");
            writer.WriteLine("#EVENT Stop");

            return true;
        }

        private bool writeStopCueEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Event");
            writer.WriteLine("#EVENT StopCue");

            return true;
        }

        private bool writeReturnEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Event");
            writer.WriteLine("#EVENT Return");

            return true;
        }

        private bool writeWaitEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Event");
            // The wait length comes from Out, written as seconds with three decimals.
            writer.WriteLine("#Event wait " + getSecondsString(item.Out));

            return true;
        }

        private bool writeWaitUntilEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Event");
            // waitto reads Out in the same seconds form as the plain wait.
            writer.WriteLine("#Event waitto " + getSecondsString(item.Out));

            return true;
        }

        private bool writeWaitTCEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Event");
            // Unlike the other waits, waittc writes the integer that GetTotalFrames returns for
            // Out, not seconds.
            writer.WriteLine("#EVENT waittc " + GetTotalFrames(item.Out).ToString());

            return true;
        }

        private bool writeLogoPresetEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Event");
            // These values come as strings from AdditionalProperties. int.Parse throws on a null
            // or malformed value, and that exception reaches WritePlaylistFile, which ends the
            // export and returns false.
            int logoPresetType = int.Parse(item.AdditionalProperties["LogoPresetType"]);
            int eventTimeOffset = int.Parse(item.AdditionalProperties["EventTimeOffset"]);
            // Types 0 and 1 write on or off with the offset, and type 2 writes a preset. Any other
            // type writes only the ID and type lines yet still returns true.
            if (logoPresetType == 0) //ON
            {
                writer.WriteLine("#EVENT logo ON;" + eventTimeOffset.ToString());
            }
            else if (logoPresetType == 1) //OFF
            {
                writer.WriteLine("#EVENT logo Off;" + eventTimeOffset.ToString());
            }
            else if (logoPresetType == 2) //Preset
            {
                // LogoActive chooses between showing the preset and only setting it.
                bool active = bool.Parse(item.AdditionalProperties["LogoActive"]);
                int logo = int.Parse(item.AdditionalProperties["LogoNo"]);
                if (active)
                {
                    writer.Write("#EVENT ShowLogoPreset ");
                }
                else
                {
                    writer.Write("#EVENT SetLogoPreset ");
                }
                // Example: LogoNo 3, offset 0 and active true give '#EVENT ShowLogoPreset 3;0'.
                writer.WriteLine(logo.ToString() + ";" + eventTimeOffset.ToString());
            }
            return true;
        }

        private bool writeGPIEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Ext. Event");
            int eventTimeOffset = int.Parse(item.AdditionalProperties["EventTimeOffset"]);
            int gpiNo = int.Parse(item.AdditionalProperties["GPINo"]);
            // Example: GPINo 2 and offset 5 give '#EXTEVENT /ModName GPI Output;GPI 2;5;;0;0'.
            writer.WriteLine("#EXTEVENT /ModName GPI Output;GPI " + gpiNo.ToString() + ";" + eventTimeOffset.ToString() + ";;0;0");
            return true;
        }

        private bool writeKrSwitcherEventItem(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#LISTID " + item.PlaylistEntryID); //new OBMENO requirement: each line must have unique ID
            writer.WriteLine("#TYPE Ext. Event");
            int eventTimeOffset = int.Parse(item.AdditionalProperties["EventTimeOffset"]);
            int machineNo = int.Parse(item.AdditionalProperties["MachineNo"]);
            int inputNo = int.Parse(item.AdditionalProperties["InputNo"]);
            writer.Write("#EXTEVENT /ModName Kramer Switcher Output;Kramer Switcher ");
            // The machine and input numbers go into the device descriptor in parentheses. The
            // offset and trailing ';;0;0' then match the layout of the GPI event line.
            writer.Write("(P:VS-1211,M:" + machineNo.ToString() + ",I:" + inputNo.ToString() + ")");
            writer.WriteLine(";" + eventTimeOffset.ToString() + ";;0;0");
            return true;
        }

        #region static methods

        /// <summary>
        /// Determines FVS playlist file name according to date and time.
        /// </summary>
        /// <param name="ply">Not used.</param>
        /// <param name="date"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetDailyPlaylistFileName(MtsPlaylist ply, DateTime date, TimeSpan time)
        {
            // The name starts as null; concatenating onto null yields just the added text.
            string fileName = null;

            fileName += date.Year.ToString() + "_";
            // Each part below 10 gets a leading zero, giving yyyy_MM_dd_HH_mm_ss with no
            // extension. For example, 9 h 5 min 0 s ends the name in '09_05_00'.
            fileName += date.Month < 10 ? "0" + date.Month.ToString() : date.Month.ToString();
            fileName += "_";
            fileName += date.Day < 10 ? "0" + date.Day.ToString() : date.Day.ToString();
            fileName += "_";
            // TimeSpan.Hours is only the hours component, so any whole days in time are dropped.
            fileName += time.Hours < 10 ? "0" + time.Hours.ToString() : time.Hours.ToString();
            fileName += "_";
            fileName += time.Minutes < 10 ? "0" + time.Minutes.ToString() : time.Minutes.ToString();
            fileName += "_";
            fileName += time.Seconds < 10 ? "0" + time.Seconds.ToString() : time.Seconds.ToString();

            return fileName;
        }

        /// <summary>
        /// Gets the contents from metadata DB.
        /// If there is one pair contents are outer, if there are more than one pairs of contents
        /// contents are fixed.
        /// </summary>
        /// <returns></returns>
        public static List<Tuple<bool, TimeSpan, TimeSpan, int/*PairNumber*/, string, string/*Extension Type*/>> GetTrimPoints(CasObject obj)
        {
            double sampleRate = obj.Metadata.GetDouble(1137);
            //Recorder uses MD_AUDIO_SAMPLE_RATE field in meatadata
            object markerTable = obj.Metadata.GetObject(1025);
            // Without a marker table the result is null rather than an empty list.
            if (markerTable == null)
                return null;
            DataTable fullDt = (DataTable)markerTable;

            // Each tuple holds a closed flag, the in time, the out time, the pair number, the
            // category name, and an extension type that is always empty here.
            List<Tuple<bool, TimeSpan, TimeSpan, int, string, string>> timePoints = new List<Tuple<bool, TimeSpan, TimeSpan, int, string, string>>(fullDt.Rows.Count);
            for (int i = 0; i < fullDt.Rows.Count; i++)
            {
                DataRow row = fullDt.Rows[i];

                try
                {
                    DateTime tod = DateTime.Now;
                    string label = "";
                    string catName = "";
                    string extType = "";
                    int _pairNo = 0;
                    // Columns are looked up by numeric names. Only rows labelled 'Marker In' or
                    // 'Marker Out' are used; all others are skipped.
                    label = row[1925.ToString()] as string;
                    if (label != "Marker In" && label != "Marker Out")
                        continue;

                    _pairNo = Convert.ToInt32(row[1931.ToString()]);
                    // Only the marker's time of day is kept; its date part is dropped.
                    tod = (DateTime)row[1926.ToString()];
                    catName = Convert.ToString(row[1927.ToString()]);

                    if (label == "Marker In")
                    {
                        // Each In row appends an open entry, with the flag false and the out time
                        // zero, in row order.
                        Tuple<bool, TimeSpan, TimeSpan, int, string, string> original = new Tuple<bool, TimeSpan, TimeSpan, int, string, string>(false, tod.TimeOfDay, TimeSpan.Zero, _pairNo, catName, extType);
                        timePoints.Add(original);
                    }
                    else if (label == "Marker Out")
                    {
                        // An Out row closes the first open entry with the same pair number,
                        // replacing it at the same index so order is kept. An Out with no open In
                        // is ignored.
                        Tuple<bool, TimeSpan, TimeSpan, int, string, string> item = timePoints.FirstOrDefault(x => !x.Item1 && x.Item4 == _pairNo);
                        if (item != null)
                        {
                            Tuple<bool, TimeSpan, TimeSpan, int, string, string> result = new Tuple<bool, TimeSpan, TimeSpan, int, string, string>(true, item.Item2, tod.TimeOfDay, _pairNo, item.Item5, item.Item6);
                            int idx = timePoints.IndexOf(item);
                            timePoints.RemoveAt(idx);
                            timePoints.Insert(idx, result);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A row that fails to read or convert is logged, when an informer exists, and
                    // skipped; the loop continues.
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().WriteLog("checkTrimCutomInOutsToAssets: " + ex.ToString());
                }
            }

            // Example: In pair 1 at 10:00:05, In pair 2 at 10:01:00 and Out pair 1 at 10:00:20
            // give [(true, 10:00:05, 10:00:20, 1), (false, 10:01:00, 0, 2)]. Unmatched In entries
            // stay open in the result.
            return timePoints;
        }

        public static string GetClipString(CasObject asset, long In, long Out)
        {
            // Returns null, not an empty string, for a negative ID, missing or empty metadata, or
            // an asset that is neither audio nor video.
            if (asset.ObjectID < 0)
                return null;
            if (asset.Metadata == null || asset.Metadata.Items.Count < 1)
                return null;
            if (asset.AssetType != CasObjectType.Audio && asset.AssetType != CasObjectType.Video)
                return null;

            // A fresh Random with a distinct seed on each call.
            Random rd = new Random(Guid.NewGuid().GetHashCode());
            // The LISTID is new on each call and is stored nowhere.
            string clipString = "#LISTID " + generateRandomID(rd);
            string houseID = string.Empty;

            if (asset.OwnerProject != null) //asset is in the trash, skip this
            {
                // Only the first template name is used.
                string[] listTemplates = MtsPlaylistMetadataHelper.GetTemplateNames(asset.OwnerProject);
                if (listTemplates != null && listTemplates.Length > 0)
                {
                    MtsPlaylistMetadataTemplate currentTemplate = MtsPlaylistMetadataHelper.GetTemplate(asset.OwnerProject, listTemplates[0]);
                    List<KeyValuePair<string, string>> values = currentTemplate.GetMetadataValues(asset);

                    for (int i = 0; i < values.Count; i++)
                    {
                        var pair = values[i];
                        string fieldName = pair.Key;
                        // Each value goes on its own CRLF-separated line, and field names match
                        // without regard to case. CATEGORY, STAR, HOUSEID and TAPEID get their own
                        // tags; every other field becomes '#METADATA name<tab>value'.
                        clipString += "\r\n";
                        if (string.Compare(fieldName, "CATEGORY", true) == 0)
                            clipString += "#CATEGORY " + pair.Value;
                        else if (string.Compare(fieldName, "STAR", true) == 0)
                            clipString += "#PERFORMER " + pair.Value;
                        else if (string.Compare(fieldName, "HOUSEID", true) == 0)
                        {
                            clipString += "#HOUSEID " + pair.Value;
                            // houseID feeds the clip line, so if HOUSEID occurs more than once,
                            // the last value wins.
                            houseID = pair.Value;
                        }
                        else if (string.Compare(fieldName, "TAPEID", true) == 0)
                            clipString += "#TAPEID " + pair.Value;
                        else clipString += "#METADATA " + fieldName + "\t" + pair.Value;
                    }
                }
            }

            CasTimeCode origStartEndDiff = asset.Metadata.GetTimeCode(1081);
            long dur = Out - In;

            // The in point is written only when Out minus In differs from the stored duration in
            // ticks.
            bool writeTrimInOut = !(origStartEndDiff.Ticks == dur);
            string fullPath = asset.Metadata.GetFullPath();
            // Only UNC paths go through the host rename. Other paths are used as stored, without
            // the lowercasing that writeAssetItem applies.
            if (fullPath.StartsWith(@"\\")) fullPath = replaceIPAddressWithName(fullPath);

            clipString += "\r\n" + fullPath + ";";
            if (writeTrimInOut)
                clipString += getSecondsString(In) + ";";
            else
                clipString += ";";
            // The clip line reads path;in;out;houseID;name and has no trailing line break.
            clipString += getSecondsString(Out) + ";" + houseID + ";";
            clipString += asset.ObjectName;

            return clipString;
        }

        private static string replaceIPAddressWithName(string fullPath)
        {
            // The host is the text between the leading '\\' and the next backslash.
            string tmp = fullPath.Substring(2, fullPath.IndexOf('\\', 2) - 2);
            int idx = tmp.IndexOf('.');
            int num = 0;

            // The host counts as an address only when it has a '.' after position 0 and the text
            // before that first '.' parses as an int. Named hosts pass through unchanged.
            if (idx > 0)
            {
                if (int.TryParse(tmp.Substring(0, idx), out num))
                {
                    string hostName = getHostName(tmp);
                    if (hostName != tmp)
                        return fullPath.Replace(tmp, hostName);
                }
            }
            return fullPath;
        }

        private static string getHostName(string ipAddress)
        {
            try
            {
                // This is a synchronous DNS lookup, so the call waits for the resolver.
                IPHostEntry hostEntry = Dns.GetHostEntry(ipAddress);
                if (hostEntry == null || string.IsNullOrEmpty(hostEntry.HostName))
                    return ipAddress;
                // A fully qualified name is cut at its first '.', keeping the short host name.
                if (hostEntry.HostName.Contains("."))
                {
                    return hostEntry.HostName.Substring(0, hostEntry.HostName.IndexOf('.'));
                }
                else return hostEntry.HostName;
            }
            catch (SocketException) { /*Ignore exceptions*/}
            // Only SocketException is caught. On it, or on an empty name, the input comes back
            // unchanged and the path stays as it was.
            return ipAddress;
        }

        private static string generateRandomID(Random rd)
        {
            string generated = null;
            // Builds fifteen digits, each 0 to 9, from the given Random. Leading zeros are kept
            // because the result is text.
            for (int i = 0; i < 15; ++i)
                generated += rd.Next(10).ToString();
            return generated;
        }

        private static string getSecondsString(double time)
        {
            int secs;
            int milisec;

            secs = (int)time;
            // The casts truncate rather than round. Example: 2.25 gives 250 ms and '2.250'; 0.0625
            // gives 62.5, truncated to 62 and padded to '062', so '0.062'.
            milisec = (int)((time - (double)secs) * 1000.0);
            string milisecStr = milisec.ToString();

            //padding for decimal frame at the end of duration.
            if (milisec < 10)
            {
                milisecStr = "00" + milisecStr;
            }
            else if (milisec < 100)
            {
                milisecStr = "0" + milisecStr;
            }
            // The separator follows the current culture, so the same value is written as '2.250'
            // or '2,250' depending on machine settings.
            string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return secs.ToString() + decimalSeparator + milisecStr;
        }

        private static string getSecondsString(long time)
        {
            TimeSpan ts = new TimeSpan(time); //obmeno ticks and TimeSpan ticks are the same
            // Example: 25,000,000 ticks are 2.5 seconds and give '2.500'.
            return getSecondsString(ts.TotalSeconds);
        }

        #endregion //static methods

    }
}
