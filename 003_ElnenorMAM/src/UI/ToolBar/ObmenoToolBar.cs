/*
 * Toolbar that keeps its items in a private list and exposes them through Items as a read-only
 * view of that same list. Callers change the contents only through AddItem and RemoveItem, and
 * Items always shows the current contents. None of these changes raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Elnenor.MAM.UI.ToolBar
{
    public class ObmenoToolBar : IToolBar, INotifyPropertyChanged
    {
        #region Values
        private List<IToolBarItem> m_Items;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Ctor
        public ObmenoToolBar()
        {
            m_Items = new List<IToolBarItem>();
            // AsReadOnly wraps the list without copying it, so later additions and removals show
            // through Items.
            Items = m_Items.AsReadOnly();
        }
        #endregion
        #region IToolBar Members
        public string Id { get; protected set; }
        public string Text { get; set; }
        public bool IsVisible { get; private set; }

        public IList<IToolBarItem> Items { get; private set; }

        /// <summary>
        /// The default -1, or any negative index, appends. A non-negative index inserts at that
        /// position and shifts later items. An index greater than the item count makes List.Insert
        /// throw.
        /// </summary>
        public void AddItem(IToolBarItem item, int index = -1)
        {
            if(index > -1)
            {
                m_Items.Insert(index, item);
                return;
            }
            m_Items.Add(item);
        }
        public void RemoveItem(IToolBarItem item)
        {
            m_Items.Remove(item);
        }
        /// <summary>
        /// Removes only the first item whose Id matches. If none matches, nothing happens.
        /// </summary>
        public void RemoveItem(string id)
        {
            IToolBarItem item = m_Items.FirstOrDefault(x => x.Id == id);
            if(item != null)
            {
                RemoveItem(item);
            }
        }
        #endregion
    }
}
