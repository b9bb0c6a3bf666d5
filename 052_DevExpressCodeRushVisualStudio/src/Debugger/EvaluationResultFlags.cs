using System;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    /// <summary>
    /// Bit flags that can be combined. A result may be IsNull and HasSideEffects at once, for
    /// example; None means no flag is set.
    /// </summary>
    [Flags()]
    enum EvaluationResultFlags
    {
        None = 0,
        IsBooleanFalse   /* Evaluation results in a boolean false value */ = 0x0000001,
        IsBooleanTrue    /* Evaluation results in a boolean true value */  = 0x0000002,
        IsNull                                               = 0x0000004,
        IsError                                              = 0x0000008,
        HasSideEffects                                       = 0x0000010,
        ThrewException                                       = 0x0000020,
        IsOutOfScope                                         = 0x0000040,
        IsEvaluationEngineError                              = 0x0000080,
    }
}
