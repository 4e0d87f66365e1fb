/*
 * Names a dockable panel, gives its title and panel, and creates it.
 */
namespace Elnenor.MAM.UI
{
    public interface IDockablePanelExtension
    {
        string Name { get; }

        string Title { get; }

        IDockablePanel Panel { get; }

        IDockablePanel CreatePanel();
    }
}
