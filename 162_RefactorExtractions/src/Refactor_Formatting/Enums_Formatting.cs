namespace Refactor_Formatting {
    /// <summary>
    /// Операция разворачивания/сворачивания.
    /// </summary>
    public enum AccessorOperation {
        /// <summary>
        /// Whether accessors are collapsed or expanded.
        /// </summary>
        Collapse,
        Expand
    }

    /// <summary>
    /// Типы списков.
    /// </summary>
    public enum AccessorsList {
        /// <summary>
        /// Both means the getter and the setter are affected.
        /// </summary>
        None,
        Getter,
        Setter,
        Both
    }
} 
