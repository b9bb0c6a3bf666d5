namespace DevExpress.CodeAnalysis.Debugger {
	public partial class EvaluationInfo {
		public bool IsLeftSideOfAssignment { get; internal set; }
	}
}
