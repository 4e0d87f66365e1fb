/*
 * A user control showing a project's clips in a grid and passing edits to a view model. The
 * constructor builds the layout and then attaches the row menu, whose items, like the buttons,
 * call the view model or the selection methods below. SetSelectedIndex records the row index that
 * RenameSelectedItem later edits, so renaming follows the last row selected through it.
 */
using Data;
using Grid.View;
using Items;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using ProjectOutput;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Elnenor.Player.UI
{
    public partial class CtrlPlaylist : UserControl, IGridView
    {
        #region STATIC

        /// <summary>
        /// Resolved once through the service locator when the type is first used, and shared by
        /// every instance.
        /// </summary>
        private static readonly ILogger _logger =
            ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(CtrlPlaylist));

        #endregion
        /// <summary>
        /// Hidden keeps the forms designer from writing this property into generated setup code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowThumbnails
        {
            get { return _config.Playlist.ShowThumbnails; }
            // Turning thumbnails on lets rows be resized and sets the template height to 40 so the
            // zoomed images have room; turning them off restores the default height.
            set
            {
                dataGridView.AllowUserToResizeRows = value;
                dataGridView.RowTemplate.Height = value ? 40 : _defaultGridRowSize;
                dataGridView.Refresh();
            }
        }
        private ContextMenuStrip _cmMain;
        private ContextMenuStrip _cmRow;
        private ToolStripMenuItem _editProperties;
        private ToolStripMenuItem _lockProperties;
        private ToolStripMenuItem _cueProperties;
        private ToolStripMenuItem _addNewProperties;
        private ToolStripMenuItem _deleteProperties;
        private ToolStripMenuItem _moveUpProperties;
        private ToolStripMenuItem _moveDownProperties;
        private ToolStripMenuItem _muteItem;
        private ToolStripMenuItem _skipItem;
        private ToolStripMenuItem _loopItem;
        private ToolStripMenuItem _pauseItem;
        private ToolStripMenuItem _previewLoopItem;
        private ToolStripMenuItem _introItem;
        private ToolStripMenuItem _presetOneShotItem;
        private ToolStripMenuItem _renameItem;
        private ToolStripMenuItem _propertiesItem;

        private IPlaylistViewModel _viewModel;

        private PlaybackController _playbackController;

        private ProjectOutputItem _outputItem;

        private Action<PlayerState> _onPlayerStateChangedHandler;
        private Action<PlaylistClip> _onClipPositionChangedHandler;

        private bool _dragEngaged;
        private bool _wasCellRightClick;

        private List<Image> _clipListThumbnails;

        private Image _draggingThumbnail;
        private Rectangle _bounds;

        private string _selectedVideoFilepath;
        private string _selectedAudioFilepath;
        private string _selectedFilepath;

        private SolidBrush _selectedCellBrush;
        private SolidBrush _selectedRowBrush;
        private SolidBrush _detachedBrush;

        

        public CtrlPlaylist()
        {
            // InitializeComponent must run first, because it creates the grid and the component
            // container that the next lines and the context menu use.
            InitializeComponent();
            dataGridView.AllowUserToResizeRows = _config.Playlist.ShowThumbnails;
            dataGridView.RowTemplate.Height = _config.Playlist.ShowThumbnails ? 40 : _defaultGridRowSize;
            // The row menu is created inside the component container, so Dispose frees it along
            // with the other components.
            InitializeContextMenus();
        }

        public void SetSelectedIndex(int itemIndex)
        {
            // The request is ignored while the control is hidden, during a drag, or when the index
            // is outside the rows. For example, with 5 rows, index 5 or -1 does nothing.
            if (_visible && itemIndex >= 0 &&
                dataGridView.Rows.Count > itemIndex &&
                (_dragDecorator == null || !_dragDecorator.IsDragging))
            {
                dataGridView.ClearSelection();
                // Remembered so that RenameSelectedItem edits this row.
                _rowIndexFromMouseDown = itemIndex;
                SelectedId = GetClipIdAtRowIndex(itemIndex);
            }
        }

        public void EditSelectedItem()
        {
            // With no clip selected, no edit request is sent.
            if (SelectedId != null)
            {
                _playlistService.EditClip(null, new ClipEditRequest(SelectedId.Value, false, 0, false));
            }
        }
        public void RenameSelectedItem()
        {
            // Renaming needs exactly one selected row; with several rows or none it does nothing.
            if (SelectedId != null && dataGridView.SelectedRows.Count == 1)
            {
                dataGridView.Rows[_rowIndexFromMouseDown].ReadOnly = false;
                dataGridView.CurrentCell = dataGridView.Rows[_rowIndexFromMouseDown].Cells[1];
                // Passing true selects the cell's existing text, so typing replaces it.
                dataGridView.BeginEdit(true);
            }
        }

        public void InvalidateGrid()
        {
            // The grid is in virtual mode, so each invalidated row asks again for its cell values
            // when it is repainted. Nothing happens when there are no rows or no project.
            if (dataGridView.Rows.Count > 0 &&
                _currentProject != null)
            {
                for (int i = 0; i < _currentProject.Clips.Count; i++)
                {
                    dataGridView.InvalidateRow(i);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
