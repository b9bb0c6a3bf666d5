namespace DevExpress.CodeAnalysis.Debugger {
	public partial class VariableInfo {
		/// <summary>The variable is declared with a literal as its initial value (its value only repeats the code).</summary>
		public bool IsInitializedWithLiteral {
			get {
				Microsoft.CodeAnalysis.SyntaxNode declaration = System.Linq.Enumerable.FirstOrDefault(Symbol.DeclaringSyntaxReferences)?.GetSyntax();
				return declaration != null && LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(declaration.Language)?.IsInitializedWithLiteral(declaration) == true;
			}
		}
		public string Type => evaluation.Type;
		public bool IsModified => evaluation.IsModified;
		public bool WaitingForSecondPhase => evaluation.WaitingForSecondPhase;
		/// <summary>A variable is read by its name alone.</summary>
		public bool DependsOnParent => false;
		public bool IsFullyEvaluated => evaluation.IsFullyEvaluated;
		public bool IsBooleanTrueValue => evaluation.IsBooleanTrueValue;
		public bool IsBooleanFalseValue => evaluation.IsBooleanFalseValue;
		public void Initialize(IEvaluationInfo source) => evaluation.Initialize(source);
		public void ClearValue() => evaluation.ClearValue();
		public string GetSourceCode() => Name;
		public bool IsMeaningful(string value) => evaluation.IsMeaningful(value);

		/// <summary>A variable's value is shown at its declaration's name, which is never an assignment's target.</summary>
		public bool IsLeftSideOfAssignment => false;
	}
}
