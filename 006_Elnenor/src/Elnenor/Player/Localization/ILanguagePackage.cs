namespace Elnenor.Player.Localization
{
	/// <summary>
	/// One language's texts, loaded from its file.
	/// </summary>
	public interface ILanguagePackage
	{
		bool IsLoaded { get; }

		string LanguageCode { get; }

		string LanguageName { get; }

		/// <summary>
		/// The two-letter ISO code of the language.
		/// </summary>
		string LanguageTwoLetterIdentifier { get; }

		string GetString(string key);

		string GetString(string groupName, string key);
	}
}
