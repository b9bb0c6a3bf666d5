using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>An expression's evaluation: the debugger's last result for it (none until it is evaluated).</summary>
	public class EvaluationInfo : IEvaluationInfo {
		IEvaluationResult result;

		/// <summary>True once the debugger gave a result, a failed one too.</summary>
		public bool HasValue => result != null;
		/// <summary>The value's text as the debugger gives it (an error's message for an error).</summary>
		public string Value => result?.Value?.Value;
		public bool IsError => result != null && (result.IsError || result.Value?.IsError == true);
		public bool HasSideEffects => result?.HasSideEffects == true;
		public bool ThrewException => result?.EvaluationThrewException == true;
		public bool IsEvaluationEngineError => result?.IsEvaluationEngineError == true;
		public IRuntimeValue GetRuntimeValue() => result?.Value;

		internal void SetResult(IEvaluationResult result) {
			this.result = result;
		}
	}
}
