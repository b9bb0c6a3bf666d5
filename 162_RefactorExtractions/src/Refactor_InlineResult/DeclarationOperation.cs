namespace Refactor_InlineResult {
    /// <summary>
    /// Операция сопровождения.
    /// </summary>
    public enum DeclarationOperation {
        /// <summary>
        /// What is done with the declaration after inlining the result.
        /// </summary>
        None,
        Inline,
        Delete,
        InlineDelete
    }
} 
