/*
 * Exposes the main menu and the context menu.
 */
namespace Elnenor.Player.UI.Menu
{
	public interface IMenuManager
	{
		IMenu MainMenu { get; }

		IMenu ContextMenu { get; }
	}
}
