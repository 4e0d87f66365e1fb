namespace ViewModes
{
    using System.ComponentModel;
    using Elnenor.Player.Services;
    using Elnenor.Player.Settings;
    using SelectionModels;

    /// <summary>
    /// The main window's view: its settings (GuiModel), the selections that decide whether the
    /// skeletons view shows, and the change of "IsNormalView".
    /// </summary>
    internal partial class ViewController : INotifyPropertyChanged
    {
        public ViewController(UIConfiguration guiModel, SelectionViewModel rundownsSelection, IPlaylistViewModel playlistSelection)
        {
            GuiModel = guiModel;
            RundownsSelectionViewModel = rundownsSelection;
            PlaylistSelectionViewModel = playlistSelection;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShowSkeletonsView { get; set; }

        private UIConfiguration GuiModel { get; }

        private SelectionViewModel RundownsSelectionViewModel { get; }

        private IPlaylistViewModel PlaylistSelectionViewModel { get; }
    }
}
