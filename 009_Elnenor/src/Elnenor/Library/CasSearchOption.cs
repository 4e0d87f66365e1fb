/*
 * Holds search option flags with their defaults, plus the property key names used for filter bin
 * settings.
 */
using System;

namespace Elnenor.Library
{
    [Serializable]
    public class CasSearchOptipons
    {
        #region Search Options

        public bool SearchPlayList { get; set; }
        public bool SearchPlayoutServer { get; set; }
        public bool SearchSpecificBins { get; set; }
        public bool ExcludeSpecificBins { get; set; }
        public bool SearchImages { get; set; }
        public bool SearchVideos { get; set; }
        public bool SearchAudios { get; set; }
        public bool SearchDocuments { get; set; }
        public bool SearchData { get; set; }
        public bool SearchSequence { get; set; }

        /// <summary>
        /// Set to true by the constructor, so deleted assets are included unless turned off.
        /// </summary>
        public bool SearchDeletedAssets { get; set; }
        public bool SearchMasterAssets { get; set; }

        public bool SearchNullMetadata { get; set; }

        public bool SearchSingleFileldMultiValue { get; set; }

        public bool SearchFullTextEngine { get; set; }
        public bool SearchFullTextAsFreeText { get; set; }

        public bool SearchFullTextThesaurus { get; set; }
        public bool SearchFullTextInflectional { get; set; }

        public bool SearchBins { get; set; }

        public bool NoFilter { get; set; }

        #endregion

        /// <summary>
        /// Turns on every media type, sequence and deleted-asset search by default. Flags not set
        /// here, such as SearchPlayList, SearchMasterAssets and the full-text free text, thesaurus
        /// and inflectional options, start false, and the false assignments only repeat the
        /// default.
        /// </summary>
        public CasSearchOptipons()
        {
            NoFilter = false;
            SearchSpecificBins = false;
            SearchBins = false;
            SearchImages = true;
            SearchVideos = true;
            SearchAudios = true;
            SearchDocuments = true;
            SearchData = true;
            SearchSequence = true;
            SearchDeletedAssets = true;
            SearchSingleFileldMultiValue = false;
            SearchFullTextEngine = false;
        }
    }

    /// <summary>
    /// String keys for filter bin settings; they are public static fields without readonly, so any
    /// code can reassign them.
    /// </summary>
    public static class FilterBinPropertyKeys
    {
        public static string SearchBinsKey = "SearchBins";
        public static string ExcludeBinsKey = "ExcludeBins";
        public static string FilterBinSearchLogic = "FilterBinSearchLogic";
        public static string Criteria = "Criteria";
        public static string IncludeSubBins = "IncludeSubBins";
        public static string ExcludeSubBins = "ExcludeSubBins";
        public static string ShowDeletedAssets = "ShowDeletedAssets";
        public static string UseFull_Text = "UseFull_Text";
        public static string FilterObjectCategories = "FilterObjectCategories";
        public static string SortDirection = "SortDirection";
        public static string SortFieldID = "SortFieldID";
        public static string MaxRows = "MaxRows";
        public static string ExcludeSelectedBins = "ExcludeSelectedBins";
    }
}
