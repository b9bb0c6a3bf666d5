using DevExpress.CodeRush.StructuralParser;

namespace Refactor_InlineResult {
	public partial class IntroduceResultVariablePlugIn {
		/// <summary>
		/// Puts, in the scope's copy, the assignment of the return's value to the result variable in place of the return.
		/// </summary>
		private void ReplaceReturnWithAssignment(Return node, string varName) {
			if (node == null || node.Parent == null || node.Expression == null)
				return;
			node.Parent.ReplaceNode(node, GetVariableAssignment(node, varName));
		}
	}
}
