namespace Grid.View
{
    /// <summary>
    /// Represents a grid view.
    /// </summary>
    internal interface IGridView
    {
        /// <summary>
        /// Selects the row at the specified index.
        /// </summary>
        void SetSelectedIndex(int index);
        /// <summary>
        /// Renames the currently selected item in the grid.
        /// </summary>
        void RenameSelectedItem();
        /// <summary>
        /// Requests a redraw of the grid.
        /// </summary>
        void InvalidateGrid();
    }
}
