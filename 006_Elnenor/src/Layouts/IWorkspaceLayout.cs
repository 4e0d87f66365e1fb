/*
 * Declares a window layout with panel visibility switches, a lock flag, switching between normal
 * and compact views, and closing.
 */
namespace Layouts
{
    internal interface IWorkspaceLayout
    {
        bool IsNormalView { get; }

        bool ShowRundownsPanel { get; set; }

        bool ShowFolderBrowser { get; set; }

        bool ShowBinBrowser { get; set; }

        bool ShowMAMBrowser { get; set; }

        bool LockWindow { get; set; }

        void SwitchToNormalView();

        void SwitchToCompactView();

        void CloseWindow();
    }
}
