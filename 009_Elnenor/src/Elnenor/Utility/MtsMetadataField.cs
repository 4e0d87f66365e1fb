using Elnenor.Library;

namespace Elnenor.Utility
{
    /// <summary>
    /// The metadata field IDs the archive helper reads, named after their use there.
    /// </summary>
    public static class MtsMetadataField
    {
        public const int MarkIn = CFields.Elnenor_Media_MarkIn;
        public const int MarkOut = CFields.Elnenor_Media_MarkOut;
        public const int MasterIn = CFields.Elnenor_Media_MasterIn;
        public const int MasterOut = CFields.Elnenor_Media_MasterOut;
        public const int Duration = CFields.Elnenor_Media_Duration;
        public const int ProxyPath = CFields.Elnenor_Media_Proxy_Path;

        /// <summary>
        /// Whether the asset has a low-resolution copy (its proxy).
        /// </summary>
        public const int LowResCheck = CFields.Elnenor_Media_HasProxy;

        public const int BBXSourceFrameRate = CFields.Elnenor_Media_Video_FrameRate;
        public const int BBXProxyFrameRate = CFields.Elnenor_Media_Proxy_FrameRate;
        public const int SequenceStartIndex = CFields.Elnenor_Asset_Sequence_Start_Index;
        public const int SequenceFileCount = CFields.Elnenor_Asset_Sequence_File_Count;
        public const int SequenceSourceFrameRate = CFields.Elnenor_Asset_Sequence_FrameRate;
    }
}
