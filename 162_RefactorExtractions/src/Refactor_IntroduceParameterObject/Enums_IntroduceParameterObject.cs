namespace Refactor_IntroduceParameterObject {
    /// <summary>
    /// Режим построения вложенного параметрического объекта.
    /// </summary>
    public enum NestParameterObject {
        /// <summary>
        /// AccordingVisibility nests the parameter type only when its visibility allows it.
        /// </summary>
        Always,
        AccordingVisibility
    }

    /// <summary>
    /// Уровни видимости сформированного типа параметров.
    /// </summary>
    public enum ParameterObjectAccess {
        /// <summary>
        /// Access level given to the generated parameter type.
        /// </summary>
        Private,
        Public
    }

    /// <summary>
    /// Тип параметрического объекта.
    /// </summary>
    public enum ParameterObjectType {
        /// <summary>
        /// Whether the parameter object is generated as a class or a struct.
        /// </summary>
        Class,
        Struct
    }

    /// <summary>
    /// Типы целевых объектов.
    /// </summary>
    public enum TargetObjectType {
        /// <summary>
        /// Point and Size target existing coordinate and size types instead of a new type.
        /// </summary>
        Simple,     /* простой объект */
        Tuple,      /* подобие кортежа */
        Point,      /* точка */
        Size        /* размеры */
    }

    /// <summary>
    /// Типы целевых перегрузок.
    /// </summary>
    public enum TargetOverloadType {
        /// <summary>
        /// Platform type families offered for generated overloads.
        /// </summary>
        WinInteger,     /* типы Windows, целые числа */
        WinFloat,       /* типы Windows, дробные числа */
        WPF,            /* типы WPF */
        Wpf = WPF       /* the WPF types, as the analysis names them */
    }
} 
