namespace Refactor_ReorderParams {
    /// <summary>
    /// Основные направления перемещения.
    /// </summary>
    public enum AnimationDirection {
        /// <summary>
        /// The values are signed steps, so multiplying by the direction gives the sign of the
        /// motion.
        /// </summary>
        Top = -1,
        Bottom = 1
    }

    /// <summary>
    /// Тип пути анимации.
    /// </summary>
    public enum AnimationPathType {
        /// <summary>
        /// Shape of the path followed by the animation.
        /// </summary>
        Line,
        Rectangle
    }

    /// <summary>
    /// Режимы обработки событий.
    /// </summary>
    public enum EventShiftMode {
        /// <summary>
        /// Which editor events are handled while parameters move.
        /// </summary>
        None,
        AllEvents,
        onlyPasteEvents,
        onlyRemoveEvents
    }

    /// <summary>
    /// Режим восстановления ссылок на переменные.
    /// </summary>
    public enum LinkRestoreMode {
        /// <summary>
        /// Whether references to variables are relinked or only refreshed after moving.
        /// </summary>
        None,
        ChangeLinks,
        RefreshLinks
    }

    /// <summary>
    /// Приоритет перемещения.
    /// </summary>
    public enum PathPriority {
        /// <summary>
        /// Values start at 1, so 0 is not a valid priority.
        /// </summary>
        Low = 1,
        Medium,
        High
    }

    /// <summary>
    /// Операции с возвращаемым типом параметров.
    /// </summary>
    public enum ReturnParamOperation {
        /// <summary>
        /// Kind of change made to the set of return parameters.
        /// </summary>
        None,
        TakeParameter,
        PutParameter,
        ChangeParameters,
        InnerChanging
    }

    /// <summary>
    /// Типы выражений.
    /// </summary>
    public enum StatementType {
        /// <summary>
        /// Kind of statement that holds the parameter value.
        /// </summary>
        Variable,
        InitializedVariable,
        Assignment
    }
} 
