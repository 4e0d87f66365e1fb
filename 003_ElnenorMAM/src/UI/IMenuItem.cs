/*
 * A menu entry with an ID, text, tooltip, icon and check, enable and visible flags; it is tied to
 * an operation by name and by object, and carries a list of sub items beside an IsGroup flag.
 */
using Elnenor.MAM.Operations;
using System.Collections.Generic;
using System.ComponentModel;


namespace Elnenor.MAM.UI
{
    public interface IMenuItem
        : INotifyPropertyChanged
    {
        string Id { get; }

        string Text { get; set; }
        string ToolTipText { get; set; }
        object Icon { get; set; }

        bool IsChecked { get; set; }

        bool IsEnabled { get; set; }

        bool IsVisible { get; set; }


        bool IsGroup { get; }

        string OperationName { get; }

        IOperation Operation { get; }

        IList<IMenuItem> SubItems { get; }

        void AddItem(IMenuItem item);
        void RemoveItem(IMenuItem item);

    }
}
