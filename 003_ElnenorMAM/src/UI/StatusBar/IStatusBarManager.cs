/*
 * Keeps status bar items, each added at an optional index that defaults to -1 and removed by item
 * or by ID.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.UI.StatusBar
{
    public interface IStatusBarManager
    {
        IList<IStatusBarItem> Items { get; }

        void AddItem(IStatusBarItem item, int index = -1);

        void RemoveItem(IStatusBarItem item);
        void RemoveItem(string id);
    }
}
