/*
 * Subclass of MosObjectHandler with no members of its own; its constructor forwards the mosObj
 * unchanged.
 */
using App.Timestamps;
using MosObjectHandlers;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;

namespace MosClipHandlers
{
    internal class ClipMosHandler : MosObjectHandler
    {
        public ClipMosHandler(mosObj mosObject)
            : base(mosObject)
        {
        }
    }
}
