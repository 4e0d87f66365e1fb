using System;
using Elnenor.Library;
using Elnenor.MAM.Media.Edit;

namespace Elnenor.Utility
{
    /// <summary>
    /// What a trimmer hands to its ProgressChanged and Finished handlers.
    /// </summary>
    public class CasTrimEventArg
    {
        public CasProgress progress;
        public CasTrimParamater TrimParam;
    }

    /// <summary>
    /// Sent by MtsTrimManager.TrimEnded when a queued trim is over.
    /// </summary>
    public class CasTrimEndArg : EventArgs
    {
        public CasTrimParamater TrimParam;
        public bool Succeeded;
        public CasObject NewObject;
    }

    /// <summary>
    /// A queued trim and the progress entry shown for it.
    /// </summary>
    public class CasAViewTrimJob
    {
        public CasTrimParamater TrimParam;
        public MtsProgressArg ProgressArg;
    }

    /// <summary>
    /// The trim parameters of IAVEdit; the same as the file trimmers' FileTrimParam.
    /// </summary>
    [Serializable]
    public class AVTrimParam : FileTrimParam
    {
    }

    /// <summary>
    /// One piece of an IAVEdit join; the same as the file trimmers' FileJoinItem.
    /// </summary>
    [Serializable]
    public class AVJoinItem : FileJoinItem
    {
    }
}
