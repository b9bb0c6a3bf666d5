namespace DevExpress.CodeAnalysis.Debugger {
	public partial class VariableInfo {
		/// <summary>A variable's value is shown at its declaration's name, which is never an assignment's target.</summary>
		public bool IsLeftSideOfAssignment => false;
	}
}
