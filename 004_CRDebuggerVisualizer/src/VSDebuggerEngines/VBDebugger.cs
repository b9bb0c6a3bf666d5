/*
 * Engine settings for the Basic language key, where a value shown as Nothing counts as null.
 * Unlike the C# engine, it reports no nested exception variable and no call-stack unwinding on
 * catch, while keeping $exception and the side-effect flag.
 */
namespace CR_DebuggerVisualizer.VSDebuggerEngines
{
    internal class VBDebugger : IVSDebuggerEngine
    {
        private ICodeGenerator _CodeGenerator;

        public VBDebugger()
        {
            // The generator is built once per instance and receives this engine, so it can read
            // these settings.
            _CodeGenerator = new PreRoslynRuntimeCodeGenerator(this);
        }

        public string Language => "Basic";
        public bool IsNullValue(string value) => value == "Nothing";
        public ICodeGenerator CodeGenerator => _CodeGenerator;
        public bool SupportsExceptionVariable { get; } = true;
        public string ExceptionVariableName { get; } = "$exception";
        public bool SupportsNestedExceptionVariable { get; } = false;
        public bool UnwindsCallStackOnCatch { get; } = false;
        public bool SupportsSideEffectsEvaluationFlag { get; } = true;
        public bool SupportsEvaluationOfAnonymousMethods { get; } = false;
        public bool SupportsEvaluationOfAwaitExpressions { get; } = false;
        public bool SupportsEvaluationOfObjectInitializers { get; } = false;

        public bool SupportsGlobalQualifier { get; } = true;
    }
}
