using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Base;
using Data;
using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Project;
using Elnenor.Player.Services;
using Items;
using MediaFactories;
using Net;
using Records;

namespace PlaylistEditing
{
    /// <summary>
    /// The edits of the playlist the Player plays (the playback controller's items), on the items
    /// the view has selected. Each public edit does its Internal variant; every edit tells the
    /// view, as a change of "Items". The playlist holds clips only: a note item
    /// is not added. A placeholder is a clip without a source, of the given length, until a source
    /// is set.
    /// </summary>
    partial class PlaylistEditor
    {
        private List<IRundownItem> copiedItems = new List<IRundownItem>();

        public PlaylistEditor(PlaybackController playbackController)
        {
            this.playbackController = playbackController;
            SelectedItems = new List<IRundownItem>();
        }

        public PlaybackController PlaylistManager
        {
            get { return playbackController; }
        }

        public PlaybackController PlayerStateManager
        {
            get { return playbackController; }
        }

        public int CurrentMediaIndex
        {
            get { return playbackController.CurrentIndex; }
        }

        public bool CurrentMediaPitchShift { get; set; }

        private List<PlaylistClip> Clips
        {
            get { return playbackController.Items; }
        }

        /// <summary>
        /// The first selected item's position, -1 without a selection.
        /// </summary>
        private int SelectedIndex
        {
            get { return SelectedItems.Count == 0 ? -1 : Clips.IndexOf(SelectedItems[0] as PlaylistClip); }
        }

        public void AddNewItem()
        {
            var filePath = ServiceLocator.GetService<IShellServices>().GetFileDialog().SelectFile("All files (*.*)|*.*", Environment.CurrentDirectory);
            if (filePath != null)
                AddFile(filePath);
        }

        public bool AddFile(string filePath, string name = null, int index = -1, string uniqueId = null)
        {
            return AddFileInternal(filePath, name, index, uniqueId);
        }

        /// <summary>
        /// Adds the file as a clip spanning all of it, with the media information read from it;
        /// false when there is no such file.
        /// </summary>
        public bool AddFileInternal(string filePath, string name = null, int index = -1, string uniqueId = null)
        {
            if (!File.Exists(filePath))
                return false;
            string fullPath = Path.GetFullPath(filePath);
            var clip = MediaFactory.OpenMedia(fullPath) ?? new PlaylistClip(fullPath, TimeCode.Zero, Path.GetFileNameWithoutExtension(fullPath));
            if (name != null)
                clip.Name = name;
            clip.SetUniqueId(uniqueId);
            Insert(clip, index);
            return true;
        }

        /// <summary>
        /// The project manager makes the clip, of a copy of the project item (an ID of its own).
        /// </summary>
        public bool AddProjectItemToPlaylist(ProjectPlaylistItem item, int index = -1)
        {
            Insert((PlaylistClip)ServiceLocator.GetService<IProjectManager>().CreatePlaylistItem(item, true), index);
            return true;
        }

        public void AddNewPlacaholder()
        {
            AddPlaceholder("Placeholder", TimeCode.Zero);
        }

        public bool AddPlaceholder(string name, TimeCode duration)
        {
            Insert(new PlaylistClip(null, duration, name), -1);
            return true;
        }

        public void AddNewNoteItem()
        {
            AddNoteItem(string.Empty);
        }

        public bool AddNoteItem(string text, int index = -1)
        {
            return AddNoteItemInternal(text, index);
        }

        public bool AddNoteItemInternal(string text, int index = -1, string uniqueId = null)
        {
            return false;
        }

        public bool RemoveItem(int index)
        {
            if (index < 0 || index >= Clips.Count)
                return false;
            Clips[index].Dispose();
            Clips.RemoveAt(index);
            SelectedItems.Remove(SelectedItems.FirstOrDefault(item => !Clips.Contains(item as PlaylistClip)));
            Changed();
            return true;
        }

        public bool RemoveItem(string id)
        {
            return RemoveItemInternal(id);
        }

        public bool RemoveItemInternal(string id)
        {
            return RemoveItem(Clips.FindIndex(clip => clip.ID == id));
        }

        public bool RemoveItemInternalUniqueId(string uniqueId)
        {
            return RemoveItem(Clips.FindIndex(clip => uniqueId != null && clip.UniquieId == uniqueId));
        }

        public void RemoveSelectedItems()
        {
            foreach (var item in SelectedItems.ToList())
                RemoveItemInternal(item.ID);
        }

        public void ClearPlaylist(bool confirm)
        {
            ClearPlaylistInternal(confirm);
        }

        /// <summary>
        /// With confirm, only when the user answers yes.
        /// </summary>
        public void ClearPlaylistInternal(bool confirm)
        {
            if (confirm)
            {
                // The message window's first button and its Right key answer Yes.
                var answer = ServiceLocator.GetService<IShellServices>().GetMessageBox().Show("Clear the playlist?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (answer != DialogResult.OK && answer != DialogResult.Yes)
                    return;
            }
            foreach (var clip in Clips)
                clip.Dispose();
            Clips.Clear();
            SelectedItems.Clear();
            Changed();
        }

        public void CopySelectedItems()
        {
            copiedItems = SelectedItems.Select(item => item.Clone(true)).ToList();
        }

        /// <summary>
        /// Copies of the copied items go after the selection, or at the end.
        /// </summary>
        public void PasteSelectedItems()
        {
            int index = SelectedIndex < 0 ? Clips.Count : SelectedIndex + 1;
            foreach (PlaylistClip item in copiedItems)
            {
                var copy = (PlaylistClip)item.Clone(true);
                copy.ID = Guid.NewGuid().ToString();
                Clips.Insert(index++, copy);
            }
            Changed();
        }

        public void ShowInFolder()
        {
            if (SelectedIndex >= 0 && Clips[SelectedIndex].SourcePath != null)
                ServiceLocator.GetService<IShellServices>().ShowInFolder(Clips[SelectedIndex].SourcePath);
        }

        public void RenameItem()
        {
            if (PlaylistView != null)
                PlaylistView.RenameSelectedItem();
        }

        /// <summary>
        /// Only a note item has a note to edit, and the playlist holds none.
        /// </summary>
        public void EditNote()
        {
        }

        public void MoveItemUp()
        {
            int index = SelectedIndex;
            MoveItem(index, index - 1);
        }

        public void MoveItemDown()
        {
            int index = SelectedIndex;
            MoveItem(index, index + 1);
        }

        public bool MoveItem(int fromIndex, int toIndex)
        {
            if (fromIndex < 0 || fromIndex >= Clips.Count || toIndex < 0 || toIndex >= Clips.Count)
                return false;
            var clip = Clips[fromIndex];
            Clips.RemoveAt(fromIndex);
            Clips.Insert(toIndex, clip);
            Changed();
            if (PlaylistView != null)
                PlaylistView.SetSelectedIndex(toIndex);
            return true;
        }

        public void MoveItem(IRundownItem item, int toIndex)
        {
            MoveItemInternal(item, toIndex);
        }

        public void MoveItemInternal(IRundownItem item, int toIndex)
        {
            MoveItem(Clips.IndexOf(item as PlaylistClip), toIndex);
        }

        public void CueItem()
        {
            if (SelectedIndex >= 0)
                playbackController.Cue(SelectedIndex);
        }

        /// <summary>
        /// Unloads the cued item from the program output unless it is playing.
        /// </summary>
        public void UncueCuedItem()
        {
            if (playbackController.PlaylistState != PlayerState.Playing)
                playbackController.GetPlaybackEngine().Close();
        }

        /// <summary>
        /// The selected item goes on the program output, playing on when it was playing.
        /// </summary>
        public void JumpToSelectedItem()
        {
            bool playing = playbackController.PlaylistState == PlayerState.Playing;
            if (SelectedIndex >= 0 && playbackController.Cue(SelectedIndex) && playing)
                playbackController.Play();
        }

        /// <summary>
        /// The selected item goes to the preview, where its cue points are edited.
        /// </summary>
        public void EditSelectedItem()
        {
            if (SelectedIndex >= 0)
                playbackController.PreviewedMediaItem = Clips[SelectedIndex];
        }

        public bool SetPlaceHolderSourcePath(PlaylistClip clip, string sourcePath)
        {
            if (!string.IsNullOrEmpty(clip.SourcePath))
                return false;
            clip.SourcePath = sourcePath;
            Changed();
            return true;
        }

        private void Insert(PlaylistClip clip, int index)
        {
            Clips.Insert(index < 0 || index > Clips.Count ? Clips.Count : index, clip);
            Changed();
        }

        private void Changed()
        {
            OnPropertyChanged("Items");
        }
    }
}
