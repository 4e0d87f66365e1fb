/*
 * Subclass of MosObjectHandler whose constructor hands its mosObj to the base and does nothing
 * else.
 */
using App.Timestamps;
using MosObjectHandlers;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;

namespace MosStoryHandlers
{
    internal class StoryMosHandler : MosObjectHandler
    {
        public StoryMosHandler(mosObj mosObject)
            : base(mosObject)
        {
        }
    }
}
