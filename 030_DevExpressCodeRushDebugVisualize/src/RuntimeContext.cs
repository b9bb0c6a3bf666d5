using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeRush.DebugVisualizer {
	/// <summary>
	/// What the display-text providers and formatters know of a value: the value and what it is of, the frame's evaluator (and so
	/// the language) and how the evaluation went.
	/// </summary>
	public class RuntimeContext {
		/// <summary>What the value is of: an expression of the current statement, or a variable.</summary>
		readonly object info;

		RuntimeContext(IExpressionEvaluator evaluator, object info, IRuntimeValue runtimeValue) {
			Evaluator = evaluator;
			this.info = info;
			RuntimeValue = runtimeValue;
		}

		public static RuntimeContext Create(IExpressionEvaluator evaluator, object info, IRuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean,
			bool evaluationHasSideEffects, bool evaluationThrewException, bool evaluationIsEngineError, bool isLeftSideOfAssignment) {
			return new RuntimeContext(evaluator, info, runtimeValue) {
				IsValueModified = isModified,
				IsValueConclusiveBoolean = isConclusiveBoolean,
				EvaluationHasSideEffects = evaluationHasSideEffects,
				EvaluationThrewException = evaluationThrewException,
				EvaluationIsEngineError = evaluationIsEngineError,
				IsValueLeftSideOfAssignment = isLeftSideOfAssignment
			};
		}

		public IExpressionEvaluator Evaluator { get; }
		public IRuntimeValue RuntimeValue { get; }
		/// <summary>The language of the frame's code ("C#", "Visual Basic"), as its evaluator names it.</summary>
		public string Language => Evaluator?.Language;
		public bool IsValueModified { get; private set; }
		public bool IsValueConclusiveBoolean { get; private set; }
		public bool EvaluationHasSideEffects { get; private set; }
		public bool EvaluationThrewException { get; private set; }
		public bool EvaluationIsEngineError { get; private set; }
		public bool IsValueLeftSideOfAssignment { get; private set; }

		/// <summary>The expression the value is of, or null when it is a variable's.</summary>
		public ExpressionInfo GetCorrespondingExpression() => info as ExpressionInfo;
	}
}
