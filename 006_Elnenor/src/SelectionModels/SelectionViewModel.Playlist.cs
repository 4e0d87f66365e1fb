namespace SelectionModels
{
    using System.Linq;
    using Elnenor.Player.Services;
    using Items;

    /// <summary>
    /// The selection of a playlist: its first selected clip, told as "SelectedItem" when the
    /// playlist's selection changes.
    /// </summary>
    internal partial class SelectionViewModel
    {
        public SelectionViewModel(IPlaylistViewModel playlist) : this()
        {
            _playlist = playlist;
            _playlist.SelectedItemsChanged += (sender, e) => OnPropertyChanged("SelectedItem");
        }

        private PlaylistClip FirstSelectedClip
        {
            get { return _playlist == null || _playlist.SelectedItems == null ? null : _playlist.SelectedItems.FirstOrDefault() as PlaylistClip; }
        }

        public int NumberOfSelected
        {
            get { return _playlist == null || _playlist.SelectedItems == null ? 0 : _playlist.SelectedItems.Count; }
        }
    }
}
