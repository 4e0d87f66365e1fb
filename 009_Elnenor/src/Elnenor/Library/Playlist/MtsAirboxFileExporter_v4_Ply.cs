/*
 * Writes a playlist out as a line-based ".ply" text file. The base class calls WritePlaylistFile,
 * which writes the header and then one block per track item. writeItem routes each item by type to
 * a writer for assets, empty time, notes or events; events are routed again by subtype. Each block
 * starts with the WriteItemStartMetadata hook and is built mostly from "#KEY value" lines; asset
 * blocks end with a file line from WriteItemFileInfo, which subclasses can override. One Random,
 * seeded when the object is built, supplies the 15-digit IDs that are written to the file and also
 * stored back on the playlist and its items.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

using Elnenor.Library.Enums;

using Elnenor.MAM.Objects;
using Elnenor.MAM.Services;
using static Elnenor.MAM.Services.ServiceLocator;

namespace Elnenor.Library.Playlist
{
	/// <summary>
	/// Pause, Stop and Cancel throw NotImplementedException, so callers can only run a full export.
	/// </summary>
	class MtsAirboxFileExporter_v4_Ply : PlaylistFileExporter
	{
		/// <summary>
		/// Holds the writer only while WritePlaylistFile runs; it is closed in that method's
		/// finally block.
		/// </summary>
		protected StreamWriter m_FileWriter;
		/// <summary>
		/// Seeded from DateTime.Now.Ticks cut to int. It is shared by every ID generated through
		/// this instance.
		/// </summary>
		protected Random       m_Random;

		public MtsAirboxFileExporter_v4_Ply()
		{
			TargetFileFormat = PlaylistFileFormat.AirBox_v4_Ply;

			m_Random = new Random((int)DateTime.Now.Ticks);
		}

		public override string DefaultExtension
		{
			get{ return ".ply"; }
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

		/// <summary>
		/// Opens the target path in overwrite mode, then writes the header before the items. Any
		/// exception from either step is reported through IApplicationInformer and turns into
		/// false. The finally block closes the writer on success or failure, so an error leaves a
		/// partly written file.
		/// </summary>
		protected override bool WritePlaylistFile()
		{
			try
			{
				// Encoding.GetEncoding(0) asks for code page 0, which is the system default code
				// page.
				Encoding encoding = ExportSettings.UseDefaultEncoding ? Encoding.GetEncoding(0) : ExportSettings.FileEncoding;
				m_FileWriter = new StreamWriter(TargetFilePath, false /* don't append */, encoding);

				writeHeader(m_FileWriter);
				writeItems(m_FileWriter);

				return true;
			}
			catch(Exception exc)
			{
				GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exc));
				return false;
			}
			finally
			{
				if(m_FileWriter != null) m_FileWriter.Close();
			}
		}
 
		/// <summary>
		/// Writes the header lines in this order: #LISTNAME, #PLAYLISTTC, then #LOOP if set,
		/// #PLAYLISTID, and #STARTTIME if scheduled.
		/// </summary>
		private void writeHeader(StreamWriter writer)
		{
			writer.WriteLine("#LISTNAME " + Playlist.ObjectName);

			long timeCode = 0;
			if(Playlist.PlayOnSchedule)
			{
                timeCode = Playlist.Metadata.GetLong(MetadataItemTypes.PLAYLIST_FIXED_START_TIME);
				// A negative fixed start time is clamped to 0, so #PLAYLISTTC is never negative.
				if(timeCode < 0)
				{
					timeCode = 0;
				}
			}
			CasTimeCode totalTimeCode = new CasTimeCode(timeCode, Playlist.FrameRate);
			string tcStr = totalTimeCode.ToString();

			// Drops everything from the first '.' in the timecode text. The check is > 0, so a '.'
			// at index 0 would be kept.
			if(tcStr.IndexOf('.') > 0)
			{
				tcStr = tcStr.Remove(tcStr.IndexOf('.'));
			}

			writer.WriteLine("#PLAYLISTTC " + tcStr);

			if(Playlist.LoopPlaylist)
			{
				writer.WriteLine("#LOOP");
			}

			if(ExportSettings.AlwaysGeneratePlaylistId == true ||
				string.IsNullOrEmpty(Playlist.PlaylistID))
			{
				// The new ID is stored on the playlist object, so later exports reuse it unless
				// AlwaysGeneratePlaylistId is set.
				Playlist.PlaylistID = generateRandomID(m_Random);
			}

			writer.WriteLine("#PLAYLISTID " + Playlist.PlaylistID);

			if(ExportSettings.PlayOnSchedule && ExportSettings.ScheduleDate != DateTime.MinValue && ExportSettings.ScheduleTime != null)
			{
				// Counts whole days from today to the schedule date. For example, a schedule date
				// two days after today gives days = 2, and a past date gives a negative number.
				TimeSpan timeSpanDifferenceInDays = ExportSettings.ScheduleDate - DateTime.Today.Date;

				int days = timeSpanDifferenceInDays.Days;
				string timeCodeStr = ExportSettings.ScheduleTime.ToString();

				if(timeCodeStr.IndexOf('.') > -1)
				{
					timeCodeStr = timeCodeStr.Remove(timeCodeStr.IndexOf('.'));
				}
					
				writer.WriteLine("#STARTTIME 1;" + timeCodeStr + ";-1;-1;0;;" + days.ToString());
			}
		}

		/// <summary>
		/// Video items are written before audio items, each in track order. A track is written only
		/// when its flag is set in TracksToWrite.
		/// </summary>
		private void writeItems(StreamWriter writer)
		{
			bool videoTrack = (TracksToWrite & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack;
			bool audioTrack = (TracksToWrite & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack;

			if(videoTrack)
			{
				for(int i = 0; i < Playlist.VideoTrack.ItemCount; i++)
				{
					writeItem(writer, Playlist.VideoTrack[i]);
				}
			}
			if(audioTrack)
			{
				for(int i = 0; i < Playlist.AudioTrack.ItemCount; i++)
				{
					writeItem(writer, Playlist.AudioTrack[i]);
				}
			}
		}

		/// <summary>
		/// The entry ID is made only when missing and then kept on the item. UniqueExportID is
		/// replaced on every export, so the signature line differs each run. NotSet, and any type
		/// not listed in the switch, write nothing and give false.
		/// </summary>
		private bool writeItem(StreamWriter writer, MtsPlaylistItem item)
		{
			bool result = false;

			if(string.IsNullOrEmpty(item.PlaylistEntryID))
			{
				item.PlaylistEntryID = generateRandomID(m_Random);
			}

			item.UniqueExportID = generateRandomID(m_Random);

			switch(item.ItemType)
			{
				case PlaylistItemType.Asset:
				case PlaylistItemType.InterclipAsset:
					result = writeAssetItem(writer, item);
					break;

				case PlaylistItemType.EmptyTime:
					result = writeEmptyAssetItem(writer, item);
					break;

				case PlaylistItemType.Note:
					result = writeNoteItem(writer, item);
					break;

				case PlaylistItemType.Event:
					result = writeEventItem(writer, item);
					break;

				case PlaylistItemType.NotSet:
					result = false;
					break;
			}

			return result;
		}

		private bool writeAssetItem(StreamWriter writer, MtsPlaylistItem item)
		{
			// Loads the asset from the project database when only its ID is known. If the lookup
			// fails, the method returns false before writing any line.
			if(item.AssetID > 0 && item.Asset == null)
			{
				item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);

				if(item.Asset == null)
					return false;
			}

			// Metadata with fewer than 5 entries is treated as not loaded and is reloaded.
			if(item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5)
				item.Asset.LoadMetadata();

			string houseId;

            WriteItemStartMetadata(writer, item);

			// The signature joins the project GUID, the realized playlist GUID and this export's
			// unique ID with backslashes.
			writer.WriteLine("#METADATA ElnenorSignature\t" + Playlist.OwnerProject.GUID + "\\" + ExportSettings.RealizedPlaylistGUID + "\\" + item.UniqueExportID);

			// A single space is the default house ID in the file line. writeExtraMetadata replaces
			// it only when metadata export is on and a HOUSEID entry exists.
			houseId = " ";

			if(ExportSettings.ExportMetadata)
				writeExtraMetadata(writer, item, ref houseId);

			if(item.TimeCode > 0)
				writer.WriteLine("#TC " + getSecondsString(item.TimeCode));

            CasTimeCode tc = item.Asset.Metadata.GetTimeCode((int)DataConstants.TRIMMED_LENGTH);

            CasTimeCode inOutDuration = new CasTimeCode(item.Duration, 100d);

            bool isTrimmed = false;
            if(tc != null)
            {
                // The item counts as trimmed when the asset's trimmed length differs from the item
                // duration. With no trimmed length it stays false, and WriteItemFileInfo then
                // leaves the in point empty.
                isTrimmed = (tc.Time != inOutDuration.Time);
            }

			writer.WriteLine("#LISTID " + item.PlaylistEntryID);

            MtsFileFormat fileFormatEnum = item.Asset.GetFileFormat();
			string fileFormat = fileFormatEnum.ToString();

			{
				// MPEG formats are written with their full names
				if(fileFormatEnum == MtsFileFormat.MPG1)
                {
					fileFormat = "MPEG1";
                }
				else if(fileFormatEnum == MtsFileFormat.MPG2)
                {
					fileFormat = "MPEG2";
                }

				writer.WriteLine("#TYPE " + fileFormat);
			}

			if(item.FixedStartTime >= 0)
			{
				writeClipStartTime(writer, item);
			}

			if(item.LoopClip)
			{
				writer.WriteLine("#CLIPLOOP");
			}

			// Writes the media file size from the asset metadata.
			writer.WriteLine("#ANALYZEDSIZE " + item.Asset.Metadata.GetLong((int) MetadataItemTypes.MEDIA_FILE_SIZE).ToString());

			if(tc != null)
            {
                writer.WriteLine("#ORIGINALDURATION " + getSecondsString(tc.Ticks));
            }

            double videoDuration = item.Asset.Metadata.GetDouble(MetadataItemTypes.VIDEO_LENGTH);
            if(videoDuration > 0)
            {
				string videoDurationStr = getSecondsString(videoDuration);

				// For example, "25.000" becomes "25" and "29.970" becomes "29.97". The ".000" test
				// matches only when the culture's decimal separator is '.'.
				if(videoDurationStr.EndsWith(".000"))
                {
					videoDurationStr = videoDurationStr.Remove(videoDurationStr.Length - 4, 4);
                }
				else
                {
					videoDurationStr = videoDurationStr.Remove(videoDurationStr.Length - 1, 1);
                }

				writer.WriteLine("#FPS " + videoDurationStr);
            }

			// The path is lower-cased before the UNC check below, so the prefix match ignores
			// case.
			string fileName = item.Asset.Metadata.GetFullPath().ToLowerInvariant();

			// adjust the file location for play-out need
			if(! string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) &&
				! string.IsNullOrEmpty(ExportSettings.CentContLocationLocal))
			{
				// The UNC prefix is replaced only when the path starts with it. The path is
				// lower-cased before this check, and the prefix is lower-cased for the comparison
				// as well.
				if(fileName.IndexOf(ExportSettings.CentContLocationUNC.ToLowerInvariant()) == 0)
				{
					// Leading backslashes are trimmed from the leftover part so Path.Combine keeps
					// the local root.
					fileName = fileName.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart('\\');
					// For example, with UNC prefix "\\srv\share" and local root "D:\media",
					// "\\srv\share\clips\a.mpg" becomes "D:\media\clips\a.mpg". The leftover part
					// stays lower-cased.
					fileName = Path.Combine(ExportSettings.CentContLocationLocal, fileName);
				}
			}

			if(! string.IsNullOrEmpty(item.Note))
			{
				writer.WriteLine("#NOTES " + item.Note);
			}

            // The file info has no line break. The name written next ends that same line.
            WriteItemFileInfo(writer, item, fileName, isTrimmed, houseId);

			// With no item name, the file name without its folder and extension is used.
			if(string.IsNullOrEmpty(item.Name))
			{
				writer.WriteLine(Path.GetFileNameWithoutExtension(fileName));
			}
			else
			{
				writer.WriteLine(item.Name);
			}

			return true;
		}

        /// <summary>
        /// Does nothing here. Every asset, empty-time, note and event block calls it first, so a
        /// subclass can add lines before #LISTID.
        /// </summary>
        protected virtual void WriteItemStartMetadata(StreamWriter writer, MtsPlaylistItem item)
        {
        }

        /// <summary>
        /// Writes "path"; in; out;houseId; with no newline. For example, an untrimmed item with out
        /// point 12.5 s and the default house ID gives "x.mpg"; ; 12.500; ; and the caller then
        /// appends the name.
        /// </summary>
        protected virtual void WriteItemFileInfo(StreamWriter writer, MtsPlaylistItem item, string filePath, bool isTrimmed, string houseId)
        {
            writer.Write("\"" + filePath + "\"; ");
            if(isTrimmed)
            {
                writer.Write(getSecondsString(item.In) + "; ");
            }
            else
            {
                writer.Write("; ");
            }
            writer.Write(getSecondsString(item.Out) + ";" + houseId + "; ");
        }

        /// <summary>
        /// Key names are matched without regard to case. STAR is written as #PERFORMER, and unknown
        /// keys go out as #METADATA key&lt;tab&gt;value. If several HOUSEID entries exist, the last
        /// one sets houseId.
        /// </summary>
        private void writeExtraMetadata(StreamWriter writer, MtsPlaylistItem item, ref string houseId)
		{
			if(item.CustomMetadata.Count == 0)
			{
				return;
			}

			for(int i = 0; i < item.CustomMetadata.Count; i++)
			{
				string mdItemName = item.CustomMetadata[i].Key;

				if(string.Compare(mdItemName, "CATEGORY", true) == 0)
				{
					writer.WriteLine("#CATEGORY " + item.CustomMetadata[i].Value);
				}
				else if(string.Compare(mdItemName, "STAR", true) == 0)
				{
					writer.WriteLine("#PERFORMER " + item.CustomMetadata[i].Value);
				}
				else if(string.Compare(mdItemName, "HOUSEID", true) == 0)
				{
					houseId = item.CustomMetadata[i].Value;
					writer.WriteLine("#HOUSEID " + houseId);
				}
				else if(string.Compare(mdItemName, "TAPEID", true) == 0)
				{
					writer.WriteLine("#TAPEID " + item.CustomMetadata[i].Value);
				}
				else
				{
					writer.WriteLine("#METADATA " + item.CustomMetadata[i].Key + "\t" + item.CustomMetadata[i].Value);
				}
			}
		}

		/// <summary>
		/// Writes #STARTTIME 1;time;StartEarlier;StartLater;overlap;;day. Day is -1 for an everyday
		/// item and DayOffset otherwise. The time is cut at its first '.', as in the header.
		/// </summary>
		private bool writeClipStartTime(StreamWriter writer, MtsPlaylistItem item)
		{
            CasTimeCode time = new CasTimeCode(item.FixedStartTime, item.OwnerTrack.OwnerPlaylist.FrameRate);

			string timeString = time.ToString();

			if(timeString.IndexOf('.') > -1)
			{
				timeString = timeString.Remove(timeString.IndexOf('.'));
			}

			writer.Write("#STARTTIME 1;" + timeString + ";");
			writer.Write(item.StartEarlier.ToString() + ";");
			writer.Write(item.StartLater.ToString() + ";");
			int overlapResolutionValue = (int)item.CustomOverlapResolution;
            writer.Write(overlapResolutionValue.ToString() + ";;");

			if(item.Everyday)
			{
				writer.WriteLine("-1");
			}
			else
			{
				writer.WriteLine(item.DayOffset.ToString());
			}

			return true;
		}

		/// <summary>
		/// Writes a placeholder block for empty time, flagged with #TYPE Missing and #MISSING. Its
		/// file line uses "Undefined clip" in place of a path.
		/// </summary>
		private bool writeEmptyAssetItem(StreamWriter writer, MtsPlaylistItem item)
		{
            WriteItemStartMetadata(writer, item);

			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Missing");

			if(item.FixedStartTime >= 0)
			{
				writeClipStartTime(writer, item);
			}

			if(item.LoopClip)
			{
				writer.WriteLine("#CLIPLOOP");
			}

			writer.WriteLine("#ANALYZEDSIZE " + "61505997557989375");

			if(!string.IsNullOrEmpty(item.Star))
				writer.WriteLine("#PERFORMER " + item.Star);
			
			if(!string.IsNullOrEmpty(item.Category))
				writer.WriteLine("#CATEGORY " + item.Category);
			
			if(item.TimeCode > 0)
				writer.WriteLine("#TC " + getSecondsString(item.TimeCode));

			writer.WriteLine("#MISSING");

			if(!string.IsNullOrEmpty(item.Note))
			{
				writer.WriteLine("#NOTES " + item.Note);
			}

			CasTimeCode inOutDuration = new CasTimeCode(item.Duration, 100d);

			writer.Write("Undefined clip;");
			// The in point is written only when it is positive. Otherwise the field is left empty,
			// so the out point still falls in the third field.
			if(item.In > 0)
				writer.Write(getSecondsString(item.In) + ";");
			else
				writer.Write(";");

			writer.WriteLine(getSecondsString(item.Out) + ";;");

			return true;
		}

		/// <summary>
		/// Notes carry their text in the #Event Note line. They have no file line and no #NOTES
		/// line.
		/// </summary>
		private bool writeNoteItem(StreamWriter writer, MtsPlaylistItem item)
		{
            WriteItemStartMetadata(writer, item);

			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Note");
			writer.WriteLine("#Event Note " + item.Note);
			return true;
		}

		/// <summary>
		/// The start hook runs before the subtype switch, so an unmatched subtype writes only the
		/// hook's output and returns false.
		/// </summary>
		private bool writeEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
            WriteItemStartMetadata(writer, item);

			bool result = false;

			switch(item.SubType)
			{
				case PlaylistItemSubType.EventStop:
					result = writeStopEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventStopCue:
					result = writeStopCueEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventReturn:
					result = writeReturnEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventWait:
					result = writeWaitEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventWaitUntil:
					result = writeWaitUntilEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventWaitTimeCode:
					result = writeWaitTCEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventLogoPreset:
					result = writeLogoPresetEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventGPI:
					result = writeGPIEventItem(writer, item);
					break;

				case PlaylistItemSubType.EventKramerSwitcher:
					result = writeKrSwitcherEventItem(writer, item);
					break;

				case PlaylistItemSubType.External:
					result = writeExternalEventItem(writer, item);
					break;

				case PlaylistItemSubType.LiveInput:
					result = writeLiveInputEventItem(writer, item);
					break;
			}

			return result;
		}

		private bool writeStopEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Event");
			writer.WriteLine("#EVENT Stop");
			return true;
		}

		/// <summary>
		/// Writes the plugin, title, time offset and command from AdditionalProperties in that
		/// order, separated by semicolons, after "/ModName".
		/// </summary>
		private bool writeExternalEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);

			string extModuleName    = item.AdditionalProperties["Plugin"];
			string functionName     = item.AdditionalProperties["Title"];
			string timeOffset       = item.AdditionalProperties["EventTimeOffset"];
			string extCommandString = item.AdditionalProperties["Command"];

			writer.WriteLine(string.Format("#EXTEVENT /ModName {0};{1};{2};{3}", extModuleName, functionName, timeOffset, extCommandString));

			return true;
		}

		private bool writeLiveInputEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#CATEGORY " + item.Category);

			// The live stream line holds the command and the out point as seconds.
			writer.WriteLine(string.Format("#LIVE_STREAM {0};{1}", item.AdditionalProperties["Command"], getSecondsString(item.Out)));

			return true;
		}

		private bool writeStopCueEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Event");
			writer.WriteLine("#EVENT StopCue");
			return true;
		}

		private bool writeReturnEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Event");
			writer.WriteLine("#EVENT Return");
			return true;
		}

		private bool writeWaitEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Event");
			writer.WriteLine("#Event wait " + getSecondsString(item.Out));	// Delay is in Out
			return true;
		}

		private bool writeWaitUntilEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Event");
			writer.WriteLine("#Event waitto " + getSecondsString(item.Out));	// Delay is in Out
			return true;
		}

		private bool writeWaitTCEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Event");
			// Unlike the other wait events, this one writes a frame count from GetTotalFrames
			// instead of seconds.
			writer.WriteLine("#EVENT waittc " + GetTotalFrames(item.Out).ToString());	// Delay is in Out
			return true;
		}

		/// <summary>
		/// Preset type 0 turns the logo on and 1 turns it off. Type 2 shows or only sets preset
		/// LogoNo, depending on LogoActive. Any other type writes just the #LISTID and #TYPE lines.
		/// A non-numeric or non-boolean property makes Parse throw, and WritePlaylistFile then
		/// reports the error and returns false.
		/// </summary>
		private bool writeLogoPresetEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Event");

			int logoPresetType = int.Parse(item.AdditionalProperties["LogoPresetType"]);
			int timeOffset = int.Parse(item.AdditionalProperties["EventTimeOffset"]);
			if(logoPresetType == 0)
			{
				writer.WriteLine("#EVENT logo ON;" + timeOffset);
			}
			else if(logoPresetType == 1)
			{
				writer.WriteLine("#EVENT logo Off;" + timeOffset);
			}
			else if(logoPresetType == 2)
			{
				bool isLogoActive  = bool.Parse(item.AdditionalProperties["LogoActive"]);
				int logoPresetNo = int.Parse(item.AdditionalProperties["LogoNo"]);
				if(isLogoActive)
					writer.Write("#EVENT ShowLogoPreset ");
				else
					writer.Write("#EVENT SetLogoPreset ");
				writer.WriteLine(logoPresetNo + ";" + timeOffset);
			}
			return true;
		}

		private bool writeGPIEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Ext. Event");

			int timeOffset = int.Parse(item.AdditionalProperties["EventTimeOffset"]);
			int gpiNo      = int.Parse(item.AdditionalProperties["GPINo"]);

			// For GPI number 3 and offset 0, the line is "#EXTEVENT /ModName GPI Output;GPI
			// 3;0;;0;0".
			writer.WriteLine("#EXTEVENT /ModName GPI Output;GPI " + gpiNo + ";" + timeOffset + ";;0;0");

			return true;
		}

		private bool writeKrSwitcherEventItem(StreamWriter writer, MtsPlaylistItem item)
		{
			writer.WriteLine("#LISTID " + item.PlaylistEntryID);
			writer.WriteLine("#TYPE Ext. Event");

			int timeOffset = int.Parse(item.AdditionalProperties["EventTimeOffset"]);
			int machineNo = int.Parse(item.AdditionalProperties["MachineNo"]);
			int inputNo    = int.Parse(item.AdditionalProperties["InputNo"]);

			writer.Write("#EXTEVENT /ModName Kramer Switcher Output;Kramer Switcher ");
			// The switcher name carries the machine and input numbers, for example
			// "(P:VS-1211,M:1,I:4)".
			writer.Write("(P:VS-1211,M:" + machineNo + ",I:" + inputNo + ")");
			writer.WriteLine(";" + timeOffset + ";;0;0");

			return true;
		}

		/// <summary>
		/// Builds a year_month_day_hour_minute_second string from the date and the time of day.
		/// Every part except the year is zero-padded to two digits, so 9 h 5 min 0 s becomes
		/// "09_05_00".
		/// </summary>
		public static string GetDailyPlaylistFileName(MtsPlaylist ply, DateTime date, TimeSpan time)
		{
			string dateString = null;

			dateString = date.Year + "_";
			dateString += date.Month <  10 ? "0" + date.Month : "" + date.Month;
			dateString += "_";
			dateString += date.Day < 10 ? "0" + date.Day : "" + date.Day;
			dateString += "_";
			dateString += time.Hours < 10 ? "0" + time.Hours : "" + time.Hours;
			dateString += "_";
			dateString += time.Minutes < 10 ? "0" + time.Minutes : "" + time.Minutes;
			dateString += "_";
			dateString += time.Seconds < 10 ? "0" + time.Seconds : "" + time.Seconds;

			return dateString;
		}

		/// <summary>
		/// Returns null for a negative object ID, for missing or empty metadata, and for assets
		/// that are neither audio nor video. Otherwise it returns a #LISTID line and a file line
		/// separated by CRLF, with no trailing newline. The path is used as stored: it is not
		/// lower-cased or remapped as in writeAssetItem.
		/// </summary>
		public static string GetClipString(CasObject asset)
		{
			if(asset.ObjectID < 0)
				return null;

			if(asset.Metadata == null || asset.Metadata.Items.Count == 0)
				return null;


            if(asset.AssetType != CasObjectType.Audio && asset.AssetType != CasObjectType.Video)
            {
				return null;
            }

			// A fresh Random with a distinct seed on each call.
			Random random = new Random(Guid.NewGuid().GetHashCode());
			string result = "#LISTID " + generateRandomID(random);

            CasTimeCode tc = asset.Metadata.GetTimeCode((int)DataConstants.TRIMMED_LENGTH);
            long startTime = asset.Metadata.GetLong((int)DataConstants.INTERCLIP_IN_POINT);
            long endTime   = asset.Metadata.GetLong((int)DataConstants.INTERCLIP_OUT_POINT);
            long duration  = endTime - startTime;

            bool isTrimmed = false;
            if(tc != null)
            {
                // The clip counts as trimmed when the trimmed-length ticks differ from out point
                // minus in point. Only then is the in point written.
                isTrimmed = (tc.Ticks != duration);
            }

            string fileName = asset.Metadata.GetFullPath();
			result += "\r\n\"" + fileName + "\"; ";
            if(isTrimmed)
            {
                result += getSecondsString(startTime) + "; ";
            }
            else
            {
                result += "; ";
            }

            result += getSecondsString(endTime) + "; ; ";
			result += asset.ObjectName;

			return result;
		}

		/// <summary>
		/// Returns 15 decimal digits. The first digit is 1 + Next(9), which is 1 to 9, so the ID
		/// never starts with 0.
		/// </summary>
		private static string generateRandomID(Random rd)
		{
			string result = null;

			for(int i = 0; i < 15; i++)
			{
				if(i == 0)
					result += (1 + rd.Next(9)).ToString();
				else
					result += rd.Next(10).ToString();
			}

			return result;
		}

		/// <summary>
		/// Formats seconds as whole seconds, the current culture's decimal separator, and
		/// milliseconds padded to three digits. For example, 12.3456 gives 12 and 345, which
		/// becomes "12.345"; 3.05 gives "3.050". Fractions are truncated, not rounded.
		/// </summary>
		private static string getSecondsString(double time)
		{
			int frames    = (int)time;		// Extract seconds (int)
			int millisecs = (int)((time - frames) * 1000);// Extract milliseconds from remaining seconds (double)
			string msStr    = millisecs.ToString();
			if(millisecs < 10)					// Pad millisecond string to three digits (may be between 0 and 999)
				msStr = "00" + msStr;
			else if(millisecs < 100)
				msStr = "0" + msStr;

			string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

			string result = frames + decimalSeparator + msStr;

			return result;
		}

		/// <summary>
		/// Treats the value as TimeSpan ticks. For example, 15,000,000 ticks is 1.5 s, which gives
		/// "1.500". long.MinValue gives an empty string, which leaves the field blank in the file.
		/// </summary>
		protected static string getSecondsString(long time)
		{
			if(long.MinValue == time)
				return "";

			return getSecondsString(new TimeSpan(time).TotalSeconds);
		}
	}
}
