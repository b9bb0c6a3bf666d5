using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// An expression's evaluation: the debugger's last result for it. An expression that the debugger couldn't evaluate
	/// at all (it gave no result) is an error.
	/// </summary>
	public partial class EvaluationInfo : IEvaluationInfo {
		IEvaluationResult result;
		bool evaluated;

		/// <summary>True once the expression was evaluated, whatever came of it.</summary>
		public bool HasValue => evaluated;
		/// <summary>The value's text as the debugger gives it (an error's message for an error).</summary>
		public string Value => result?.Value?.Value;
		public bool IsError => evaluated && (result == null || result.IsError || result.Value?.IsError == true);
		public bool HasSideEffects => result?.HasSideEffects == true;
		public bool ThrewException => result?.EvaluationThrewException == true;
		public bool IsEvaluationEngineError => result?.IsEvaluationEngineError == true;
		public IRuntimeValue GetRuntimeValue() => result?.Value;

		internal void SetResult(IEvaluationResult result) {
			this.result = result;
			evaluated = true;
		}
	}
}
