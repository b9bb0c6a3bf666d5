/*
 * Engine settings for the CSharp language key: a value shown as null counts as null, and
 * $exception names the current exception. Anonymous methods, await expressions and object
 * initializers are reported as not evaluable.
 */
namespace CR_DebuggerVisualizer.VSDebuggerEngines
{
    internal class CSharpDebugger : IVSDebuggerEngine
    {
        private ICodeGenerator _CodeGenerator;

        public CSharpDebugger()
        {
            // The generator is built once per instance and receives this engine, so it can query
            // the properties below.
            _CodeGenerator = new PreRoslynRuntimeCodeGenerator(this);
        }

        public string Language => "CSharp";
        public bool IsNullValue(string value) => value == "null";
        public ICodeGenerator CodeGenerator => _CodeGenerator;
        public bool SupportsExceptionVariable { get; } = true;
        public string ExceptionVariableName { get; } = "$exception";
        public bool SupportsNestedExceptionVariable { get; } = true;
        public bool UnwindsCallStackOnCatch { get; } = true;
        public bool SupportsSideEffectsEvaluationFlag { get; } = true;
        public bool SupportsEvaluationOfAnonymousMethods { get; } = false;
        public bool SupportsEvaluationOfAwaitExpressions { get; } = false;
        public bool SupportsEvaluationOfObjectInitializers { get; } = false;

        public bool SupportsGlobalQualifier { get; } = true;
    }
}
