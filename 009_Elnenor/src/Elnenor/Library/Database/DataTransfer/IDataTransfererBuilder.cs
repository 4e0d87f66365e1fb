/*
 * Builds transferers of one named type from config text, and offers a default config and a
 * settings panel.
 */
namespace Elnenor.Library.Database.DataTransfer
{
	using Elnenor.MAM.UI;

	public interface IDataTransfererBuilder
	{
		string DbTypeName { get; }
		string DisplayName { get; }

		string GetDefaultConfig();
		IDataTransferer Build(string configString);

		IGenericSettingsPanel GetSettingsPanel();
	}
}
