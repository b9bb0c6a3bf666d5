namespace Refactor_ComplexityMetrics {
    /// <summary>
    /// Типы сортировок.
    /// </summary>
    public enum SortOption {
        /// <summary>
        /// Order in which measured members are listed.
        /// </summary>
        ByComplexity,
        ByName,
        ByLineNumber
    }
} 
