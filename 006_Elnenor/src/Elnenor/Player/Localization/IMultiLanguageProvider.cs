using System.Collections.Generic;

namespace Elnenor.Player.Localization
{
	/// <summary>
	/// Gives the texts of the current language package; a text is looked up by key or by group and
	/// key.
	/// </summary>
	public interface IMultiLanguageProvider
	{
		event LanguagePackageChangedHandler CurrentPackageChanged;

		IList<ILanguagePackage> AllPackages { get; }

		ILanguagePackage CurrentPackage { get; }

		void SetCurrentLanguage(string languageCode);

		string GetString(string key);

		string GetString(string groupName, string key);
	}
}
