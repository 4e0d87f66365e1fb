/*
 * Gives a workspace window a layout slot and a set of view switches, most of which read and write
 * straight through to GuiModel, so the panel flags hold no state here. Switching view updates
 * GuiModel.IsNormalView and ShowSkeletonsView, then raises PropertyChanged for IsNormalView; the
 * lock and close methods take no action.
 */
namespace ViewModes
{
    using Elnenor.Player;
    using System.ComponentModel;
    using Controllers;
    using Layouts;

    internal partial class ViewController : IWorkspaceWindow
    {
        private IWorkspaceLayout _layout;

        public IWorkspaceLayout Layout
        {
            get { return _layout; }
            set { _layout = value; }
        }

        public bool IsNormalView
        { get { return GuiModel.IsNormalView; } }

        public bool ShowRundownsPanel
        {
            get { return GuiModel.ShowRundownsPanel; }
            set { GuiModel.ShowRundownsPanel = value; }
        }

        public bool ShowFolderBrowser
        {
            get { return GuiModel.ShowFolderBrowser; }
            set { GuiModel.ShowFolderBrowser = value; }
        }

        public bool ShowBinBrowser
        {
            get { return GuiModel.ShowBinBrowser; }
            set { GuiModel.ShowBinBrowser = value; }
        }

        public bool ShowMAMBrowser
        {
            get { return GuiModel.ShowMAMBrowser; }
            set { GuiModel.ShowMAMBrowser = value; }
        }

        public void SwitchToNormalView()
        {
            // Skeletons show when anything is selected in either list: with 0 rundowns and 2
            // playlist items selected, the inner test is false, so ShowSkeletonsView becomes true;
            // with nothing selected in either, it becomes false.
            ShowSkeletonsView = !(RundownsSelectionViewModel.NumberOfSelected == 0 && !(PlaylistSelectionViewModel.SelectedItems.Count > 0));
            GuiModel.IsNormalView = true;
            PropertyChanged(this, new PropertyChangedEventArgs("IsNormalView"));
        }

        public void SwitchToCompactView()
        {
            GuiModel.IsNormalView = false;
            ShowSkeletonsView = false;
            PropertyChanged(this, new PropertyChangedEventArgs("IsNormalView"));
        }

        public void SetLockWindow(bool lockWindow)
        {
        }

        public void CloseWindow()
        {
        }
    }
}
