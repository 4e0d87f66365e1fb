using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elnenor.Player.Localization
{
    public class MultiLanguageProvider : IMultiLanguageProvider
    {
        private List<ILanguagePackage> packages = new List<ILanguagePackage>();
        private ILanguagePackage currentPackage;
        private ILanguagePackageSource packageSource;
        private LanguagePackageChangedHandler currentPackageChanged;
        private IList<ILanguagePackage> packageList;
        public event LanguagePackageChangedHandler CurrentPackageChanged;
        public IList<ILanguagePackage> AllPackages { get; private set; }
        public ILanguagePackage CurrentPackage { get; private set; }
        public MultiLanguageProvider(ILanguagePackageSource packageSource) { }

        public void SetCurrentLanguage(string languageCode) { }
        public string GetString(string key) { return null; }
        public string GetString(string groupName, string key) { return null; }
    }
}
