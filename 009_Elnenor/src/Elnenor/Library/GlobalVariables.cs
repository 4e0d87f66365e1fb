/*
 * Declares an enum for the kind of item on a clipboard and two value structs: one holds maximum
 * media lengths and resolution, the other holds popularity counts, and each records when it was
 * updated.
 */
using System;
using System.Windows.Forms;
using System.ServiceModel;
using System.IO;
using Elnenor.Library.Playlist;
using Elnenor.Utility;


namespace Elnenor.Library
{
    public enum MtsClipboardItemType
    {
        /// <summary>
        /// The explicit values fix each kind's integer so it does not depend on member order.
        /// </summary>
        ProjectItem = 0,
        File = 1,
        Metadata = 2
    }

    public struct MtsLengthReference
    {
        public long MaxVideoLength;
        public long MaxAudioLength;
        public long MaxImgResolution;
        public long MaxDocLength;
        public DateTime UpdatedTime;
    }


    public struct MtsPopularityReference
    {
        public int ViewCount;
        public int RetrieveCount;
        public int SameFileAssetCount;
        public DateTime UpdatedTime;
    }
}
