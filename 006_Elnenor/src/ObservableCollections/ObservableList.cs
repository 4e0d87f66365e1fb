using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ObservableCollections
{
    /// <summary>
    /// Derives from BindingList so bound Windows Forms controls receive list-change notifications.
    /// </summary>
    internal class ObservableList<T> : BindingList<T>
    {
        private bool supportsSorting;
        private object newItemTemplate;
        /// <summary>
        /// Holds the sort applied to the list, used when items are placed in order.
        /// </summary>
        private SortState<T> sortState;
        private System.EventHandler listChanged;

        public bool SupportsSorting() => true;

        private void SetSupportsSorting(bool value)
        {
        }

        public object CreateNewItem() => null;

        private void SetNewItemTemplate(object value)
        {
        }

        /// <summary>
        /// Add and remove calls should be paired for the same state object. Adding a sort puts the
        /// items in its order (items that compare equal keep theirs) and tells the views once.
        /// </summary>
        public void AddSortState(SortState<T> state)
        {
            sortState = state;
            var sorted = Items.OrderBy(item => item, Comparer<T>.Create(state.Compare)).ToList();
            for (int i = 0; i < sorted.Count; i++)
                Items[i] = sorted[i];
            ResetBindings();
        }

        /// <summary>
        /// The items keep their order; later items are appended.
        /// </summary>
        public void RemoveSortState(SortState<T> state)
        {
            if (sortState == state)
                sortState = null;
        }

        /// <summary>
        /// Handlers added here should be removed through RemoveListChangedHandler so the list holds
        /// no stale references. They hear every change the list tells its views.
        /// </summary>
        public void AddListChangedHandler(System.EventHandler handler)
        {
            listChanged += handler;
        }

        public void RemoveListChangedHandler(System.EventHandler handler)
        {
            listChanged -= handler;
        }

        public ObservableList()
        {
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);
            listChanged?.Invoke(this, e);
        }

        public bool Remove(T item) => base.Remove(item);

        public void ClearAndNotify()
        {
            Clear();
        }

        public void NotifyIndexChanged(int index)
        {
            ResetItem(index);
        }

        public void Append(T item)
        {
            Add(item);
        }

        /// <summary>
        /// Inserts by position under the current sort, unlike Append, which adds at the end: after
        /// the items that do not sort after it. Without a sort it is appended.
        /// </summary>
        public void AddSorted(T item)
        {
            int index = 0;
            if (sortState == null)
                index = Count;
            else
                while (index < Count && sortState.Compare(this[index], item) <= 0)
                    index++;
            Insert(index, item);
        }

        /// <summary>
        /// Tells the views one move of the item.
        /// </summary>
        public void MoveItem(int oldIndex, int newIndex)
        {
            T item = Items[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
        }
    }
}
