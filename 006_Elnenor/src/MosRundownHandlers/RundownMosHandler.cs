/*
 * Subclass of MosObjectHandler whose only member is a constructor forwarding its mosObj to the
 * base.
 */
using App.Timestamps;
using MosObjectHandlers;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;

namespace MosRundownHandlers
{
    internal class RundownMosHandler : MosObjectHandler
    {
        public RundownMosHandler(mosObj mosObject)
            : base(mosObject)
        {
        }
    }
}
