namespace Refactor_EncapsulateMember {
    /// <summary>
    /// Позиция створения именеи поля по умолчанию.
    /// </summary>
    internal enum FieldNamePosition {
        /// <summary>
        /// Whether the generated field-name affix goes at the start or end.
        /// </summary>
        Begin,
        End
    }
} 
