namespace Refactor_SortSelection {
    /// <summary>
    /// Режим сортировки.
    /// </summary>
    public enum SelectedElementsSortMode {
        /// <summary>
        /// Key used to order the selected elements.
        /// </summary>
        Alphabetically,
        ByLength
    }
} 
