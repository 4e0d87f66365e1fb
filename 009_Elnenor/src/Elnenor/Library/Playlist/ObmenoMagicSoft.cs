/*
 * Writes a playlist as a Playlist XML document through an XmlTextWriter. The document holds an
 * opening Note with the start time, one element per video-track item, and a closing Note with the
 * computed end time. writeItem dispatches by item type to media, pause or stop elements and skips
 * other types. Extra Metadata elements come from a static field list read once from
 * MagicSoftMetadata.ini. Each element written with a GUID child gets a freshly generated, braced
 * GUID.
 */
using Elnenor.Library.Enums;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Elnenor.Library.Playlist {
	public class ObmenoMagicSoft : PlaylistFileExporter {
		private XmlTextWriter m_Writer;
		/// <summary>
		/// Field names from the ini's Name= lines, shared by all instances and filled at most once
		/// per process.
		/// </summary>
		static private List<string> m_staMagicSoftSpecialFields;

		#region Constructor and analystic stuff
		public ObmenoMagicSoft() {
			TargetFileFormat = PlaylistFileFormat.Magic_Soft;
			LoadFields();
		}
		/// <summary>
		/// After the first call the list is non-null, so a missing or empty ini leaves it empty for
		/// the rest of the process. Example: the line "Name=Logo" adds "Logo", and lines without
		/// that prefix are ignored. Replace removes every "Name=" in the line, not only the leading
		/// one.
		/// </summary>
		static private void LoadFields() {
			if (m_staMagicSoftSpecialFields != null)
				return;

			m_staMagicSoftSpecialFields = new List<string>();

			if (!System.IO.File.Exists(CasServersStatics.WORKING_PATH + "MagicSoftMetadata.ini"))
				return;
			string[] line = System.IO.File.ReadAllLines(CasServersStatics.WORKING_PATH + "MagicSoftMetadata.ini", Encoding.UTF8);

			if (line == null || line.Length == 0)
				return;
			for (int i = 0; i < line.Length; i++) {
				string j = line[i];
				if (j.StartsWith("Name=")) {
					m_staMagicSoftSpecialFields.Add(j.Replace("Name=", ""));
				}
			}
		}

		#endregion

		#region IPlayListFileExporter Members

		public override string DefaultExtension {
			get { return ".xml"; }
		}

		public override void Pause() {
		}

		public override void Stop() {
		}

		public override void Cancel() {
		}

		/// <summary>
		/// Exceptions are swallowed and returned as false without being reported, and the finally
		/// block closes the writer either way.
		/// </summary>
		protected override bool WritePlaylistFile() {
			try {
				// setting encoding
				Encoding encoding = ExportSettings.UseDefaultEncoding ? Encoding.Default : ExportSettings.FileEncoding;

				m_Writer = new XmlTextWriter(TargetFilePath, encoding);
				m_Writer.WriteStartDocument(false);
				m_Writer.WriteStartElement("Playlist");
				m_Writer.WriteAttributeString("version", "1.0");
				m_Writer.WriteAttributeString("VideoMode", GetVideoMode());
				m_Writer.WriteStartElement("Loop");
				m_Writer.WriteValue(0);
				m_Writer.WriteEndElement();

				m_Writer.WriteStartElement("Note");
				m_Writer.WriteStartElement("GUID");
				m_Writer.WriteValue(GetNewGUID());
				m_Writer.WriteEndElement();
				m_Writer.WriteStartElement("Text");
				DateTime dtTimePlayListStart = DateTime.Now;
				DateTime dtTimePlayListEnd = DateTime.Now;
				// With a schedule, start and end both begin at the scheduled date plus time.
				// Otherwise the start text shows today's date with 00:00:00, and the end is based
				// on today at midnight. Day, the current culture's month name and year are joined
				// with dots.
				if (ExportSettings != null && ExportSettings.PlayOnSchedule) {
					dtTimePlayListStart = ExportSettings.ScheduleDate.Add(ExportSettings.ScheduleTime.Time);
					dtTimePlayListEnd = dtTimePlayListStart;
					m_Writer.WriteValue("Start time: " + dtTimePlayListStart.Day.ToString() + "." + GetMonthName(dtTimePlayListStart) + "." + dtTimePlayListStart.Year.ToString() + " " + dtTimePlayListStart.ToString("T"));
				} else {
					dtTimePlayListEnd = dtTimePlayListStart.Date;
					m_Writer.WriteValue("Start time: " + dtTimePlayListStart.Day.ToString() + "." + GetMonthName(dtTimePlayListStart) + "." + dtTimePlayListStart.Year.ToString() + " " + "00:00:00");
				}
				m_Writer.WriteEndElement();
				m_Writer.WriteEndElement();

				// Only the video track is exported.
				writeItems(m_Writer, Playlist.VideoTrack);

				m_Writer.WriteStartElement("Note");
				m_Writer.WriteStartElement("GUID");
				m_Writer.WriteValue(GetNewGUID());
				m_Writer.WriteEndElement();
				m_Writer.WriteStartElement("Text");
				// Example: a scheduled start of 10:00:00 and a total duration of 1:30:00 give an
				// end time of 11:30:00 on the same day.
				dtTimePlayListEnd = dtTimePlayListEnd.Add(Playlist.GetTotalDuration().Time);
				m_Writer.WriteValue("End time: " + dtTimePlayListEnd.Day.ToString() + "." + GetMonthName(dtTimePlayListEnd) + "." + dtTimePlayListEnd.Year.ToString() + " " + dtTimePlayListEnd.ToString("T"));
				m_Writer.WriteEndElement();
				m_Writer.WriteEndElement();


				m_Writer.WriteEndDocument();
				return true;
			} catch (Exception) {
				return false;
			} finally {
				if (m_Writer != null) {
					m_Writer.Close();
				}
			}
		}

		private void writeItems(XmlTextWriter writer, MtsPlaylistTrack track) {
			for (int i = 0; i < track.ItemCount; i++) {
				writeItem(writer, track[i]);
			}
		}

		private bool writeItem(XmlTextWriter writer, MtsPlaylistItem item) {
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

		/// <summary>
		/// Fetches the asset from the database when only its id is known, returning false without
		/// writing if it isn't found. Metadata is reloaded when missing or when it holds fewer than
		/// five items.
		/// </summary>
		private bool writeAssetItem(XmlTextWriter writer, MtsPlaylistItem item) {
			if (item.AssetID > 0 && item.Asset == null) {
				item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);
				if (item.Asset == null) {
					return false;
				}
			}

			if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5) {
				item.Asset.LoadMetadata();
			}

			CasObject casObject = item.Asset;
			// Lowercased before the prefix check; the UNC setting is matched ignoring case.
			string fullPath = (casObject.Metadata.GetFullPath()).ToLower();

			// The prefix is matched ignoring case and the lowercased remainder is kept. Example:
			// \\srv\share\clips\a.mov with UNC \\srv\share and local D:\media gives
			// D:\media\clips\a.mov.
			if (!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal) &&
				fullPath.IndexOf(ExportSettings.CentContLocationUNC, StringComparison.OrdinalIgnoreCase) == 0) {
				fullPath = fullPath.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart('\\', '/');
				fullPath = Path.Combine(ExportSettings.CentContLocationLocal, fullPath);
			}

			writer.WriteStartElement("MediaItem");
			writePropertyElement(writer, "GUID", GetNewGUID());
			writePropertyElement(writer, "Path", fullPath);
			writePropertyElement(writer, "In", GetTotalFrames(item.In).ToString());
			writePropertyElement(writer, "Out", GetTotalFrames(item.Out).ToString());
			writePropertyElement(writer, "Loop", (item.LoopClip) ? "1" : "0");
			writePropertyElement(writer, "SwapFields", "0");

			// The logo comes from the item's custom metadata, and -1 is written when there is
			// none.
			string strLogoID = getExtraMetadata(item, "Logo");
			if (string.IsNullOrEmpty(strLogoID)) {
				strLogoID = "-1";
			}
			writePropertyElement(writer, "Logo", strLogoID);
			if (item.HasFixedStartTime) {
				// FixedStartTime is treated as ticks and shown in the current culture's long time
				// pattern.
				writePropertyElement(writer, "ScheduledStartTime", new DateTime(item.FixedStartTime).ToString("T"));
			}
			writePropertyElement(writer, "ReplacementPath", "");

			// Writes one Metadata element per ini field, skipped when the item has no value for
			// it.
			foreach (string specialMetadataField in m_staMagicSoftSpecialFields) {
				writeMetadataElement(writer, specialMetadataField, getExtraMetadata(item, specialMetadataField));
			}

			writer.WriteEndElement();
			return true;
		}

		private void writeMetadataElement(XmlTextWriter writer, string metadataAttributeName, string val) {
			if (string.IsNullOrEmpty(val)) {
				return;
			}
			writer.WriteStartElement("Metadata");
			writer.WriteAttributeString("Name", metadataAttributeName);
			writer.WriteValue(val);
			writer.WriteEndElement();
		}

		private void writePropertyElement(XmlTextWriter writer, string key, string val) {
			if (val == null) {
				val = "";
			}
			writer.WriteStartElement(key);
			writer.WriteValue(val);
			writer.WriteEndElement();
		}

		private bool writeEventItem(XmlTextWriter writer, MtsPlaylistItem item) {
			bool isWritten = false;
			switch (item.SubType) {
				case PlaylistItemSubType.EventStop:
					isWritten = writeStopEventItem(writer, item);
					break;
				case PlaylistItemSubType.EventWait:
					isWritten = writeWaitEventItem(writer, item);
					break;
				default:
					break;
			}
			return isWritten;
		}

		private bool writeWaitEventItem(XmlTextWriter writer, MtsPlaylistItem item) {
			writer.WriteStartElement("PauseEvent");
			writer.WriteStartElement("GUID");
			writer.WriteValue(GetNewGUID());
			writer.WriteEndElement();
			writer.WriteStartElement("EventDuration");
			// Out is read as ticks and written as seconds: 50,000,000 ticks give 5.
			writer.WriteValue(new TimeSpan(item.Out).TotalSeconds);
			writer.WriteEndElement();
			writer.WriteEndElement();
			return true;
		}

		private bool writeStopEventItem(XmlTextWriter writer, MtsPlaylistItem item) {
			writer.WriteStartElement("StopEvent");
			writer.WriteStartElement("GUID");
			writer.WriteValue(GetNewGUID());
			writer.WriteEndElement();
			writer.WriteStartElement("EventDuration");
			// Stop events carry -1 in place of a duration.
			writer.WriteValue("-1");
			writer.WriteEndElement();
			writer.WriteEndElement();
			return true;
		}

		/// <summary>
		/// Case-insensitive lookup of a custom metadata key; the first match wins, and an empty
		/// string is returned when the key is absent.
		/// </summary>
		private string getExtraMetadata(MtsPlaylistItem item, string metadataName) {
			if (item.CustomMetadata.Count == 0) {
				return "";
			}
			for (int iItem = 0; iItem < item.CustomMetadata.Count; iItem++) {
				string key = item.CustomMetadata[iItem].Key;
				if (0 == String.Compare(key, metadataName, true)) {
					return item.CustomMetadata[iItem].Value;
				}
			}
			return "";
		}

		private string GetNewGUID() {
			return "{" + Guid.NewGuid().ToString() + "}";
		}

		private string GetMonthName(DateTime _dtNow) {
			return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(_dtNow.Month);
		}

		/// <summary>
		/// The VideoMode attribute is fixed and does not depend on the playlist's frame rate.
		/// </summary>
		private string GetVideoMode() {
			return "PAL";
		}
		#endregion
	}
}
