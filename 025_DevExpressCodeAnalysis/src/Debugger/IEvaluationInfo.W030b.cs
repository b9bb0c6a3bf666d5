namespace DevExpress.CodeAnalysis.Debugger {
	public partial interface IEvaluationInfo {
		/// <summary>The value is of an assignment's target (its left side): the value it has before the assignment runs.</summary>
		bool IsLeftSideOfAssignment { get; }
	}
}
