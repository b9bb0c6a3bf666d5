using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeAnalysis.Debugger {
	public partial class EvaluationInfo {
		string previousValue;
		bool hasPreviousValue;

		internal string SourceCode { get; set; }
		public bool DependsOnParent { get; internal set; }
		public string Type => result?.Value?.Type;
		public bool IsModified => hasPreviousValue && evaluated && !IsError && Value != previousValue;
		public bool WaitingForSecondPhase => evaluated && HasSideEffects;
		public bool IsFullyEvaluated => evaluated && !IsError && !HasSideEffects && !ThrewException;
		public bool IsBooleanTrueValue => !IsError && string.Equals(Value, "true", System.StringComparison.OrdinalIgnoreCase);
		public bool IsBooleanFalseValue => !IsError && string.Equals(Value, "false", System.StringComparison.OrdinalIgnoreCase);

		public void Initialize(IEvaluationInfo source) {
			EvaluationInfo other = source as EvaluationInfo ?? (source as VariableInfo)?.Evaluation;
			if(other == null || !other.evaluated)
				return;
			SetResult(other.result);
			previousValue = other.Value;
			hasPreviousValue = true;
		}

		public void ClearValue() {
			result = null;
			evaluated = false;
		}

		public string GetSourceCode() => SourceCode;
		public bool IsMeaningful(string value) => IsError || HasSideEffects || ThrewException || GetRuntimeValue().IsMeaningful(value);

		public bool IsLeftSideOfAssignment { get; internal set; }
	}
}
