namespace Refactor_MethodToProperty {
    /// <summary>
    /// Типы операций с раширением макроса.
    /// </summary>
    public enum ExpansionHandling {
        /// <summary>
        /// Adjustments made to generated text before expansion.
        /// </summary>
        None,
        AddTerminator,
        TrimStart
    }

    /// <summary>
    /// Типы операций в рефакторинге.
    /// </summary>
    public enum RefactoringMode {
        /// <summary>
        /// ChangingMethodCalls marks that call sites are being rewritten.
        /// </summary>
        None,
        ChangingMethodCalls
    }

    /// <summary>
    /// Типы операций трансформации.
    /// </summary>
    public enum TransformMode {
        /// <summary>
        /// None means the member cannot be transformed.
        /// </summary>
        None,
        TransformToGetter,
        TransformToSetter,
        TransformToProperty
    }
} 
