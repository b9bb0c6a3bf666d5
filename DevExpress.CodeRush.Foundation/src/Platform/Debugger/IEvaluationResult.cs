namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>The result of evaluating an expression or a variable in the debugger's current frame.</summary>
	public interface IEvaluationResult {
		IRuntimeValue Value { get; }
		string Name { get; }
		bool HasValue { get; }
		bool IsError { get; }
		bool IsEvaluationEngineError { get; }
		bool HasSideEffects { get; }
		bool EvaluationThrewException { get; }
	}
}
