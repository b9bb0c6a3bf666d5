namespace Refactor_ConvertNullableTypes {
    /// <summary>
    /// Тип преобразуемого объявления.
    /// </summary>
    public enum ConvertNullableTypes {
        /// <summary>
        /// Full is the spelled-out nullable form, Short the abbreviated one.
        /// </summary>
        Full,
        Short
    }
} 
