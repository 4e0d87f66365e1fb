using System;
using System.Collections.Generic;
using System.ComponentModel;
using Elnenor.Player.UI.ViewModels;
using Records;
using Items;
using Grid.View;

namespace Elnenor.Player.Services
{
	/// <summary>
	/// Playlist view model; many edits come as a public method paired with an Internal variant
	/// taking the same arguments.
	/// </summary>
	internal interface IPlaylistViewModel : INotifyPropertyChanged
	{
		event EventHandler PreviewTCModeChanged;

		event EventHandler SelectedItemsChanged;

		IGridView PlaylistView { get; set; }

		IList<IRundownItem> SelectedItems { get; set; }

		bool EnableVideo { get; set; }

		bool EnableAudio { get; set; }

		int VolumeLevel { get; set; }

		PreviewTCMode PreviewTCMode { get; set; }

		/// <summary>
		/// The playlist the view shows and the Player plays, with its current item.
		/// </summary>
		global::Data.PlaybackController PlaylistManager { get; }

		/// <summary>
		/// Tells the state of the playlist's playout.
		/// </summary>
		global::Data.PlaybackController PlayerStateManager { get; }

		/// <summary>
		/// The index of the playlist's current item, -1 before one is cued.
		/// </summary>
		int CurrentMediaIndex { get; }

		/// <summary>
		/// Whether the current item keeps its pitch when played at another speed.
		/// </summary>
		bool CurrentMediaPitchShift { get; set; }

		void AddNewItem();

		/// <summary>
		/// An index of -1 is the default position; the return value reports whether the file was
		/// added.
		/// </summary>
		bool AddFile(string filePath, string name = null, int index = -1, string uniqueId = null);

		bool AddFileInternal(string filePath, string name = null, int index = -1, string uniqueId = null);

		bool AddProjectItemToPlaylist(Elnenor.Player.Project.ProjectPlaylistItem item, int index = -1);

		void AddNewPlacaholder();

		bool AddPlaceholder(string name, Elnenor.Player.TimeCode duration);

		void AddNewNoteItem();

		bool AddNoteItem(string text, int index = -1);

		bool AddNoteItemInternal(string text, int index = -1, string uniqueId = null);

		/// <summary>
		/// Items can be removed by position or by id; the uniqueId variant matches a separate
		/// identifier.
		/// </summary>
		bool RemoveItem(int index);

		bool RemoveItem(string id);

		bool RemoveItemInternal(string id);

		bool RemoveItemInternalUniqueId(string uniqueId);

		void RemoveSelectedItems();

		/// <summary>
		/// The confirm flag chooses whether the user is asked before the playlist is emptied.
		/// </summary>
		void ClearPlaylist(bool confirm);

		void ClearPlaylistInternal(bool confirm);

		void CopySelectedItems();

		void PasteSelectedItems();

		void ShowInFolder();

		void RenameItem();

		void EditNote();

		void MoveItemUp();

		void MoveItemDown();

		/// <summary>
		/// The int overload reports success; the item overload returns nothing.
		/// </summary>
		bool MoveItem(int fromIndex, int toIndex);

		void MoveItem(IRundownItem item, int toIndex);

		void MoveItemInternal(IRundownItem item, int toIndex);

		void CueItem();

		void UncueCuedItem();

		void JumpToSelectedItem();

		void EditSelectedItem();

		bool SetPlaceHolderSourcePath(PlaylistClip clip, string sourcePath);
	}
}
