using System.Linq;
using System.Data;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Static shortcuts that always use the version-1 operations class, so callers need not pick a
    /// version.
    /// </summary>
    public static class MtsPlaylistHelper
    {
        /// <summary>
        /// Version passed to GetOperationsClass by every method here, so changing it switches all
        /// of them at once.
        /// </summary>
        const float m_DefaultVersion = 1;

        #region Methods

        /// <summary>
        /// Creates a new playlist item based on the <paramref name="asset"/> reference given
        /// </summary>
        /// <param name="asset">The asset that will be used to fill the realize track</param>
        /// <returns>Created playlist item</returns>
        /// <seealso cref="MtsPlaylistOperations.CreatePlaylistItem(CasObject)"/>
        public static MtsPlaylistItem CreatePlaylistItem(CasObject asset)
        {
            // The operations object is looked up on each call; this class keeps no instance of its
            // own.
            MtsPlaylistOperations op = MtsPlaylistOperations.GetOperationsClass(m_DefaultVersion);
            return op.CreatePlaylistItem(asset);
        }
        /// <summary>
        /// Creates a new playlist item based on the <paramref name="row"/> row given
        /// </summary>
        /// <param name="row">The playlist data row used to create the playlist item</param>
        /// <returns>Created playlist item</returns>
        /// <seealso cref="MtsPlaylistOperations.CreatePlaylistItem(DataRow)"/>
        public static MtsPlaylistItem CreatePlaylistItem(DataRow row)
        {
            MtsPlaylistOperations op = MtsPlaylistOperations.GetOperationsClass(m_DefaultVersion);
            return op.CreatePlaylistItem(row);
        }
        /// <summary>
        /// Fills all the tracks of the playlist with the data from the database
        /// </summary>
        /// <param name="playlist">Playlist to have all tracks filled</param>
        /// <seealso cref="MtsPlaylistOperations.FillPlaylist(MtsPlaylist)"/>
        public static void FillPlaylist(MtsPlaylist playlist)
        {
            // The one-argument overload always loads the assets as well.
            FillPlaylist(playlist, true);
        }
        /// <summary>
        /// Fills all the tracks of the playlist with the data from the database
        /// </summary>
        /// <param name="playlist">Playlist to have all tracks filled</param>
        /// <param name="loadAssets">Whether the assets should also be loaded</param>
        /// <seealso cref="MtsPlaylistOperations.FillPlaylist(MtsPlaylist)"/>
        public static void FillPlaylist(MtsPlaylist playlist, bool loadAssets)
        {
            MtsPlaylistOperations op = MtsPlaylistOperations.GetOperationsClass(m_DefaultVersion);
            op.FillPlaylist(playlist, loadAssets);
        }

        #endregion
    }
}
