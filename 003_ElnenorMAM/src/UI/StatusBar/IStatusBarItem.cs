/*
 * A status bar entry with a fixed ID, settable text and icon, and change notification.
 */
using System.ComponentModel;

namespace Elnenor.MAM.UI.StatusBar
{
    public interface IStatusBarItem : INotifyPropertyChanged
    {
        string Id { get; }

        string Text { get; set; }

        object Icon { get; set; }
    }
}
