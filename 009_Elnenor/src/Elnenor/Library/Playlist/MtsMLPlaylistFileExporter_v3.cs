/*
 * Exports a playlist to an indented XML file and defines record types for asset, attachment and
 * collected-content data. WritePlaylistFile opens one XmlTextWriter on TargetFilePath and writes a
 * Playlist root holding FileInfo, PlaylistInfo and one or two Track elements. Each track item is
 * sent by its type to a writer that emits an Item element, and every value goes out as a Data
 * child through writeDataElement. Times pass through getSecondsString as seconds with three
 * decimals. The writer field and the random generator used for item export IDs are shared across
 * one export.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using System.Data;
using System.Globalization;
using System.IO;
using System.Text;


using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist
{
	public class TargetFileSearchRecord
	{
		public int AssetID;
		public CasObject Asset;
		public CasObject NewAsset;
		public string OriginalSourcePath;
		public string FoundFilePath;
		public string SuggestedFilePath;
		public string CopiedFilePath;

		public TargetFileSearchRecord ()
		{
		}
	}

	public class AttachmentFileItem
	{
		public MtsAttachment Attachment;
		public int AssetID;
		public CasObject Asset;
		public CasObject NewAsset;
		public MtsFileFormat FileFormat;
		public string AttachmentGUID;
		public string FilePath;
		public long FileSize;

		public AttachmentFileItem ()
		{
		}
	}

	public class ContentCollectorItem
	{
		public MtsPlaylistItem PlaylistItem;
		public CasObject Asset;
		public string SourceFilePath;
		public string DestFolder;
		public string DestFileName;
		public string FinalFilePath;
		public MtsFileFormat SourceFormat;
		public MtsFileFormat DestFormat;

		public string CartridgeID;
		public string CartridgeName;

		public CasObject NewAsset;
		public CasObject OriginalAsset;


		/// <summary>
		/// Builds an item whose destination file name matches the source file name. For example,
		/// source "X:\clips\a.mxf" gives DestFileName "a.mxf".
		/// </summary>
		public static ContentCollectorItem FromAsset (CasObject ast)
		{
			ContentCollectorItem item = new ContentCollectorItem ();
			item.Asset = ast;
			item.SourceFormat = ast.GetFileFormat ();
			item.SourceFilePath = ast.Metadata.GetFullPath ();

			item.DestFileName = Path.GetFileName (item.SourceFilePath);

			// The cartridge fields are filled only for assets in ARCHIVE projects and stay null
			// otherwise.
			if (ast.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
			{
				// populate cartridge info
				item.CartridgeID = ast.Metadata.GetString (2024);
				item.CartridgeName = ast.Metadata.GetString (2025);
			}

			return item;
		}

		public static ContentCollectorItem FromPlaylistItem (MtsPlaylistItem plItem)
		{
			// The asset fields come from FromAsset, so plItem.Asset must already be set.
			ContentCollectorItem item = ContentCollectorItem.FromAsset (plItem.Asset);
			item.PlaylistItem = plItem;

			return item;
		}
	}

	/// <summary>
	/// Serializes the base class's Playlist into the v3 XML layout, with a .mpl default extension.
	/// </summary>
	internal class MtsMLPlaylistFileExporter_v3 : PlaylistFileExporter
	{
		/// <summary>
		/// Set only inside WritePlaylistFile, and closed in its finally block.
		/// </summary>
		private XmlTextWriter m_Writer;
		/// <summary>
		/// Seeded once from the clock's tick count and used for every item's UniqueExportID in this
		/// exporter.
		/// </summary>
		private Random m_Random;

		public MtsMLPlaylistFileExporter_v3 ()
		{
			this.TargetFileFormat = PlaylistFileFormat.Elnenor_Library_v3;
			m_Random = new Random ((int)DateTime.Now.Ticks);
		}

		public override string DefaultExtension { get { return ".mpl"; } }

		public override void Pause ()
		{
			throw new NotImplementedException ("Method or operation is not implemented");
		}

		public override void Stop ()
		{
			throw new NotImplementedException ("Method or operation is not implemented");
		}

		public override void Cancel ()
		{
			throw new NotImplementedException ("Method or operation is not implemented");
		}

		/// <summary>
		/// Returns true only if the whole document was written. Any exception, including a parse
		/// failure in an event writer, is reported to IApplicationInformer and gives false, and the
		/// writer is still closed in finally.
		/// </summary>
		protected override bool WritePlaylistFile ()
        {
            try
            {
                // Code page 0 selects the system default encoding when UseDefaultEncoding is set.
                Encoding fileEncoding = ExportSettings.UseDefaultEncoding ? System.Text.Encoding.GetEncoding(0) : ExportSettings.FileEncoding;
                m_Writer = new XmlTextWriter (this.TargetFilePath, fileEncoding);
				m_Writer.Formatting = System.Xml.Formatting.Indented;

				// Passing true writes standalone="yes" in the XML declaration.
				m_Writer.WriteStartDocument (true);
				m_Writer.WriteComment (" Elnenor MAM Playlist File (http://wwww.elnenor.example) ");

				m_Writer.WriteStartElement ("Playlist");
				m_Writer.WriteAttributeString ("FormatVersion", "1");
				m_Writer.WriteAttributeString ("Generator", "Elnenor MAM");

				// write fileinfo
				writeFileInfo (m_Writer);

				// write playlist info
				writePlaylistInfo (m_Writer);

				// write tracks
				writeTracks (m_Writer);

				// Closes the Playlist root; the order FileInfo, PlaylistInfo, Tracks sets the
				// child order in the file.
				m_Writer.WriteEndElement ();
				m_Writer.WriteEndDocument ();

				return true;
			}
			catch(Exception exc)
			{
				ServiceLocator.GetService<IApplicationInformer> ().ExceptionMessage (this, new MtsExceptionArg (exc));
				return false;
			}
			finally
			{
				if (m_Writer != null)
					m_Writer.Close ();
			}
		}

		/// <summary>
		/// ExportDate uses the short date format, and ExportTime is the seconds since midnight as a
		/// plain number, not passed through getSecondsString.
		/// </summary>
		private void writeFileInfo (XmlTextWriter writer)
		{
			writer.WriteStartElement ("FileInfo");
			writeDataElement (writer, "DateFormat", "dd.mm.yyyy", PlaylistDataType.String);
			writeDataElement (writer, "Language", "Turkish", PlaylistDataType.String);
			writeDataElement (writer, "ExportDate", DateTime.Today.ToShortDateString (), PlaylistDataType.Date);
			writeDataElement (writer, "ExportTime", DateTime.Now.TimeOfDay.TotalSeconds.ToString (), PlaylistDataType.Time);
			writeDataElement (writer, "Software", "Elnenor MAM", PlaylistDataType.String);
			writeDataElement (writer, "SoftwareVersion", "3.1", PlaylistDataType.String);
			writer.WriteEndElement ();
		}

		private void writePlaylistInfo (XmlTextWriter writer)
		{
			writer.WriteStartElement ("PlaylistInfo");
			writeDataElement (writer, "Name", Playlist.ObjectName, PlaylistDataType.String);
			writeDataElement (writer, "FrameRate", Playlist.FrameRate.ToString (), PlaylistDataType.Float);
			writeDataElement (writer, "Duration", this.getSecondsString (Playlist.GetTotalDuration ().TotalSeconds), PlaylistDataType.Time);

			// Loop, TimeCode and the schedule pair are written only when set, so readers must
			// treat them as optional.
			if (Playlist.LoopPlaylist)
				writeDataElement (writer, "Loop", Playlist.LoopPlaylist.ToString (), PlaylistDataType.Boolean);

			if (Playlist.TimeCode > 0)
				writeDataElement (writer, "TimeCode", this.getSecondsString (Playlist.TimeCode), PlaylistDataType.Time);

			if (Playlist.PlayOnSchedule)
			{
				writeDataElement (writer, "StartDate", Playlist.ScheduleDate.ToShortDateString (), PlaylistDataType.Date);
				// ScheduleTime.Ticks goes to the long overload, so it is turned into seconds. For
				// example, 10:30 gives 37800.000.
				writeDataElement (writer, "StartTime", this.getSecondsString (Playlist.ScheduleTime.Ticks), PlaylistDataType.Time);
			}

			writer.WriteEndElement ();
		}

		/// <summary>
		/// A single chosen track is written with Index 0. Otherwise video is written as 0 and then
		/// audio as 1.
		/// </summary>
		private void writeTracks (XmlTextWriter writer)
		{
			if (this.TracksToWrite == RealizeTrackOption.VideoTrack)
			{
				this.writeTrack (writer, Playlist.VideoTrack, 0);
				return;
			}

			if (this.TracksToWrite == RealizeTrackOption.AudioTrack)
			{
				this.writeTrack (writer, Playlist.AudioTrack, 0);
				return;
			}

			this.writeTrack (writer, Playlist.VideoTrack, 0);
			this.writeTrack (writer, Playlist.AudioTrack, 1);
		}

		private void writeTrack (XmlTextWriter writer, MtsPlaylistTrack track, int index)
		{
			writer.WriteStartElement ("Track");
			writer.WriteAttributeString ("Index", index.ToString ());
			// Any track type other than Video is labelled Audio, while Title carries the enum name
			// itself.
			writer.WriteAttributeString ("Type", track.TrackType == PlaylistTrackType.Video ? "Video" : "Audio");
			writer.WriteAttributeString ("Title", track.TrackType.ToString ());

			this.writeItems (writer, track);

			writer.WriteEndElement ();
		}

		private void writeItems (XmlTextWriter writer, MtsPlaylistTrack track)
		{
			for (int i = 0; i < track.ItemCount; i++)
				this.writeItem (writer, track[i]);
		}

		/// <summary>
		/// The export ID is assigned before the type switch, so even a NotSet item, which writes
		/// nothing and returns false, gets a new ID.
		/// </summary>
		private bool writeItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			bool writeResult = false;
			item.UniqueExportID = generateRandomID (m_Random);
			
			switch (item.ItemType)
			{
				case PlaylistItemType.Asset:
				case PlaylistItemType.InterclipAsset:
					writeResult = writeAssetItem (writer, item);
					break;

				case PlaylistItemType.EmptyTime:
					writeResult = writeEmptyTime (writer, item);
					break;

				case PlaylistItemType.Note:
					writeResult = writeNoteItem (writer, item);
					break;

				case PlaylistItemType.Event:
					writeResult = writeEventItem (writer, item);
					break;

				case PlaylistItemType.NotSet:
					writeResult = false;
					break;
			}

			return writeResult;
		}

		/// <summary>
		/// Returns false without writing anything when an AssetID is set but the database has no
		/// such object.
		/// </summary>
		private bool writeAssetItem(XmlTextWriter writer, MtsPlaylistItem item)
		{
			if (item.AssetID > 0 && item.Asset == null)
			{
				item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);
				if (item.Asset == null) return false;
			}

			// Metadata is reloaded when it is absent or holds fewer than five entries.
			if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5)
				item.Asset.LoadMetadata();

			CasObject asset = item.Asset;
			// The path is lowercased before the prefix test, and the IndexOf match against
			// CentContLocationUNC ignores case.
			string path = asset.Metadata.GetFullPath().ToLowerInvariant();

			// Remaps the central-content UNC prefix to the local location only when both settings
			// are non-empty and the path starts with the UNC value. For example, UNC
			// "\\srv\media", local "D:\media" and path "\\srv\media\News\A.mxf" give
			// "D:\media\news\a.mxf". The remainder stays lowercase.
			if (!String.IsNullOrEmpty(ExportSettings.CentContLocationUNC) &&
				!String.IsNullOrEmpty(ExportSettings.CentContLocationLocal) &&
				path.IndexOf(ExportSettings.CentContLocationUNC, StringComparison.OrdinalIgnoreCase) == 0)
			{
				// TrimStart drops the leading backslash left after removing the prefix, so
				// Path.Combine does not treat the remainder as rooted and discard the local
				// folder.
				path = path.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart('\\');
				path = System.IO.Path.Combine(ExportSettings.CentContLocationLocal, path);
			}

			writer.WriteStartElement ("Item");
            writer.WriteAttributeString ("Index", item.ItemIndex.ToString ());
			writer.WriteAttributeString ("Type", asset.AssetType.ToString ());
			writeDataElement (writer, "AssetID", asset.ObjectID.ToString (), PlaylistDataType.Int);
			writeDataElement (writer, "Format", asset.GetFileFormat ().ToString (), PlaylistDataType.String);
			writeDataElement (writer, "FileSize", asset.Metadata.GetInt (1032).ToString (), PlaylistDataType.Int);
			writeDataElement (writer, "FilePath", path, PlaylistDataType.String);
			writeDataElement (writer, "OriginalDuration", this.getSecondsString (item.Asset.Metadata.GetLong (1081)), PlaylistDataType.Time);
			writeDataElement (writer, "In", this.getSecondsString (item.In), PlaylistDataType.Time);
			writeDataElement (writer, "Out", this.getSecondsString (item.Out), PlaylistDataType.Time);
			writeDataElement (writer, "Duration", this.getSecondsString (item.Duration), PlaylistDataType.Time);

			// A negative FixedStartTime means no fixed start, so the StartTime group is skipped.
			if (item.FixedStartTime >= 0)
				writeClipStartTime (writer, item);

			if (item.TimeCode > 0)
				writeDataElement (writer, "Timecode", this.getSecondsString (item.TimeCode), PlaylistDataType.Time);

			if (item.LoopClip)
				writeDataElement (writer, "Loop", item.LoopClip.ToString (), PlaylistDataType.Boolean);

			// Note is always written, as an empty Data element when the note is null.
			writeDataElement (writer, "Note", item.Note, PlaylistDataType.String);

			if (ExportSettings.ExportMetadata)
				writeExtraMetadata (writer, item);

			writer.WriteEndElement ();

			return true;
		}

		/// <summary>
		/// Each custom key/value pair becomes a String Data element keyed by its own name, in list
		/// order.
		/// </summary>
		private void writeExtraMetadata(XmlTextWriter writer, MtsPlaylistItem item)
		{
			// get additional properties list
			if (item.CustomMetadata.Count == 0)
				return;

			for (int i = 0; i < item.CustomMetadata.Count; i++)
                writeDataElement(writer, item.CustomMetadata[i].Key, item.CustomMetadata[i].Value, PlaylistDataType.String);
		}

		private void writeClipStartTime (XmlTextWriter writer, MtsPlaylistItem item)
		{
			writeDataElement (writer, "StartTime", this.getSecondsString (item.FixedStartTime), PlaylistDataType.Time);

			// A value of -1 or lower marks StartEarlier or StartLater as unset.
			if (item.StartEarlier > -1)
				writeDataElement (writer, "StartEarlier", this.getSecondsString ((long)item.StartEarlier), PlaylistDataType.Time);

			if (item.StartLater > -1)
				writeDataElement (writer, "StartLater", this.getSecondsString ((long)item.StartLater), PlaylistDataType.Time);

			if (item.CustomOverlapResolution != CustomOverlapResolutionType.Default)
				writeDataElement (writer, "OverlapResolution", item.CustomOverlapResolution.ToString (), PlaylistDataType.String);

			// An Everyday item writes DayOffset -1 instead of its stored offset.
			if (item.Everyday)
				writeDataElement (writer, "DayOffset", "-1", PlaylistDataType.Int);
			else
				writeDataElement (writer, "DayOffset", item.DayOffset.ToString (), PlaylistDataType.Int);
		}

		private bool writeEmptyTime (XmlTextWriter writer, MtsPlaylistItem item)
		{
			writer.WriteStartElement ("Item");
            writer.WriteAttributeString ("Index", item.ItemIndex.ToString ());
			writer.WriteAttributeString ("Type", "EmptyTime");
			writeDataElement (writer, "Duration", this.getSecondsString (item.Duration), PlaylistDataType.Time);
			writer.WriteEndElement ();

			return true;
		}

		private bool writeNoteItem(XmlTextWriter writer, MtsPlaylistItem item)
		{
			writer.WriteStartElement ("Item");
            writer.WriteAttributeString ("Index", item.ItemIndex.ToString ());
			writer.WriteAttributeString ("Type", "Note");
			writeDataElement (writer, "Note", item.Note, PlaylistDataType.String);
			writer.WriteEndElement ();

			return true;
		}

		/// <summary>
		/// The Item element and its Note are written even for an unhandled subtype, but the method
		/// then returns false. EventType comes first, then the subtype's own fields, then RunOffset
		/// and Note.
		/// </summary>
		private bool writeEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			bool success = false;

			writer.WriteStartElement ("Item");
            writer.WriteAttributeString ("Index", item.ItemIndex.ToString ());
			writer.WriteAttributeString ("Type", "Event");
			writeDataElement (writer, "EventType", item.SubType.ToString (), PlaylistDataType.String);

			switch (item.SubType)
			{
				case PlaylistItemSubType.EventStop:
					success = writeStopEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventStopCue:
					success = writeStopCueEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventReturn:
					success = writeReturnEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventWait:
					success = writeWaitEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventWaitUntil:
					success = writeWaitUntilEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventWaitTimeCode:
					success = writeWaitTCEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventLogoPreset:
					success = writeLogoPresetEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventGPI:
					success = writeGPIEventItem (writer, item);
					break;

				case PlaylistItemSubType.EventKramerSwitcher:
					success = writeKrSwitcherEventItem (writer, item);
					break;
			}

			if (item.AdditionalProperties.ContainsKey ("EventTimeOffset"))
			{
				// EventTimeOffset holds milliseconds and is written as invariant-culture seconds.
				// For example, "1500" gives "1.5". A non-numeric value throws.
				int ms = Int32.Parse (item.AdditionalProperties["EventTimeOffset"]);
				this.writeDataElement (writer, "RunOffset", Convert.ToString (ms / 1000d, CultureInfo.InvariantCulture), PlaylistDataType.Time);
			}

            writeDataElement(writer, "Note", item.Note, PlaylistDataType.String);

            writer.WriteEndElement();

			return success;
		}

		private bool writeStopEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			return true;
		}

		private bool writeStopCueEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			return true;
		}

		private bool writeReturnEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			return true;
		}

		/// <summary>
		/// The wait, wait-until and timecode events all store their value in item.Out.
		/// </summary>
		private bool writeWaitEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			writeDataElement (writer, "Duration", this.getSecondsString (item.Out), PlaylistDataType.Time);
			return true;
		}

		private bool writeWaitUntilEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			writeDataElement (writer, "Time", this.getSecondsString (item.Out), PlaylistDataType.Time);
			return true;
		}

		private bool writeWaitTCEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			writeDataElement (writer, "TimeCode", this.getSecondsString (item.Out), PlaylistDataType.Time);
			return true;
		}

		private bool writeLogoPresetEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			// LogoPresetType must be present and numeric, otherwise this throws. Only type 2 also
			// needs and writes LogoNo.
			int logoType = Int32.Parse (item.AdditionalProperties["LogoPresetType"]);
			writeDataElement (writer, "LogoEventType", MtsPlaylistItem.GetLogoEventTypeName (item), PlaylistDataType.String);

			switch (logoType)
			{
				case 0:			// logo on
					break;

				case 1:			// logo off
					break;

				case 2:			// change logo
					int logoNo = Int32.Parse (item.AdditionalProperties["LogoNo"]);
					writeDataElement (writer, "LogoNo", logoNo.ToString (), PlaylistDataType.Int);
					break;
			}

			return true;
		}

		/// <summary>
		/// The GPINo property must exist and parse as an int; its value is rewritten in normalized
		/// integer form.
		/// </summary>
		private bool writeGPIEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			int gpiNo = Int32.Parse (item.AdditionalProperties["GPINo"]);
			writeDataElement (writer, "GPINo", gpiNo.ToString (), PlaylistDataType.Int);

			return true;
		}

		/// <summary>
		/// MachineNo and InputNo are both parsed before anything is written, so a bad value leaves
		/// no partial switcher data.
		/// </summary>
		private bool writeKrSwitcherEventItem (XmlTextWriter writer, MtsPlaylistItem item)
		{
			int machineNo = Int32.Parse (item.AdditionalProperties["MachineNo"]);
			int inputNo = Int32.Parse (item.AdditionalProperties["InputNo"]);

			writeDataElement (writer, "MachineNo", machineNo.ToString (), PlaylistDataType.Int);
			writeDataElement (writer, "InputNo", inputNo.ToString (), PlaylistDataType.Int);

			return true;
		}
		
		/// <summary>
		/// Emits &lt;Data Key="..." Type="..."&gt;value&lt;/Data&gt;, and a null value becomes
		/// empty content.
		/// </summary>
		private void writeDataElement (XmlTextWriter writer, string key, string val, PlaylistDataType dataType)
		{
			if (val == null) val = "";

			writer.WriteStartElement ("Data");
			writer.WriteAttributeString ("Key", key);
			writer.WriteAttributeString ("Type", dataType.ToString ());
			writer.WriteValue (val);
			writer.WriteEndElement ();
		}

		/// <summary>
		/// Splits the value into whole seconds and truncated milliseconds, padded to three digits.
		/// For example, 7.5 gives "7.500", and 2.0625 gives ms 62 and "2.062".
		/// </summary>
		private string getSecondsString (double time)
		{
			int intTime = (int)time;
			int ms = (int)((time - intTime) * 1000);

			string msStr = ms.ToString ();
			if (ms < 10)
				msStr = "00" + msStr;
			else if (ms < 100)
				msStr = "0" + msStr;

			return intTime.ToString () + "." + msStr;
		}

		/// <summary>
		/// Treats the value as TimeSpan ticks at 10,000,000 per second. For example, 15,000,000
		/// gives "1.500".
		/// </summary>
		private string getSecondsString (long time)
		{
			return this.getSecondsString (new TimeSpan (time).TotalSeconds);
		}

		/// <summary>
		/// Builds a 15-character string of random decimal digits. Concatenating onto the initial
		/// null works because string + null yields the other operand.
		/// </summary>
		private static string generateRandomID (Random rd)
		{
			string val = null;

			for (int i = 0; i < 15; i++)
				val += rd.Next (10).ToString ();

			return val;
		}
	}
}
