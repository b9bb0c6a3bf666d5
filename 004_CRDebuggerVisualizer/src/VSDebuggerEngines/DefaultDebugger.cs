/*
 * Fallback engine returned for unmatched languages. It has no code generator, never treats a value
 * as null and exposes no exception variable. Of its flags, only call-stack unwinding on catch is
 * true.
 */
namespace CR_DebuggerVisualizer.VSDebuggerEngines
{
    internal class DefaultDebugger : IVSDebuggerEngine
    {
        /// <summary>
        /// Callers get null here rather than a generator and must check for it.
        /// </summary>
        public ICodeGenerator CodeGenerator => null;
        public string Language => string.Empty;
        public bool IsNullValue(string value) => false;
        public bool SupportsExceptionVariable { get; } = false;
        public string ExceptionVariableName { get; } = string.Empty;
        public bool SupportsNestedExceptionVariable { get; } = false;
        public bool UnwindsCallStackOnCatch { get; } = true;
        public bool SupportsSideEffectsEvaluationFlag { get; } = false;
        public bool SupportsEvaluationOfAnonymousMethods { get; } = false;
        public bool SupportsEvaluationOfAwaitExpressions { get; } = false;
        public bool SupportsEvaluationOfObjectInitializers { get; } = false;

        public bool SupportsGlobalQualifier { get; } = false;
    }
}
