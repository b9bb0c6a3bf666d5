namespace Refactor_Temps.SplitTemporaryVariable {
    /// <summary>
    /// Тип размещения инициализации переменной.
    /// </summary>
    public enum InitializeMode {
        /// <summary>
        /// Where the new variable gets its initial value, if any.
        /// </summary>
        DoNotInitialize,
        ByAssignment,
        ByDeclaration
    }
} 
