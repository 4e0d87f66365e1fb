/*
 * Declares a workspace window with a settable layout and the same panel switches and normal or
 * compact view calls as IWorkspaceLayout, plus window locking and closing.
 */
using Layouts;

namespace Controllers
{
    internal interface IWorkspaceWindow
    {
        IWorkspaceLayout Layout { get; set; }

        bool IsNormalView { get; }

        bool ShowRundownsPanel { get; set; }

        bool ShowFolderBrowser { get; set; }

        bool ShowBinBrowser { get; set; }

        bool ShowMAMBrowser { get; set; }

        void SwitchToNormalView();

        void SwitchToCompactView();

        void SetLockWindow(bool locked);

        void CloseWindow();
    }
}
