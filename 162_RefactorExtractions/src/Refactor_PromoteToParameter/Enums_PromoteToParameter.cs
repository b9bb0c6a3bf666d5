namespace Refactor_PromoteToParameter {
    /// <summary>
    /// Тип размещения нового параметра метода.
    /// </summary>
    public enum ParamLocation {
        /// <summary>
        /// Single is used when the method has no parameters.
        /// </summary>
        Single,     /* добавление в перегрузку без параметров */
        Start,      /* добавление в начало процедуры */
        Middle,     /* добавление между параметрами процедуры */
        End         /* добавление в конец процедуры */
    }

    /// <summary>
    /// Типы цели рефакторинга.
    /// </summary>
    public enum PromoteToParameterType {
        /// <summary>
        /// None means nothing at the caret can be promoted.
        /// </summary>
        None,
        FieldReference,     /* ссылка на переменную класса */
        LocalDeclaration,   /* объявление локальной переменной */
        PrimitiveExpression /* элементарное выражение */
    }

    /// <summary>
    /// Типы рефакторинга.
    /// </summary>
    public enum RefactoringType {
        /// <summary>
        /// OptionalParam adds the parameter with a default value.
        /// </summary>
        Usial,
        VSWrapper,
        OptionalParam
    }
} 
