using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// How the debugger's evaluation of an expression of the current statement went: whether it was evaluated, its value
	/// (the debugger's text, or its error), and whether the debugger refused it for its side effects, it threw, or the
	/// debugger's engine failed.
	/// </summary>
	public partial interface IEvaluationInfo {
		bool HasValue { get; }
		string Value { get; }
		bool IsError { get; }
		bool HasSideEffects { get; }
		bool ThrewException { get; }
		bool IsEvaluationEngineError { get; }
		IRuntimeValue GetRuntimeValue();
	}
}
