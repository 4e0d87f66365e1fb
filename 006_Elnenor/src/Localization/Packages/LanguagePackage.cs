/*
 * Represents one language package with its code and name, and exposes the code as its two-letter
 * identifier. Instances come only from the private constructor, reached through FromFile. As
 * shown, a lookup by key, or by group and key, returns null for every input, ToString returns
 * null, and LoadFile, LoadData and the constructor change no state.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Elnenor.Player.Localization;

namespace Localization.Packages
{
    internal class LanguagePackage : ILanguagePackage
    {
        private bool _isLoaded;
        private string _fileName;
        private bool _enabled;
        private Dictionary<string, string> _defaultGroup;
        private Dictionary<string, Dictionary<string, string>> _groupCache;
        private string _languageCode;
        private string _languageName;

        public bool IsLoaded { get; }
        public string LanguageCode { get; private set; }
        public string LanguageName { get; private set; }
        /// <summary>
        /// Returns LanguageCode unchanged, so the identifier is only two letters if the code itself
        /// is.
        /// </summary>
        public string LanguageTwoLetterIdentifier { get { return LanguageCode; } }

        private LanguagePackage(string fileName, string defaultLanguageCode, string defaultLanguageName) { }
        public override string ToString() { return null; }
        public string GetString(string key) { return null; }
        public string GetString(string groupName, string key) { return null; }
        internal static LanguagePackage FromFile(string path) { return null; }
        internal void LoadFile() { }
        private void LoadData(XmlLanguageData data) { }
        private Dictionary<string, string> LoadGroup(XmlLanguageTranslationGroup group) { return null; }
    }
}
