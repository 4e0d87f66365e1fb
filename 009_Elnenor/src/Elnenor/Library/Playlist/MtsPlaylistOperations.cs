/*
 * Hands out one shared playlist-operations object per playlist format version and uses it to turn
 * stored data into playlist items. On first request for a version, the object is built by
 * reflection from the executing assembly and cached for later calls. The static constructor sets
 * up the assembly and the cache before any lookup runs. FillPlaylist rebuilds a playlist's
 * interclip and its video and audio tracks from the project database. The two CreatePlaylistItem
 * overloads build an item from an asset or from a database row.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Elnenor.Library.Playlist
{
    public abstract class MtsPlaylistOperations
    {
        //Static factory
        private static Assembly m_Assembly;
        /// <summary>
        /// Entries are only ever added, so every request for the same version returns the same
        /// instance.
        /// </summary>
        private static Dictionary<float, MtsPlaylistOperations> m_OperationClasses;

        static MtsPlaylistOperations()
        {
            initializeFactory();
        }

        public static MtsPlaylistOperations GetOperationsClass(float plVersion)
        {
            if (!m_OperationClasses.ContainsKey(plVersion))
            {
                // The class name comes from getClassName, so any version other than exactly 1.0f
                // throws NotImplementedException before a lookup is tried; a name that resolves to
                // no type throws TypeInitializationException.
                object o = m_Assembly.CreateInstance(getClassName(plVersion), false);
                if (o == null) throw new TypeInitializationException(getClassName(plVersion), null);
                m_OperationClasses[plVersion] = (MtsPlaylistOperations)o;
            }
            return m_OperationClasses[plVersion];
        }

        private static void initializeFactory()
        {
            if (m_Assembly == null)
            {
                m_Assembly = Assembly.GetExecutingAssembly();
            }
            m_OperationClasses = new Dictionary<float, MtsPlaylistOperations>(2);
        }

        private static string getClassName(float version)
        {
            // Exact float equality: a value that is merely close to 1.0 falls through to the
            // exception.
            if (version == 1.0f)
            {
                return "Elnenor.Library.Playlist.MtsPlaylistOp1_0";
            }
            throw new NotImplementedException("<MtsPlaylistOperations> Type name construction is not implemented!");
        }


        private float m_Version = 1.0f;

        protected MtsPlaylistOperations(float plVersion)
        {
            m_Version = plVersion;
        }

        public float Version
        {
            get { return m_Version; }
        }

        public void FillPlaylist(MtsPlaylist playlist)
        {
            FillPlaylist(playlist, true);
        }

        public void FillPlaylist(MtsPlaylist playlist, bool loadAssets)
        {
            // The interclip is loaded first, so the playlist's VideoInterclip may already be
            // changed even when the early return below leaves the tracks untouched.
            MLProject project = playlist.OwnerProject;

            //Load video interclip if exist
            int id = playlist.Metadata.GetInt(3308);
            MtsPlaylistItem videoInterclip = null;
            // With loadAssets false, no database lookups are made for the interclip or for item
            // assets, and items keep whatever Asset they already hold.
            if (id > 0 && loadAssets)
            {
                CasObject asset = project.Database.ObjectGet(id);
                if (asset != null)
                {
                    asset.LoadMetadata();
                    MtsPlaylistItem item = CreatePlaylistItem(asset);
                    item.ItemType = PlaylistItemType.InterclipAsset;
                    item.ResetModifiedStatus();
                    playlist.VideoInterclip = item;
                    videoInterclip = item;
                }
            }

            //Get playlist items
            List<MtsPlaylistItem> list = project.Database.PlaylistGetAllItems(playlist.ObjectID);
            if (list == null) return;

            // Loading is set around the rebuild, and ResetModifiedStatus runs at the end, so a
            // freshly loaded playlist is not reported as modified.
            playlist.Loading = true;

            playlist.VideoTrack.ClearItems();
            playlist.AudioTrack.ClearItems();
            // The video interclip is set back to the one loaded above, or null if none was loaded.
            playlist.VideoInterclip = videoInterclip;
            playlist.AudioInterclip = null;

            double frameRate = playlist.FrameRate;
            // Items are added in comparer order, and each AddItem then sets ItemIndex from the
            // item's position in its track.
            list.Sort(new PlaylistItemComparer());
            for (int i = 0; i < list.Count; i++)
            {
                MtsPlaylistItem item = list[i];
                item.IsAdded = false;

                if (item.AssetID > 0 && loadAssets)
                {
                    item.Asset = playlist.OwnerProject.Database.ObjectGet(item.AssetID);
                }
                if (item.Asset != null)
                {
                    item.Name = item.Asset.ObjectName;
                    item.Asset.LoadMetadata();
                }

                // Items whose TrackType is neither Video nor Audio, for example NotSet, are
                // dropped from both tracks.
                if (item.TrackType == PlaylistTrackType.Video)
                {
                    playlist.VideoTrack.AddItem(list[i]);
                }
                else if (item.TrackType == PlaylistTrackType.Audio)
                {
                    playlist.AudioTrack.AddItem(list[i]);
                }
            }

            playlist.Loading = false;
            playlist.ResetModifiedStatus();
        }

        public virtual MtsPlaylistItem CreatePlaylistItem(CasObject asset)
        {
            MtsPlaylistItem item = new MtsPlaylistItem();

            item.Version = Version;
            item.ItemType = PlaylistItemType.Asset;
            item.Name = asset.ObjectName;
            item.Asset = asset;
            item.AssetID = asset.ObjectID;
            item.AssetType = asset.AssetType;

            CasTimeCode inTC = null;
            CasTimeCode outTC = null;
            // Only video and audio assets supply stored in and out time codes; other asset types
            // always take the defaults below.
            if (asset.AssetType == Elnenor.Library.Enums.CasObjectType.Video
                || asset.AssetType == Elnenor.Library.Enums.CasObjectType.Audio)
            {
                inTC = asset.Metadata.GetTimeCode(1079);
                outTC = asset.Metadata.GetTimeCode(1080);
            }
            // If either time code is missing, the item spans 0 to 10,000,000 ticks.
            if (inTC == null || outTC == null)
            {
                item.In = 0;
                item.Out = 10000000L;
            }
            else
            {
                item.In = inTC.Ticks;
                item.Out = outTC.Ticks;
            }

            item.Note = string.Empty;
            // NotSet leaves the track type open until a track's AddItem or InsertItem assigns its
            // own type.
            item.TrackType = PlaylistTrackType.NotSet;

            return item;
        }

        public virtual MtsPlaylistItem CreatePlaylistItem(System.Data.DataRow row)
        {
            MtsPlaylistItem item = new MtsPlaylistItem();

            item.ItemID = Convert.ToInt32(row["ID"]);
            // The version is read as a double and narrowed to float.
            item.Version = (float)Convert.ToDouble(row["Version"]);
            // Only EntryID maps DBNull to null; a DBNull in the other numeric columns makes
            // Convert throw.
            item.PlaylistEntryID = (row["EntryID"] == System.DBNull.Value) ? null : row["EntryID"].ToString();
            item.ItemType = (PlaylistItemType)Convert.ToInt32(row["ItemType"]);
            item.SubType = (PlaylistItemSubType)Convert.ToInt32(row["SubType"]);
            item.AssetID = Convert.ToInt32(row["AssetID"]);
            item.AssetType = (Elnenor.Library.Enums.CasObjectType)Convert.ToInt32(row["AssetType"]);
            item.TrackType = (PlaylistTrackType)Convert.ToInt32(row["Track"]);
            item.OwnerPlaylistID = Convert.ToInt32(row["OwnerPlaylistID"]);
            item.ItemIndex = Convert.ToInt32(row["ItemOrder"]);
            item.Note = row["NoteText"].ToString();
            item.AdditionalData = row["AdditionalData"].ToString();
            item.In = Convert.ToInt64(row["InTime"]);
            item.Out = Convert.ToInt64(row["OutTime"]);
            if (row["CustomMetadata"] != DBNull.Value)
            {
                // The column holds serialized bytes, which are deserialized and copied into the
                // item's existing CustomMetadata; a null column leaves that collection as
                // constructed.
                item.CustomMetadata.CopyFrom((MtsList<MtsPlaylistMetadataItem>)Elnenor.Utility.MtsConverter.ToObject((byte[])row["CustomMetadata"]));
            }

            return item;
        }
    }
}
