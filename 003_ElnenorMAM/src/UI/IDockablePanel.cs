/*
 * A dockable panel with a fixed ID and name, a settable title and visibility, and change
 * notification.
 */
using System.ComponentModel;

namespace Elnenor.MAM.UI
{
    public interface IDockablePanel : INotifyPropertyChanged
    {

        string ID { get; }

        string Name { get; }

        string Title { get; set; }

        bool IsVisible { get; set; }

    }
}
