namespace Refactor_SplitCallParameters {
    /// <summary>
    /// Типы выравнивания перечня параметров.
    /// </summary>
    public enum ParameterAlignment {
        /// <summary>
        /// Whether wrapped parameters line up with the method name or the first parameter.
        /// </summary>
        WithMethod,
        WithParam,
        /// <summary>Wrapped parameters indented one tab from the call's start (not lined up with the first parameter): WithMethod.</summary>
        BlockIndentation = WithMethod
    }

    /// <summary>
    /// Типы списков параметров.
    /// </summary>
    internal enum ParametersType {
        /// <summary>
        /// Kind of list being split across lines.
        /// </summary>
        FormalParameters,
        FormalArguments,
        ObjectInitializer
    }
} 
