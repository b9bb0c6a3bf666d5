namespace Refactor_Extractions {
    /// <summary>
    /// Тип цели рефакторинга.
    /// </summary>
    public enum ExtractionType {
        /// <summary>
        /// Method returns nothing; Function returns a value.
        /// </summary>
        Method,
        Function
    }

    /// <summary>
    /// Тип операции вставки перевода строки.
    /// </summary>
    public enum InsertNewLine {
        /// <summary>
        /// Where blank lines are placed around the inserted code.
        /// </summary>
        None,
        Before,
        After,
        BeforeAndAfter
    }

    /// <summary>
    /// Тип передачи параметра метода.
    /// </summary>
    public enum ParamDirection {
        /// <summary>
        /// Return means the value comes back as the method result instead of a parameter.
        /// </summary>
        In,
        Out,
        Ref,
        Return
    }

    /// <summary>
    /// Возможные типы возврата значений.
    /// </summary>
    public enum ReturnParam {
        /// <summary>
        /// Which out value becomes the return value when several qualify.
        /// </summary>
        FirstOut,
        LastOut,
        FirstAssignOut,
        LastAssignOut
    }

    /// <summary>
    /// Тип размещения объявления.
    /// </summary>
    public enum VariablePosition {
        /// <summary>
        /// UsePicker lets the user choose where the declaration goes.
        /// </summary>
        NearFirstUse,
        TopOfCurrentBlock,
        UsePicker
    }
} 
