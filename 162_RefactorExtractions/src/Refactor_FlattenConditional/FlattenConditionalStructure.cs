namespace Refactor_FlattenConditional {
    /// <summary>
    /// Режим структурного упрощения условия.
    /// </summary>
    public enum FlattenConditionalStructure {
        /// <summary>
        /// None means no simplification applies at the caret.
        /// </summary>
        None,
        ReplaceConditional,
        RemoveElse,
        ReverseConditionalAndRemoveElse,
        RemoveCondition
    }
} 
