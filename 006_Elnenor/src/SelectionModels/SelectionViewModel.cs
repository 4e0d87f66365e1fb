/*
 * Exposes the first selected clip as SelectedItem and listens to its own PropertyChanged
 * notifications through an empty handler.
 */
namespace SelectionModels
{
    using System.ComponentModel;
    using Elnenor.Player;
    using Elnenor.Player.Services;
    using Commands;
    using Contracts;
    using Items;

    internal partial class SelectionViewModel : ObservableModel, ISelectionSource, INotifyPropertyChanged
    {
        private IPlaylistViewModel _playlist;

        public PlaylistClip SelectedItem
        {

            // Read-only; it returns FirstSelectedClip as it is.
            get { return FirstSelectedClip; }
        }

        public SelectionViewModel()
        {
            // Subscribing here means property changes raised on PropertyChanged by this instance
            // reach the handler below, which takes no action.
            PropertyChanged += SelectionViewModel_PropertyChanged;
        }

        void SelectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
