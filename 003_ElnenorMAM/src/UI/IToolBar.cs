/*
 * A toolbar with an ID, settable text, read-only visibility and an item list; items are added at
 * an optional index that defaults to -1 and removed by item or by ID.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Elnenor.MAM.UI
{
    public interface IToolBar : INotifyPropertyChanged
    {

        string Id { get; }


        string Text { get; set; }

        bool IsVisible { get; }

        IList<IToolBarItem> Items { get; }

        void AddItem(IToolBarItem item, int index = -1);
        void RemoveItem(IToolBarItem item);
        void RemoveItem(string id);


    }
}
