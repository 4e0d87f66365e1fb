/*
 * Gives access to the main menu and the context menu.
 */
namespace Elnenor.MAM.UI
{
    public interface IMenuManager
    {
        IMenu MainMenu { get; }

        IMenu ContextMenu { get; }

    }
}
