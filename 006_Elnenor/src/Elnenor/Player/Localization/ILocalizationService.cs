using System.Collections.Generic;

namespace Elnenor.Player.Localization
{
	/// <summary>
	/// The installed language packages and the language of the system's user interface.
	/// </summary>
	public interface ILocalizationService
	{
		IEnumerable<ILanguagePackage> GetAvailableLocalizationPacks();

		/// <summary>
		/// The two-letter ISO code of the user interface culture, "en" for English.
		/// </summary>
		string GetSystemCurrentUILanguageTwoLetter();
	}
}
