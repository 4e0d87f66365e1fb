/*
 * Exports a playlist's video track as an XML player project file. WritePlaylistFile has
 * addVideoItems gather the asset items into a PlayerProject, then opens the target file and hands
 * the project to XmlSerializer, so PlayerProject, ProjectPlaylistItem and SimpleTC fix the XML
 * layout. Any failure is reported to the application informer and returned as false instead of
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist.ElnenorPlayer
{
    // ElnenorPlayer File Exporter
    internal sealed class MtsElnenorPlayerFileExporter : PlaylistFileExporter
    {
        public MtsElnenorPlayerFileExporter()
        {
            TargetFileFormat = PlaylistFileFormat.Elnenor_Player;
        }

        /// <summary>
        /// Returns the default extension (*.mpprj)
        /// </summary>
        public override string DefaultExtension
        {
            get { return ".mpprj"; }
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
            StreamWriter sw = null;

            try
            {
                // The project is built completely before the file is opened, so an error while
                // collecting items leaves an existing target file untouched.
                PlayerProject project = new PlayerProject();
                project.PlaylistItems = new List<ProjectPlaylistItem>();
                addVideoItems(project);

                // Code page 0 asks for the system default encoding; otherwise the encoding from
                // the export settings is used. Passing false to StreamWriter overwrites any
                // existing file.
                Encoding encoding = ExportSettings.UseDefaultEncoding ? Encoding.GetEncoding(0) : ExportSettings.FileEncoding;
                sw = new StreamWriter(TargetFilePath, false, encoding);

                XmlSerializer s = new XmlSerializer(typeof(PlayerProject));
                s.Serialize(sw, project);
            }
            catch (Exception exc)
            {
                // Errors from gathering, opening or serializing all end here; a file already
                // opened may be left partly written.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exc));
                return false;
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
            return true;
        }

        /// <summary>
        /// Converts each Asset or InterclipAsset item of the video track, in track order, into a
        /// ProjectPlaylistItem and skips other types. Assets and metadata it loads are stored on
        /// the playlist items themselves.
        /// </summary>
        private void addVideoItems(PlayerProject project)
        {
            for (int i = 0; i < this.Playlist.VideoTrack.ItemCount; i++)
            {
                MtsPlaylistItem playlistItem = this.Playlist.VideoTrack[i];
                if ((playlistItem.ItemType == PlaylistItemType.Asset) || (playlistItem.ItemType == PlaylistItemType.InterclipAsset))
                {
                    // An item with a positive asset ID but no loaded asset is looked up in the
                    // owning project's database; if nothing is found the item is left out.
                    if (playlistItem.AssetID > 0 && playlistItem.Asset == null)
                    {
                        playlistItem.Asset = playlistItem.OwnerTrack.OwnerPlaylist.OwnerProject.Database.ObjectGet(playlistItem.AssetID);
                        if (playlistItem.Asset == null)
                        {
                            continue;
                        }
                    }
                    // Metadata with fewer than five entries counts as incomplete and is reloaded
                    // before paths and time codes are read.
                    if ((playlistItem.Asset.Metadata == null) || (playlistItem.Asset.Metadata.Items.Count < 5))
                    {
                        playlistItem.Asset.LoadMetadata();
                    }
                    ProjectPlaylistItem item = new ProjectPlaylistItem();
                    // An empty entry ID gets a fresh GUID, which differs on every export.
                    item.ID = !string.IsNullOrEmpty(playlistItem.PlaylistEntryID) ? playlistItem.PlaylistEntryID : Guid.NewGuid().ToString();
                    item.Name = playlistItem.Name;
                    #region sourcepath
                    item.SourcePath = playlistItem.Asset.Metadata.GetFullPath();
                    #endregion
                    item.InTime = SimpleTC.FromCasTimeCode(playlistItem.InTC);
                    item.OutTime = SimpleTC.FromCasTimeCode(playlistItem.OutTC);

                    // OriginalDuration is set only when this time code exists; otherwise it keeps
                    // the default SimpleTC of all zeros.
                    CasTimeCode original_dur = playlistItem.Asset.Metadata.GetTimeCode(1081);
                    if (original_dur != null)
                        item.OriginalDuration = SimpleTC.FromCasTimeCode(original_dur);

                    project.PlaylistItems.Add(item);
                }
            }
        }
    }

    [XmlRoot("ElnenorPlayerProject")]
    public sealed class PlayerProject
    {
        public List<ProjectPlaylistItem> PlaylistItems { get; set; }

        public PlayerProject()
        {
        }
    }

    /// <summary>
    /// ID and Name are written as XML attributes, the other properties as child elements.
    /// </summary>
    public sealed class ProjectPlaylistItem
    {
        [XmlAttribute]
        public String ID { get; set; }

        [XmlAttribute]
        public String Name { get; set; }

        public String SourcePath { get; set; }

        public SimpleTC InTime { get; set; }

        public SimpleTC OutTime { get; set; }

        public SimpleTC OriginalDuration { get; set; }

        public ProjectPlaylistItem()
        {
        }
    }

    public struct SimpleTC
    {
        public int Hour;
        public int Minute;
        public int Second;
        public int Frame;

        public double Framerate;

        /// <summary>
        /// Copies each field one to one, so the argument must not be null.
        /// </summary>
        internal static SimpleTC FromCasTimeCode(CasTimeCode casTC)
        {
            return new SimpleTC()
            {
                Hour = casTC.Hours,
                Minute = casTC.Minutes,
                Second = casTC.Seconds,
                Frame = casTC.Frame,
                Framerate = casTC.FrameRate
            };
        }
    }

}
