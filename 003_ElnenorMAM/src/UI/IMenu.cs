/*
 * A menu of items, each added at an optional index that defaults to -1 and removed by item or by
 * ID.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.UI
{
    public interface IMenu
    {
        IList<IMenuItem> Items { get; }

        void AddItem(IMenuItem item, int index = -1);

        void RemoveItem(IMenuItem item);
        void RemoveItem(string id);
    }
}
