/*
 * Event argument types for playlist events: one reports an item moved within a track, the other
 * carries a status message with its type.
 */
namespace Elnenor.Library.Playlist
{
    using System;

    /// <summary>
    /// Carries the track, the moved item and its index before and after the move, all fixed at
    /// construction.
    /// </summary>
    public class PlaylistItemMovedArgs : EventArgs
    {
        private MtsPlaylistTrack m_Track;
        private MtsPlaylistItem m_Item;
        private int m_OldIndex;
        private int m_NewIndex;

        public PlaylistItemMovedArgs(MtsPlaylistTrack track, MtsPlaylistItem item, int oldIdex, int newIndex)
        {
            this.m_Track = track;
            this.m_Item = item;
            this.m_OldIndex = oldIdex;
            this.m_NewIndex = newIndex;
        }

        public MtsPlaylistTrack Track =>
            this.m_Track;

        public MtsPlaylistItem Item =>
            this.m_Item;

        public int OldIndex =>
            this.m_OldIndex;

        public int NewIndex =>
            this.m_NewIndex;
    }

    /// <summary>
    /// Message and MessageType are public fields, so handlers can change them after construction.
    /// </summary>
    public class StatusMessageArgs : EventArgs
    {
        public string Message;
        public InfoType MessageType;

        public StatusMessageArgs(string msg, InfoType msgType)
        {
            this.Message = msg;
            this.MessageType = msgType;
        }
    }
}
