/*
 * Declares the two IDE modes and an engine that evaluates debugger expressions.
 */
namespace DevExpress.CodeRush.Core {

	public enum IDEMode {
		Design,
		Debug
	}

	public interface IDebugVisualizerEngine {
		IEvaluationResult EvaluateExpression(string code, bool evaluateSideEffects, bool skipQuotes);
	}
}
