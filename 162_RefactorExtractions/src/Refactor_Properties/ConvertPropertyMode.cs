namespace Refactor_Properties {
    /// <summary>
    /// Тип цели рефакторинга изменения свойств.
    /// </summary>
    public enum ConvertPropertyMode {
        /// <summary>
        /// Multiple converts several properties at once.
        /// </summary>
        Single,
        Multiple
    }
} 
