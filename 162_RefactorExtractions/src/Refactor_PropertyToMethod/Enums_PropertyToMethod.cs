namespace Refactor_PropertyToMethod {
    /// <summary>
    /// Тип активного элемента.
    /// </summary>
    public enum ActiveElementType {
        /// <summary>
        /// Invalid means the caret is not on a property or accessor.
        /// </summary>
        Invalid,
        Setter,
        Getter,
        Property
    }

    /// <summary>
    /// Тип видимости методов.
    /// </summary>
    public enum MethodVisibility {
        /// <summary>
        /// UseSourceVisibility copies the visibility of the original property.
        /// </summary>
        None,
        Private,
        Public,
        Internal,
        Protected,
        ProtectedInternal,
        UseSourceVisibility
    }

    /// <summary>
    /// Тип операции.
    /// </summary>
    public enum PropertyOperation {
        /// <summary>
        /// None means no conversion applies.
        /// </summary>
        None,
        ConvertSetter,
        ConvertGetter,
        ConvertProperty
    }
} 
