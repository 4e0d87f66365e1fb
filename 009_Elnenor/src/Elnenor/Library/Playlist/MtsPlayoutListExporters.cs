/*
 * Writes a playlist's clips to a playout or editing file. WritePlaylistFile opens the target file,
 * collects the asset items of the chosen tracks through GetAssetItems, and hands both to the
 * derived class's Write. Each derived class sets its file format in its constructor and builds one
 * form: XML for AirBox, Aveco ASTRA, Darim airx, SNews and Final Cut Pro X, and tab-separated
 * lines for Darim air. They share GetPlayoutPath, which maps the central content folder to the
 * server's local one, and GetTimeCode, which formats hh:mm:ss:ff. Any exception during the write
 * is reported to the application informer and turns into a false result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Base of the playout list writers that write the asset items of the chosen tracks one
    /// after another: each item's file (mapped to the playout server's local content folder),
    /// name, in, out and duration. The derived writers give the file's form.
    /// </summary>
    public abstract class MtsPlayoutListExporter : PlaylistFileExporter
    {
        /// <summary>
        /// Pause, Stop and Cancel all throw NotSupportedException, so callers must not use them
        /// with these writers.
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

        protected override bool WritePlaylistFile()
        {
            try
            {
                // With UseDefaultEncoding set, the system's default encoding is used; otherwise
                // the encoding configured in the export settings.
                Encoding encoding = ExportSettings.UseDefaultEncoding ? Encoding.Default : ExportSettings.FileEncoding;
                // The target file is overwritten, not appended to. The using block flushes and
                // closes the writer before true is returned, so an error while writing or flushing
                // also ends in the catch.
                using (StreamWriter writer = new StreamWriter(TargetFilePath, false, encoding))
                    Write(writer, GetAssetItems());
                return true;
            }
            catch (Exception ex)
            {
                // The informer service is optional. When none is registered, the failure goes
                // unreported, but the caller still gets false.
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                    informer.ExceptionMessage(this, new MtsExceptionArg(ex));
                return false;
            }
        }

        /// <summary>
        /// Receives the items in their write order, video track first and then audio. The base
        /// class owns the writer and disposes it after this returns.
        /// </summary>
        protected abstract void Write(StreamWriter writer, List<MtsPlaylistItem> items);

        /// <summary>
        /// The asset items (interclips too) of the chosen tracks, video first, with their assets
        /// loaded; items whose asset can't be loaded are left out.
        /// </summary>
        protected List<MtsPlaylistItem> GetAssetItems()
        {
            List<MtsPlaylistItem> items = new List<MtsPlaylistItem>();
            // Each track is tested against its own flag, so both tracks are written when both
            // flags are set. The audio track also needs AudioTrackEnabled.
            if ((TracksToWrite & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack)
                addAssetItems(Playlist.VideoTrack, items);
            if (Playlist.AudioTrackEnabled && (TracksToWrite & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack)
                addAssetItems(Playlist.AudioTrack, items);
            return items;
        }

        private void addAssetItems(MtsPlaylistTrack track, List<MtsPlaylistItem> items)
        {
            for (int i = 0; i < track.ItemCount; i++)
            {
                MtsPlaylistItem item = track[i];
                // Only Asset and InterclipAsset items become clips; items of every other type are
                // skipped.
                if (item.ItemType != PlaylistItemType.Asset && item.ItemType != PlaylistItemType.InterclipAsset)
                    continue;
                // An asset that isn't attached yet is fetched from the project database by its ID;
                // an ID of 0 or less means there is none. The fetched asset stays on the item for
                // later use.
                if (item.Asset == null && item.AssetID > 0)
                    item.Asset = Playlist.OwnerProject.Database.ObjectGet(item.AssetID);
                if (item.Asset == null)
                    continue;
                // When the asset has no metadata, or fewer than five entries, its metadata is
                // loaded first, because the writers read the file path from it.
                if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5)
                    item.Asset.LoadMetadata();
                items.Add(item);
            }
        }

        /// <summary>The item's file as the playout server reaches it (the content location mapped to the local one).</summary>
        protected string GetPlayoutPath(MtsPlaylistItem item)
        {
            // A missing full path becomes an empty string, so the prefix test below can't fail on
            // null.
            string path = item.Asset.Metadata.GetFullPath() ?? string.Empty;
            string unc = ExportSettings.CentContLocationUNC;
            string local = ExportSettings.CentContLocationLocal;
            // The mapping applies only when both locations are set and the path starts with the
            // UNC location, compared without regard to case. The prefix is cut off, leading
            // slashes are trimmed, and the rest is joined to the local location. For example, the
            // UNC location plus "\news\a.mxf" becomes the local location plus "news\a.mxf". Any
            // other path is returned unchanged.
            if (!string.IsNullOrEmpty(unc) && !string.IsNullOrEmpty(local) && path.StartsWith(unc, StringComparison.OrdinalIgnoreCase))
                path = Path.Combine(local, path.Substring(unc.Length).TrimStart('\\', '/'));
            return path;
        }

        /// <summary>A time in ticks as hh:mm:ss:ff at the playlist's frame rate.</summary>
        protected string GetTimeCode(long ticks)
        {
            // The playlist's frame rate is used when it is above zero, else the exporter's own
            // FrameRate. Hours 1, minutes 2, seconds 3 and frame 4 give "01:02:03:04".
            CasTimeCode tc = new CasTimeCode(ticks, Playlist.FrameRate > 0 ? Playlist.FrameRate : FrameRate);
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", tc.Hours, tc.Minutes, tc.Seconds, tc.Frame);
        }
    }

    /// <summary>AirBox v4 playlist as XML: a Playlist element with one Item per clip.</summary>
    public class MtsAirboxFileExporter_v4_Xml : MtsPlayoutListExporter
    {
        public MtsAirboxFileExporter_v4_Xml()
        {
            TargetFileFormat = PlaylistFileFormat.AirBox_v4_XML;
        }

        public override string DefaultExtension { get { return ".xml"; } }

        protected override void Write(StreamWriter writer, List<MtsPlaylistItem> items)
        {
            XElement root = new XElement("Playlist", new XAttribute("Name", Playlist.ObjectName ?? ""));
            foreach (MtsPlaylistItem item in items)
            {
                // Items without an entry ID get a new GUID with no dashes. Setting it goes through
                // the item's property setter, so writing this format marks those items modified.
                if (string.IsNullOrEmpty(item.PlaylistEntryID))
                    item.PlaylistEntryID = Guid.NewGuid().ToString("N");
                root.Add(new XElement("Item",
                    new XAttribute("ListID", item.PlaylistEntryID),
                    new XAttribute("Type", item.Asset.GetFileFormat().ToString()),
                    new XAttribute("Title", item.GetItemName()),
                    new XAttribute("Path", GetPlayoutPath(item)),
                    new XAttribute("In", GetTimeCode(item.In)),
                    new XAttribute("Out", GetTimeCode(item.Out)),
                    new XAttribute("Duration", GetTimeCode(item.Duration))));
            }
            new XDocument(root).Save(writer);
        }
    }

    /// <summary>Aveco ASTRA playlist: one Event per clip with its media, start of media and duration.</summary>
    public class MtsAvecoAstraFileExporter : MtsPlayoutListExporter
    {
        public MtsAvecoAstraFileExporter()
        {
            TargetFileFormat = PlaylistFileFormat.Aveco_Astra;
        }

        public override string DefaultExtension { get { return ".xml"; } }

        protected override void Write(StreamWriter writer, List<MtsPlaylistItem> items)
        {
            XElement root = new XElement("AstraPlaylist", new XAttribute("Name", Playlist.ObjectName ?? ""));
            // Numbers start at 1 and count only the items written, so skipped items leave no gaps.
            int index = 1;
            foreach (MtsPlaylistItem item in items)
            {
                root.Add(new XElement("Event",
                    new XAttribute("Number", index++),
                    new XElement("ClipName", item.GetItemName()),
                    new XElement("MediaFile", GetPlayoutPath(item)),
                    new XElement("SOM", GetTimeCode(item.In)),
                    new XElement("Duration", GetTimeCode(item.Duration))));
            }
            new XDocument(root).Save(writer);
        }
    }

    /// <summary>Darim Air playlist: a tab separated line per clip (number, name, file, in, out, duration).</summary>
    public class MtsDarimAir : MtsPlayoutListExporter
    {
        public MtsDarimAir()
        {
            TargetFileFormat = PlaylistFileFormat.Darim_Air;
        }

        public override string DefaultExtension { get { return ".air"; } }

        protected override void Write(StreamWriter writer, List<MtsPlaylistItem> items)
        {
            int index = 1;
            // Each clip is one line. For example, the first clip gives "1", its name, its path,
            // then in, out and duration, joined by tabs.
            foreach (MtsPlaylistItem item in items)
                writer.WriteLine(string.Join("\t", (index++).ToString(), item.GetItemName(), GetPlayoutPath(item),
                    GetTimeCode(item.In), GetTimeCode(item.Out), GetTimeCode(item.Duration)));
        }
    }

    /// <summary>Darim Air playlist as XML (airx): a Clip element per clip.</summary>
    public class MtsDarimAirx : MtsPlayoutListExporter
    {
        public MtsDarimAirx()
        {
            TargetFileFormat = PlaylistFileFormat.Darim_Airx;
        }

        public override string DefaultExtension { get { return ".airx"; } }

        protected override void Write(StreamWriter writer, List<MtsPlaylistItem> items)
        {
            XElement root = new XElement("AirPlaylist", new XAttribute("name", Playlist.ObjectName ?? ""));
            int index = 1;
            foreach (MtsPlaylistItem item in items)
            {
                root.Add(new XElement("Clip",
                    new XAttribute("no", index++),
                    new XAttribute("name", item.GetItemName()),
                    new XAttribute("file", GetPlayoutPath(item)),
                    new XAttribute("in", GetTimeCode(item.In)),
                    new XAttribute("out", GetTimeCode(item.Out))));
            }
            new XDocument(root).Save(writer);
        }
    }

    /// <summary>SNews rundown: a Story per clip with its note as the story text.</summary>
    public class MtsSNewsFileExporter : MtsPlayoutListExporter
    {
        public MtsSNewsFileExporter()
        {
            TargetFileFormat = PlaylistFileFormat.SNews;
        }

        public override string DefaultExtension { get { return ".xml"; } }

        protected override void Write(StreamWriter writer, List<MtsPlaylistItem> items)
        {
            XElement root = new XElement("Rundown", new XAttribute("Title", Playlist.ObjectName ?? ""));
            foreach (MtsPlaylistItem item in items)
            {
                root.Add(new XElement("Story",
                    new XAttribute("Slug", item.GetItemName()),
                    new XElement("Text", item.Note ?? ""),
                    new XElement("Clip",
                        new XAttribute("File", GetPlayoutPath(item)),
                        new XAttribute("In", GetTimeCode(item.In)),
                        new XAttribute("Out", GetTimeCode(item.Out)))));
            }
            new XDocument(root).Save(writer);
        }
    }

    /// <summary>
    /// Final Cut Pro X XML (fcpxml): the clips as assets of the resources and as asset clips of
    /// one project's spine, back to back, times in frames of the playlist's rate.
    /// </summary>
    public class MtsFinalCutProXFileExporter : MtsPlayoutListExporter
    {
        public MtsFinalCutProXFileExporter()
        {
            TargetFileFormat = PlaylistFileFormat.FinalCutPro_vX_XML;
        }

        public override string DefaultExtension { get { return ".fcpxml"; } }

        protected override void Write(StreamWriter writer, List<MtsPlaylistItem> items)
        {
            // The rate is rounded to whole frames per second, so 29.97 becomes 30, and every time
            // is written as a frame count over that rate, such as "250/30s".
            double rate = Playlist.FrameRate > 0 ? Playlist.FrameRate : FrameRate;
            int fps = (int)Math.Round(rate);
            XElement resources = new XElement("resources",
                new XElement("format", new XAttribute("id", "r0"), new XAttribute("frameDuration", "1/" + fps + "s")));
            XElement spine = new XElement("spine");
            // Offset adds up the durations, so the clips sit back to back on the spine. At 25 fps,
            // durations of 250 and 125 frames give offsets "0/25s" and "250/25s".
            long offset = 0;
            int id = 1;
            foreach (MtsPlaylistItem item in items)
            {
                long inFrames = GetTotalFrames(item.In);
                long durFrames = GetTotalFrames(item.Duration);
                // Asset IDs start at "r1", because "r0" is the format resource the sequence refers
                // to.
                string assetID = "r" + id++;
                resources.Add(new XElement("asset",
                    new XAttribute("id", assetID),
                    new XAttribute("name", item.GetItemName()),
                    new XAttribute("src", new Uri(GetPlayoutPath(item)).AbsoluteUri),
                    new XAttribute("hasVideo", "1"),
                    new XAttribute("hasAudio", "1")));
                spine.Add(new XElement("asset-clip",
                    new XAttribute("ref", assetID),
                    new XAttribute("name", item.GetItemName()),
                    new XAttribute("offset", offset + "/" + fps + "s"),
                    new XAttribute("start", inFrames + "/" + fps + "s"),
                    new XAttribute("duration", durFrames + "/" + fps + "s")));
                offset += durFrames;
            }
            XElement root = new XElement("fcpxml", new XAttribute("version", "1.8"),
                resources,
                new XElement("library",
                    new XElement("event", new XAttribute("name", Playlist.ObjectName ?? ""),
                        new XElement("project", new XAttribute("name", Playlist.ObjectName ?? ""),
                            new XElement("sequence", new XAttribute("format", "r0"), spine)))));
            // The document type has no public or system identifier, so only "<!DOCTYPE fcpxml>"
            // precedes the root.
            new XDocument(new XDocumentType("fcpxml", null, null, null), root).Save(writer);
        }
    }
}
