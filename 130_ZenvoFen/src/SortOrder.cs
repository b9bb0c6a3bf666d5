namespace ZenvoFen
{
    /// <summary>
    /// Defines an enumerated type for a type of data used in comparisons for sorting.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Indicates comparisons are done via name.
        /// </summary>
        ByName,
        
        /// <summary>
        /// Indicates comparisons are done via command name.
        /// </summary>
        ByCommand,

        /// <summary>
        /// Indicates comparisons are done via context.
        /// </summary>
        ByContext
    }
}
