/*
 * Wraps one mosObj on top of TimestampBase: the constructor stores it through a private setter and
 * MosObject() returns it.
 */
using App.Timestamps;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;

namespace MosObjectHandlers
{
    internal class MosObjectHandler : TimestampBase
    {
        /// <summary>
        /// Set only in the constructor, so a null argument is kept and returned by MosObject().
        /// </summary>
        private mosObj mosObject;

        public mosObj MosObject() =>
            this.mosObject;

        private void SetMosObject(mosObj value) =>
            this.mosObject = value;

        public MosObjectHandler(mosObj mosObject) =>
            this.SetMosObject(mosObject);
    }
}
