/*
 * Named entry with settable text that creates a settings page.
 */
namespace Elnenor.Player.Settings
{
	public interface IApplicationSettingsPageExtension
	{
		string Name { get; }

		string Text { get; set; }

		IApplicationSettingsPage CreatePage();
	}
}
