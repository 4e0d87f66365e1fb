/*
 * Playlist exporter that sets its own target format and overrides two per-item writing steps of
 * its base exporter.
 */
using System.IO;
using System.Windows.Forms;
using System.Web;

namespace Elnenor.Library.Playlist
{
    class MtsAirBoxProductionFileExporter_Ply : MtsAirboxFileExporter_v4_Ply
    {
        public MtsAirBoxProductionFileExporter_Ply()
            : base()
        {
            base.TargetFileFormat = PlaylistFileFormat.AirBox_Production_Ply;
        }

        /// <summary>
        /// Writes three extra METADATA lines, the last carrying the item's playlist entry id,
        /// before the base class writes its own start metadata.
        /// </summary>
        protected override void WriteItemStartMetadata(StreamWriter writer, MtsPlaylistItem item)
        {
            writer.WriteLine("#METADATA on_next" + "\t");
            writer.WriteLine("#METADATA UI TRUE" + "\t");
            writer.WriteLine("#METADATA RECONCILEKEY" + "\t" + item.PlaylistEntryID.ToString());

            base.WriteItemStartMetadata(writer, item);
        }

        protected override void WriteItemFileInfo(StreamWriter writer, MtsPlaylistItem item, string filePath, bool isTrimmed, string houseId)
        {
            
            // Writes the quoted path, the in and out points from getSecondsString, and the house
            // id, each followed by a semicolon, without calling the base version.
            writer.Write("\"" + filePath + "\";");
            writer.Write(getSecondsString(item.In) + ";");
            writer.Write(getSecondsString(item.Out) + ";"+houseId+";");
        }
    }
}
