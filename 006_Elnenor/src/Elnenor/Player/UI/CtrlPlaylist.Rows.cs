using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Controllers;
using Data;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Services;
using Elnenor.Player.Settings;
using Items;
using Records;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The grid's rows are the clips of the playlist the Player plays, one a row, read as they are
    /// painted: number, thumbnail, name, in, out, duration, a mark on the item on the program
    /// output, and the note. The name is edited in place. The rows follow the view model's
    /// changes of "Items"; the selection goes to the view model; a double click previews the clip.
    /// </summary>
    public partial class CtrlPlaylist
    {
        private const int _defaultGridRowSize = 22;

        private readonly PlaylistConfiguration _config = new PlaylistConfiguration();
        private PlaylistService _playlistService;
        private PlaylistService _currentProject;
        private DragDecorator _dragDecorator;
        private int _rowIndexFromMouseDown;
        private bool _visible;

        /// <summary>
        /// The window settings the playlist reads.
        /// </summary>
        private sealed class PlaylistConfiguration
        {
            public readonly UIConfiguration Playlist = new UIConfiguration();
        }

        /// <summary>
        /// A drag of rows under way; rows are not dragged here.
        /// </summary>
        private sealed class DragDecorator
        {
            public bool IsDragging { get; set; }
        }

        /// <summary>
        /// The id of the first selected clip; setting it selects that clip's row.
        /// </summary>
        internal Guid? SelectedId
        {
            get { return dataGridView.SelectedRows.Count == 0 ? null : GetClipIdAtRowIndex(dataGridView.SelectedRows[0].Index); }
            set
            {
                dataGridView.ClearSelection();
                for (int i = 0; i < dataGridView.RowCount; i++)
                    if (value != null && GetClipIdAtRowIndex(i) == value)
                        dataGridView.Rows[i].Selected = true;
            }
        }

        /// <summary>
        /// Shows the view model's playlist, played by the controller.
        /// </summary>
        internal void SetPlaylist(IPlaylistViewModel viewModel, PlaybackController playbackController)
        {
            _viewModel = viewModel;
            _playbackController = playbackController;
            _playlistService = _currentProject = new PlaylistService(playbackController);
            _viewModel.PlaylistView = this;
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _onPlayerStateChangedHandler = state => InvalidateGrid();
            _onClipPositionChangedHandler = clip => InvalidateGrid();
            _playbackController.PlaylistStateChanged += (sender, state) => BeginInvokeIfCreated(_onPlayerStateChangedHandler, state);
            _playbackController.PlayedClipChanged += (sender, clip) => BeginInvokeIfCreated(_onClipPositionChangedHandler, clip);
            RefreshRows();
        }

        /// <summary>
        /// As many rows as clips, repainted; the view model's selection holds the clips now at the
        /// selected rows.
        /// </summary>
        internal void RefreshRows()
        {
            dataGridView.RowCount = _currentProject.Clips.Count;
            InvalidateGrid();
            OnSelectionChanged(this, EventArgs.Empty);
        }

        private Guid? GetClipIdAtRowIndex(int rowIndex)
        {
            Guid id;
            if (rowIndex < 0 || rowIndex >= _currentProject.Clips.Count || !Guid.TryParse(_currentProject.Clips[rowIndex].ID, out id))
                return null;
            return id;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            _visible = Visible;
            base.OnVisibleChanged(e);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Items")
                return;
            if (InvokeRequired)
                BeginInvoke((Action)RefreshRows);
            else
                RefreshRows();
        }

        private void BeginInvokeIfCreated<T>(Action<T> handler, T value)
        {
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(handler, value);
        }

        private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex >= _currentProject.Clips.Count)
                return;
            PlaylistClip clip = _currentProject.Clips[e.RowIndex];
            var column = dataGridView.Columns[e.ColumnIndex];
            if (column == indexColumn)
                e.Value = e.RowIndex + 1;
            else if (column == thumbnailColumn)
                e.Value = ShowThumbnails ? clip.Thumbnail : null;
            else if (column == nameColumn)
                e.Value = clip.Name;
            else if (column == inColumn)
                e.Value = clip.InTime.ToString();
            else if (column == outColumn)
                e.Value = clip.OutTime.ToString();
            else if (column == durationColumn)
                e.Value = clip.Duration.ToString();
            else if (column == statusColumn)
                e.Value = e.RowIndex == _playbackController.CurrentIndex ? Resources.DictionaryToolbarIcons[_playbackController.PlaylistState == PlayerState.Playing ? "PlayButtonIcon" : "StopButtonIcon"] : null;
            else if (column == remarksColumn)
                e.Value = clip.Note;
        }

        private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            if (dataGridView.Columns[e.ColumnIndex] == nameColumn && e.RowIndex < _currentProject.Clips.Count)
                _currentProject.Clips[e.RowIndex].Name = Convert.ToString(e.Value);
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            dataGridView.Rows[e.RowIndex].ReadOnly = true;
        }

        private void OnCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            _wasCellRightClick = e.Button == MouseButtons.Right;
            if (e.RowIndex < 0)
                return;
            _rowIndexFromMouseDown = e.RowIndex;
            if (_wasCellRightClick && !dataGridView.Rows[e.RowIndex].Selected)
            {
                dataGridView.ClearSelection();
                dataGridView.Rows[e.RowIndex].Selected = true;
            }
        }

        private void OnCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                EditSelectedItem();
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;
            _viewModel.SelectedItems = dataGridView.SelectedRows.Cast<DataGridViewRow>()
                .Where(row => row.Index < _currentProject.Clips.Count)
                .OrderBy(row => row.Index)
                .Select(row => (IRundownItem)_currentProject.Clips[row.Index]).ToList();
        }
    }
}
