/*
 * Writes a playlist as a plain-text ".in" file. The first line is a tab-separated header with
 * start date and time, name, play mode and total duration. Then comes one line per video or image
 * item on the video track, giving its file path with a bracketed time suffix when needed.
 * WritePlaylistFile owns the StreamWriter, reports failures to the application informer and closes
 * the writer in all cases.
 */
using System;
using System.IO;
using System.Text;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist {
	public class ObmenoMasterPlayOnAir : PlaylistFileExporter {
		private StreamWriter m_FileWriter;

		public override string DefaultExtension {
			get { return ".in"; }
		}

		public override void Pause() {
		}

		public override void Stop() {
		}

		public override void Cancel() {
		}

		protected override bool WritePlaylistFile() {
			try {
				// setting encoding
				Encoding encoding = ExportSettings.UseDefaultEncoding ? Encoding.Default : ExportSettings.FileEncoding;

				m_FileWriter = new StreamWriter(TargetFilePath, false, encoding);
				writeHeader(m_FileWriter);
				writeItems(m_FileWriter);
				return true;
			} catch (Exception ex) {
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));

				return false;
			} finally {
				if (m_FileWriter != null) {
					m_FileWriter.Close();
				}
			}
		}

		private void writeHeader(System.IO.StreamWriter writer) {
			string date = "0000-00-00";
			string time = "00:00:00";

			// Drops three characters at index 7 of the time code's text; the schedule time below
			// gets the same trim when it is longer than seven characters.
			string totalDuration = Playlist.GetTotalDuration().ToString().Remove(7, 3);

			// Without a schedule, or when the date or time is missing, the placeholders 0000-00-00
			// and 00:00:00 stay.
			if (ExportSettings.PlayOnSchedule) {
				if (ExportSettings.ScheduleDate != DateTime.MinValue) {
					date = String.Format("{0:yyyy-MM-dd}", ExportSettings.ScheduleDate);
				}
				if (ExportSettings.ScheduleTime != null) {
					time = String.Format("{0:hh-mm-ss}", ExportSettings.ScheduleTime);
					if (time.Length > 7) {
						time = time.Remove(7, 3);
					}
				}
			}

			// Header shape: <date>T<time>, then Name=<name>, PlayMode=1 and
			// EventDuration=<duration>, separated by tabs.
			writer.Write(date + "T" + time + "\tName=" + Playlist.ObjectName + "\tPlayMode=1\tEventDuration=" + totalDuration);
			writer.WriteLine();
		}

		private void writeItems(System.IO.StreamWriter writer) {
			for (int i = 0; i < Playlist.VideoTrack.ItemCount; i++) {
				writeItem(writer, Playlist.VideoTrack[i]);
			}
		}

		private bool writeItem(StreamWriter writer, MtsPlaylistItem item) {
			bool isWritten = false;
			switch (item.ItemType) {
				case PlaylistItemType.Image:
				case PlaylistItemType.Video:
					isWritten = writeAssetItem(writer, item);
					break;
				case PlaylistItemType.Event:
					isWritten = writeEventItem(writer, item);
					break;
				default:
					break;
			}
			return isWritten;
		}

		private bool writeAssetItem(StreamWriter writer, MtsPlaylistItem item) {
			if (item.AssetID > 0 && item.Asset == null) {
				item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);
				if (item.Asset == null) {
					return false;
				}
			}

			if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5) {
				item.Asset.LoadMetadata();
			}

			// An item counts as trimmed when the asset's length from metadata field 1081 differs
			// from the item's duration read at rate 100. If that field is missing, the item counts
			// as untrimmed.
			CasTimeCode assetDuration = item.Asset.Metadata.GetTimeCode(1081);
			CasTimeCode itemDuration = new CasTimeCode(item.Duration, 100d);
			bool isImage = item.Asset.AssetType == CasObjectType.Image;
			bool isTrimmed = false;
			// ReferenceEquals bypasses any overloaded == on CasTimeCode for this null check.
			if (!ReferenceEquals(assetDuration, null)) {
				isTrimmed = assetDuration.Time != itemDuration.Time;
			}
			string fullPath = (item.Asset.Metadata.GetFullPath()).ToLower();

			// If the centcont location has changed..
			if (!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal) &&
				fullPath.IndexOf(ExportSettings.CentContLocationUNC, StringComparison.OrdinalIgnoreCase) == 0) {
				fullPath = fullPath.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				fullPath = Path.Combine(ExportSettings.CentContLocationLocal, fullPath);
			}

			// Trimmed items get path[in out], untrimmed images get path[OutTC], and the rest get
			// the bare path. The trimmed case wins over the image case, and dots in time codes
			// become colons.
			if (isTrimmed) {
				writer.Write(fullPath + "[" + item.InTC.ToString().Replace(".", ":") + " " + item.OutTC.ToString().Replace(".", ":") + "]");
			} else if (isImage) {
				writer.Write(fullPath + "[" + item.OutTC.ToString().Replace(".", ":") + "]");
			} else {
				writer.Write(fullPath);
			}

			writer.WriteLine();

			return true;
		}

		/// <summary>
		/// Only return events are recognised, and they write nothing; other event subtypes return
		/// false. writeItems ignores the result either way.
		/// </summary>
		private bool writeEventItem(StreamWriter writer, MtsPlaylistItem item) {
			bool isWritten = false;
			if (item.SubType == PlaylistItemSubType.EventReturn) {
				isWritten = writeReturnEventItem(writer, item);
			}

			return isWritten;
		}

		private bool writeReturnEventItem(StreamWriter writer, MtsPlaylistItem item) {
			return true;
		}
	}
}
