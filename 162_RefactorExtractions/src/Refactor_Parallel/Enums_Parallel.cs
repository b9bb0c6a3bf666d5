namespace Refactor_Parallel {
    /// <summary>
    /// Ключевые слова циклов.
    /// </summary>
    public enum LoopKeyword {
        /// <summary>
        /// Loop control keywords that affect conversion to a parallel form.
        /// </summary>
        Break,
        Continue,
        YieldReturn,
        YieldBreak,
        Return
    }

    /// <summary>
    /// Тип делегата для параметра метода.
    /// </summary>
    public enum MethodAsParameterType {
        /// <summary>
        /// Whether a method is passed through a delegate or referenced directly.
        /// </summary>
        UseDelegateAlways,
        UseDelegateWhenNeeded,
        UseMethodReference
    }

    /// <summary>
    /// Режимы разделения.
    /// </summary>
    public enum ModeParallel {
        /// <summary>
        /// None means no parallel conversion applies.
        /// </summary>
        AsParallel,
        For,
        ForEach,
        None
    }

    /// <summary>
    /// Режимы отображения выбора целей.
    /// </summary>
    public enum ShowWaitTargetPicker {
        /// <summary>
        /// NotShowWhenOneLocation skips the picker when there is only one target.
        /// </summary>
        AlwaysShow,
        NeverShow,
        NotShowWhenOneLocation
    }
} 
