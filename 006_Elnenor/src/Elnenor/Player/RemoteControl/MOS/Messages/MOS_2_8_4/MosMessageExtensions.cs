namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    /// <summary>Extension methods for easily working with MosMessages.</summary>
    public static class MosMessageExtensions
    {
        /// <summary>
        /// Always returns null, so callers never get a mosObj from it.
        /// </summary>
        public static mosObj GetMosObj(this mosReqObjAction msg)
        {
            return null;
        }
    }
}
