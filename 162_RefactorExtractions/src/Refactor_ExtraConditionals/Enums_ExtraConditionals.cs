namespace Refactor_ExtraConditionals {
    /// <summary>
    /// Тип разъединения выражения.
    /// </summary>
    public enum BreakConditionalType {
        /// <summary>
        /// Break all parts of the expression or only the one at the caret.
        /// </summary>
        BreakEverything,
        BreakCurrentOnly
    }

    /// <summary>
    /// Тип разбиения условного выражения.
    /// </summary>
    public enum SplitConditionalMode {
        /// <summary>
        /// None means the conditional cannot be split.
        /// </summary>
        None,
        BreakApart,
        Split
    }
} 
