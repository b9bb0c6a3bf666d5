namespace Refactor_VBPropertyCollapse {
    /// <summary>
    /// Возвращаемые функцией значения.
    /// </summary>
    public enum ExpandActivePropertyResult {
        /// <summary>
        /// OnEdge means the caret was at an edge and the property was not processed.
        /// </summary>
        OnEdge,
        ProcessedNormally
    }
} 
