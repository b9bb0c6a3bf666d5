/*
 * Defines the kinds of debugger event and the output interfaces that record them. IDebuggerOutput
 * extends IEvaluationOutput, so one writer takes both kinds of record. It takes debugger events,
 * with free-form attribute text and an optional guid. It also takes each stage of an expression
 * evaluation: the attempt, then either a result with type, value and attributes, or an error.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{

    /// <summary>
    /// Members have no explicit values and are numbered from zero in declaration order, so
    /// inserting a member shifts the value of every later one.
    /// </summary>
    public enum DebugEvent
    {
        ActivateDocument,
        AttachComplete,
        BeforeSymbolSearch,
        BreakEvent,
        BreakpointBound,
        BreakpointError,
        BreakpointEvent,
        BreakpointUnbound,
        CanStop,
        CurrentThreadChanged,
        Custom,
        DocumentText,
        EngineCreate,
        EntryPoint,
        Error,
        Event,
        Exception,
        ExpressionDirty,
        ExpressionEvaluationComplete,
        FindSymbol,
        FuncEvalAborted,
        InterceptExceptionComplete,
        LoadComplete,
        Message,
        ModuleLoad,
        NoSymbols,
        OutputString,
        Port,
        ProcessCreate,
        ProcessDestroy,
        ProgramCreate,
        ProgramDestroy,
        ProgramDestroyFlags,
        ProgramNameChanged,
        PropertyCreate,
        PropertyDestroy,
        ReturnValue,
        SessionCreate,
        SessionDestroy,
        SettingsCallback,
        StepComplete,
        StopComplete,
        SymbolSearch,
        ThreadCreate,
        ThreadDestroy,
        ThreadNameChanged,
        StatementChanged,
        ProcessContinue,
        Unknown,
        EnterBreakMode,
        ExitBreakMode
    }

    public interface IDebuggerOutput : IEvaluationOutput
    {
        void WriteDebuggerEvent(DebugEvent eventType, string attributes);
        void WriteDebuggerEvent(DebugEvent eventType, string attributes, Guid guid);
    }

    public interface IEvaluationOutput
    {
        /// <summary>
        /// All three methods take the evaluated source code text, which is what ties an attempt to
        /// its result or error.
        /// </summary>
        void WriteEvaluationAttempt(string code);
        void WriteEvaluationResult(string code, string evaluatedType, string evaluatedValue, string evaluatedAttributes);
        void WriteEvaluationError(string code);
    }
}
