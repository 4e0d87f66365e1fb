using System.ComponentModel;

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
        /// Add and remove calls should be paired for the same state object.
        /// </summary>
        public void AddSortState(SortState<T> state)
        {
        }

        public void RemoveSortState(SortState<T> state)
        {
        }

        /// <summary>
        /// Handlers added here should be removed through RemoveListChangedHandler so the list holds
        /// no stale references.
        /// </summary>
        public void AddListChangedHandler(System.EventHandler handler)
        {
        }

        public void RemoveListChangedHandler(System.EventHandler handler)
        {
        }

        public ObservableList()
        {
        }

        public bool Remove(T item) => true;

        public void ClearAndNotify()
        {
        }

        public void NotifyIndexChanged(int index)
        {
        }

        public void Append(T item)
        {
        }

        /// <summary>
        /// Inserts by position under the current sort, unlike Append, which adds at the end.
        /// </summary>
        public void AddSorted(T item)
        {
        }

        public void MoveItem(int oldIndex, int newIndex)
        {
        }
    }
}
