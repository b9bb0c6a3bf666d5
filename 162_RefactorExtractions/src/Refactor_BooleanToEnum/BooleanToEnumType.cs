namespace Refactor_BooleanToEnum {
    /// <summary>
    /// Тип цели рефакторинга.
    /// </summary>
    public enum BooleanToEnumType {
        /// <summary>
        /// None means the caret is on neither a parameter nor a return type.
        /// </summary>
        None,
        Parameter,
        ReturnType
    }
} 
