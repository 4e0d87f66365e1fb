/*
 * Writes a Windows Media Player playlist. The file starts with a raw wpl processing instruction,
 * then a smil root containing a head with the title and Generator and ItemCount meta entries, and
 * a body/seq with one media element per asset item. WritePlaylistFile produces the whole file in
 * one pass over the tracks selected by TracksToWrite. When both tracks are written, video items
 * come before audio items. Pause, Stop and Cancel throw NotImplementedException.
 */
using System;
using System.Xml;
using System.Text;
using System.Linq;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist
{
    ///<summary>
    ///<para>Exporter class for Windows Media Player XML Playlist file</para>
    ///</summary>
    internal class MtsWPLFileExporter_v1 : PlaylistFileExporter
    {

        #region Private Fields
        /// <summary>
        /// Live only during WritePlaylistFile, whose finally block closes it whether writing
        /// succeeded or not.
        /// </summary>
        private XmlTextWriter m_Writer;
        #endregion

        #region Constructors Destructors
        ///<summary>
        ///<para> Default constructor</para>
        ///</summary>
        public MtsWPLFileExporter_v1()
        {
            TargetFileFormat = PlaylistFileFormat.Windows_Media_Player_v1;
        }
        #endregion

        #region Public Methods
        ///<summary>
        ///<para>Default file extension for window media player</para>
        ///</summary>
        public override string DefaultExtension
        {
            get { return ".wpl"; }
        }

        /// <summary>
        /// Does not implemented
        /// </summary>
        public override void Pause()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// does not implemented
        /// </summary>
        public override void Stop()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Does not implemented
        /// </summary>
        public override void Cancel()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Protected Methods
        /// <summary> Writes the playlist to the target file </summary>
        protected override bool WritePlaylistFile()
        {
            try
            {
                // UseDefaultEncoding selects Encoding.Default; otherwise the configured
                // FileEncoding applies.
                Encoding fileEncoding = ExportSettings.UseDefaultEncoding ? Encoding.Default : ExportSettings.FileEncoding;
                m_Writer = new XmlTextWriter(TargetFilePath, fileEncoding);
                m_Writer.Formatting = System.Xml.Formatting.Indented;
                // WriteStartDocument is never called, so the raw processing instruction is the
                // first text in the file and no XML declaration is written.
                m_Writer.WriteRaw("<?wpl version=\"1.0\"?>");
                m_Writer.WriteStartElement("smil");
                writePlaylistInfo(m_Writer);
                writeTracks(m_Writer);
                m_Writer.WriteEndElement();

                return true;
            }
            catch (Exception exc)
            {
                // Failures are reported through IApplicationInformer and give a false result. The
                // finally block still closes the writer.
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                informer.ExceptionMessage(this, new MtsExceptionArg(exc));
                return false;
            }
            finally
            {
                if (m_Writer != null)
                    m_Writer.Close();
            }
        }
        #endregion

        #region Private Methods
        private void writePlaylistInfo(XmlTextWriter writer)
        {
            writer.WriteStartElement("head");
            writer.WriteElementString("title", Playlist.ObjectName);
            writeMetaItem(writer, "Generator", "Elnenor library");
            // ItemCount is computed separately from the body, by counting Asset and InterclipAsset
            // items on the selected tracks.
            writeMetaItem(writer, "ItemCount", getItemCount().ToString());
            writer.WriteEndElement();
        }

        private int getItemCount()
        {
            int itemCount = 0;
            RealizeTrackOption trackOption = TracksToWrite;
            if ((trackOption & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack)
            {
                // The video count is assigned first and the audio count is added to it. With both
                // flags set, 3 video assets and 2 audio assets give 5.
                itemCount = Playlist.VideoTrack.Items.Count(x => x.ItemType == PlaylistItemType.Asset || x.ItemType == PlaylistItemType.InterclipAsset);
            }
            if ((trackOption & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack)
            {
                itemCount += Playlist.AudioTrack.Items.Count(x => x.ItemType == PlaylistItemType.Asset || x.ItemType == PlaylistItemType.InterclipAsset);
            }

            return itemCount;
        }

        private void writeMetaItem(XmlTextWriter writer, string name, string value)
        {
            writer.WriteStartElement("meta");
            writer.WriteAttributeString("name", name);
            writer.WriteAttributeString("content", value);
            writer.WriteEndElement();
        }

        private void writeTracks(XmlTextWriter writer)
        {
            writer.WriteStartElement("body");
            writer.WriteStartElement("seq");

            // These are exact comparisons. Only a value equal to a single flag writes one track;
            // any other value, including both flags together, writes video and then audio.
            if (TracksToWrite == RealizeTrackOption.VideoTrack)
                writeTrack(writer, Playlist.VideoTrack, 0);
            else if (TracksToWrite == RealizeTrackOption.AudioTrack)
                writeTrack(writer, Playlist.AudioTrack, 0);
            else
            {
                writeTrack(writer, Playlist.VideoTrack, 0);
                writeTrack(writer, Playlist.AudioTrack, 1);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

        }

        private void writeTrack(XmlTextWriter writer, MtsPlaylistTrack track, int index)
        {
            writeItems(writer, track);
        }

        private void writeItems(XmlTextWriter writer, MtsPlaylistTrack track)
        {
            for (int i = 0; i < track.ItemCount; i++)
            {
                writeItem(writer, track[i]);
            }
        }

        private bool writeItem(XmlTextWriter writer, MtsPlaylistItem item)
        {
            bool error = false;
            if (item.ItemType == PlaylistItemType.Asset || item.ItemType == PlaylistItemType.InterclipAsset)
            {
                // An item that has an ID but no loaded asset is fetched from the project database.
                // If none is found, the item gets no media element.
                if (item.AssetID > 0 && item.Asset == null)
                {
                    item.Asset = item.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(item.AssetID);
                    if (item.Asset == null)
                        return false;
                }

                // Metadata is reloaded when it is missing or holds fewer than five items, so that
                // GetFullPath has data to read.
                if (item.Asset.Metadata == null || item.Asset.Metadata.Items.Count < 5)
                    item.Asset.LoadMetadata();

                // The full path is lower-cased before it is used as src, and cid carries the
                // asset's GUID.
                string path = item.Asset.Metadata.GetFullPath().ToLower();
                writer.WriteStartElement("media");
                writer.WriteAttributeString("src", path);
                writer.WriteAttributeString("cid", item.Asset.GUID);
                writer.WriteEndElement();
            }

            return error;
        }
        #endregion
    }
}
