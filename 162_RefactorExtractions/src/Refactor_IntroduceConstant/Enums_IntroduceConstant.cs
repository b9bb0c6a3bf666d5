namespace Refactor_IntroduceConstant {
    /// <summary>
    /// Допустимые размещения константы в коде C++.
    /// </summary>
    public enum CPPConstantLocation {
        /// <summary>
        /// None means no placement has been chosen.
        /// </summary>
        None,
        Class,
        Global,
        Macro
    }

    /// <summary>
    /// Типы создаваемых констант.
    /// </summary>
    public enum IntroduceConstantType {
        /// <summary>
        /// Local creates a constant in the method; Usial creates it at member level.
        /// </summary>
        Local,
        Usial
    }
} 
