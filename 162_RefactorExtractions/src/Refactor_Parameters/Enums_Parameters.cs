namespace Refactor_Parameters {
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

    /// <summary>
    /// Расположения, в которых может быть использовано курсорное определение.
    /// </summary>
    public enum CaretAvailabilityLocation {
        /// <summary>
        /// Undefined means the caret lies outside any supported location.
        /// </summary>
        FirstKeyword,
        ReturnType,
        MemberName,
        Parameter,
        Argument,
        MemberReferenceName,
        Undefined
    }

    /// <summary>
    /// Положение.
    /// </summary>
    public enum ElementPosition {
        /// <summary>
        /// Single means there is no neighbouring element on either side.
        /// </summary>
        Single,
        Left,
        Right
    }

    /// <summary>
    /// Расположение.
    /// </summary>
    public enum ParameterLocation {
        /// <summary>
        /// Where a new parameter goes in the list.
        /// </summary>
        Start,
        End
    }
} 
