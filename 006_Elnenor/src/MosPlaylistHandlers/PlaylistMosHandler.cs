/*
 * Adds no state or behaviour to MosObjectHandler; the constructor passes the given mosObj to the
 * base constructor.
 */
using App.Timestamps;
using MosObjectHandlers;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;

namespace MosPlaylistHandlers
{
    internal class PlaylistMosHandler : MosObjectHandler
    {
        // Methods
        public PlaylistMosHandler(mosObj mosObject)
            : base(mosObject)
        { 
        }

    }
}
