namespace DevExpress.CodeAnalysis.Debugger {
	public partial class EvaluationInfo {
		/// <summary>Takes over another evaluation's result (a variable's value kept from the stop before, for the same span).</summary>
		public void Initialize(VariableInfo source) {
			if(source == null || !source.Evaluation.evaluated)
				return;
			SetResult(source.Evaluation.result);
		}
	}
}
