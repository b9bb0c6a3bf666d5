namespace Refactor_OptimizeUsings {
    /// <summary>
    /// Режим сортировки объединений пространств имен.
    /// </summary>
    public enum NamespaceReferencesSortMode {
        /// <summary>
        /// None keeps the existing order of namespace references.
        /// </summary>
        None,
        ByAlphabet,
        ByLength
    }

    /// <summary>
    /// Типы удаления типов.
    /// </summary>
    public enum RemoveTypeMethod {
        /// <summary>
        /// Scope applies removal within a chosen range instead of a single type.
        /// </summary>
        OnlyCurrent,
        Automatic,
        Manual,
        Scope
    }
} 
