namespace Refactor_Resources {
    /// <summary>
    /// Целевой тип извлечения в ресурс.
    /// </summary>
    public enum ExtractToResourceType {
        /// <summary>
        /// AllInstances extracts every matching string, not only the one at the caret.
        /// </summary>
        SingleInstance,
        AllInstances
    }
} 
