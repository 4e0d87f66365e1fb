namespace Elnenor.Player.Localization
{
	/// <summary>
	/// Raised when the current language package changes.
	/// </summary>
	public delegate void LanguagePackageChangedHandler(ILanguagePackage package);
}
