namespace Refactor_NullCoalescingOperation {
    /// <summary>
    /// Тип ссылочного типа.
    /// </summary>
    public enum RefType {
        /// <summary>
        /// Undefined means the kind of type could not be determined.
        /// </summary>
        Undefined,
        Nullable,
        Simple
    }

    /// <summary>
    /// Допустимое выражение.
    /// </summary>
    public enum ValidExpression {
        /// <summary>
        /// Which operand of the expression can be used.
        /// </summary>
        None,
        Left,
        Right
    }
} 
