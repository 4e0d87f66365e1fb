using Items;
using Ui.Windows;

namespace Editors
{
    /// <summary>
    /// Represents a rundown editor view.
    /// </summary>
    internal interface IRundownEditor : IFormWindow
    {
        /// <summary>
        /// Edits the specified item.
        /// </summary>
        /// <param name="item">The <see cref="PlaylistClip"/> to edit.</param>
        void EditItem(PlaylistClip item);

        /// <summary>
        /// Apply active item changes
        /// </summary>
        void ApplyAndExit();

        /// <summary>
        /// Invokes the add as new clip
        /// </summary>
        void ShowAddAsNewClip();
    }
}
