namespace ObservableCollections
{
    /// <summary>
    /// A sort applied to an ObservableList.
    /// </summary>
    internal class SortState<T>
    {
    }
}
