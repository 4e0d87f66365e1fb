using System;

namespace Elnenor.Library
{
    /// <summary>
    /// Language pool 
    ///     Hold info of language
    /// </summary>
    public class MtsLanguageIndexPair
    {
        /// <summary>
        /// Holds language name
        /// </summary>
        public string Language;

        /// <summary>
        /// Holds index of language in language list
        /// </summary>
        public int Index;

        /// <summary>
        /// Holds whether this is the base language
        /// </summary>
        public bool IsBaseLanguage;

        /// <summary>
        /// IsBaseLanguage is left false; callers set it separately.
        /// </summary>
        public MtsLanguageIndexPair(string Lang, int index)
        {
            Language = Lang;
            Index = index;
        }

        public override string ToString()
        {
            return Language;
        }
    }
}
