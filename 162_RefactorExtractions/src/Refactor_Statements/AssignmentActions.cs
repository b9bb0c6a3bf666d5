namespace Refactor_Statements {
    /// <summary>
    /// Типы действий с выражениями.
    /// </summary>
    public enum AssignmentActions {
        /// <summary>
        /// Compress joins assignments into one; Expand splits them.
        /// </summary>
        Compress,
        Expand
    }
} 
