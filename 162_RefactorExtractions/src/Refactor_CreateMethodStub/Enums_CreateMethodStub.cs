namespace Refactor_CreateMethodStub {
    /// <summary>
    /// Объекты для последующего объявления.
    /// </summary>
    public enum DeclareObject {
        /// <summary>
        /// Kind of declaration the stub generator creates for an undeclared name.
        /// </summary>
        Local,
        Field,
        Method,
        MethodConstructor,
        MethodDelegate,
        Delegate,
        Property,
        Setter,
        Getter,
        Class,
        Struct,
        Interface,
        Type
    }

    /// <summary>
    /// Позиции для вставки метода.
    /// </summary>
    public enum MemberPosition {
        /// <summary>
        /// UsePicker lets the user choose the insertion point interactively.
        /// </summary>
        TopOfType,
        BelowSource,
        UsePicker
    }
} 
