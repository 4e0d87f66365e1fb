/*
 * Builds thumbnail databases of one named type from config text, with a default config and a
 * settings panel.
 */
namespace Elnenor.Library.Database
{
	using Elnenor.MAM.UI;

	public interface IThumbnailDbBuilder
	{
		string DbTypeName { get; }
		string DisplayName { get; }

		string GetDefaultConfig();
		IThumbnailDatabase Build(string configString);

		IGenericSettingsPanel GetSettingsPanel();
	}
}
