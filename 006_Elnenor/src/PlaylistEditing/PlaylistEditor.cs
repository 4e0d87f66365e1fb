/*
 * Holds the state behind the playlist view model: the grid view, audio and video switches, volume
 * level, PreviewTCMode and the current selection. Each property simply stores and returns its own
 * field, and none of them raises PropertyChanged; SelectedItems is the only setter that notifies,
 * through SelectedItemsChanged.
 */
using Contracts;
using Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Records;
using System;
using Elnenor.Player.Services;
using Elnenor.Player.Logging;
using Elnenor.Player.UI.ViewModels;
using Elnenor.Player.RemoteControl.Mirror;
using Grid.View;
using System.ComponentModel;

namespace PlaylistEditing
{
    partial class PlaylistEditor : ObservableModel, IPlaylistViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once for the type through ServiceLocator and shared by every instance.
        /// </summary>
        static readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(PlaylistEditor));

        private PlaybackController playbackController;
        private List<IRundownItem> items;
        private ReadOnlyCollection<IRundownItem> readOnlyItems;
        private List<IRundownItem> selectedItems;
        private IList<IRundownItem> selection;
        private IMirrorModeService mirrorModeService;
        private bool enableAudio;
        private bool enableVideo;
        private int volumeLevel;
        private PreviewTCMode previewTCMode;
        private IGridView playlistView;

        public event EventHandler PreviewTCModeChanged;

        public event EventHandler SelectedItemsChanged;

        public IGridView PlaylistView
        {
            get { return playlistView; }
            set { playlistView = value; }
        }

        public bool EnableAudio
        {
            get { return enableAudio; }
            set { enableAudio = value; }
        }

        public bool EnableVideo
        {
            get { return enableVideo; }
            set { enableVideo = value; }
        }

        public int VolumeLevel
        {
            get { return volumeLevel; }
            set { volumeLevel = value; }
        }

        /// <summary>
        /// Its own storage, so it is independent of the selectedItems field; setting it tells
        /// SelectedItemsChanged.
        /// </summary>
        public IList<IRundownItem> SelectedItems
        {
            get { return selection; }
            // The list is stored before the event fires, so handlers reading SelectedItems see the
            // new list. The null-conditional call skips raising when no handler is attached. The
            // reference is kept as given, so later changes the caller makes to that list show
            // through here.
            set { selection = value; SelectedItemsChanged?.Invoke(this, EventArgs.Empty); }
        }

        public PreviewTCMode PreviewTCMode
        {
            get { return previewTCMode; }
            set { previewTCMode = value; }
        }
    }
}
