using System;

namespace ObservableCollections
{
    /// <summary>
    /// A sort applied to an ObservableList: the comparison of two items, ascending or descending.
    /// </summary>
    internal class SortState<T>
    {
        private readonly Comparison<T> comparison;
        private readonly bool descending;

        public SortState(Comparison<T> comparison, bool descending = false)
        {
            this.comparison = comparison;
            this.descending = descending;
        }

        public int Compare(T x, T y)
        {
            return descending ? comparison(y, x) : comparison(x, y);
        }
    }
}
