using System.ComponentModel;
using Items;

namespace Commands
{
    /// <summary>
    /// Represents a source of the selected playlist clip.
    /// </summary>
    internal interface ISelectionSource : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the selected item.
        /// </summary>
        PlaylistClip SelectedItem { get; }
    }
}
