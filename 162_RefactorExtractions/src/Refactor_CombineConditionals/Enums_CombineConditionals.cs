namespace Refactor_CombineConditionals {
    /// <summary>
    /// Типы поиска перегрузок.
    /// </summary>
    public enum CombineConditionalsStructure {
        /// <summary>
        /// None means no combinable conditional structure was found.
        /// </summary>
        None,
        CombineConditionals,
        ConsolidateConditionals
    }

    /// <summary>
    /// Направление обнаружения последовательностей.
    /// </summary>
    public enum SearchDirection {
        /// <summary>
        /// Direction in which neighbouring conditionals are scanned.
        /// </summary>
        Up,
        Down
    }
} 
