namespace Refactor_ConvertTypes {
    /// <summary>
    /// Типы перечислимых значений.
    /// </summary>
    public enum ConvertToEnum {
        /// <summary>
        /// Target of conversion: language keyword type or framework type name.
        /// </summary>
        BuiltInType,
        SystemType
    }
} 
