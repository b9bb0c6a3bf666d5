/*
 * Engine settings for the JavaScript language key: a value shown as null counts as null. There is
 * no exception variable, so its name is empty, and only call-stack unwinding on catch is reported
 * as true.
 */
namespace CR_DebuggerVisualizer.VSDebuggerEngines
{
    internal class JavaScriptDebugger : IVSDebuggerEngine
    {
        private ICodeGenerator _CodeGenerator;

        public JavaScriptDebugger()
        {
            // The generator is built once per instance and receives this engine, so it can query
            // these settings.
            _CodeGenerator = new PreRoslynRuntimeCodeGenerator(this);
        }

        public string Language => "JavaScript";
        public bool IsNullValue(string value) => value == "null";
        public ICodeGenerator CodeGenerator => _CodeGenerator;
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
