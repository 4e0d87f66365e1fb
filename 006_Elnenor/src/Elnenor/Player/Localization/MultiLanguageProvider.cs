/*
 * Lists the language packages a package source supplies, or an empty list when there is no source,
 * and answers text lookups by passing them to the current package. A lookup gives null while no
 * current package is set. It also reports the operating system's UI language as a two-letter code.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace Elnenor.Player.Localization
{
    /// <summary>
    /// The language packages the source gives (none without a source) and the current one; a text
    /// is looked up in the current package, null when there is none.
    /// </summary>
    public class MultiLanguageProvider : IMultiLanguageProvider, ILocalizationService
    {
        private List<ILanguagePackage> packages = new List<ILanguagePackage>();
        private ILanguagePackage currentPackage;
        private ILanguagePackageSource packageSource;
        private LanguagePackageChangedHandler currentPackageChanged;
        private IList<ILanguagePackage> packageList;
        public event LanguagePackageChangedHandler CurrentPackageChanged;
        public IList<ILanguagePackage> AllPackages { get; private set; }
        public ILanguagePackage CurrentPackage { get; private set; }
        public MultiLanguageProvider(ILanguagePackageSource packageSource)
        {
            this.packageSource = packageSource;
            // Without a source, AllPackages is the private empty list, so callers get an empty
            // collection rather than null.
            AllPackages = packageSource != null ? packageSource.GetAllPackages() : packages;
        }

        /// <summary>
        /// Returns the same list instance as AllPackages, not a copy.
        /// </summary>
        public IEnumerable<ILanguagePackage> GetAvailableLocalizationPacks() { return AllPackages; }
        /// <summary>
        /// Gives the two-letter ISO name of the current UI culture, for example "en" for en-US.
        /// </summary>
        public string GetSystemCurrentUILanguageTwoLetter() { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }

        public void SetCurrentLanguage(string languageCode) { }
        /// <summary>
        /// Gives null when there is no current package; otherwise the package alone decides the
        /// result.
        /// </summary>
        public string GetString(string key) { return CurrentPackage != null ? CurrentPackage.GetString(key) : null; }
        public string GetString(string groupName, string key) { return CurrentPackage != null ? CurrentPackage.GetString(groupName, key) : null; }
    }
}
