/*
 * Focus state of an expression tree node: not focused, focused itself, or focused on a child.
 */
namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
	public enum ExpressionTreeNodeFocus
	{
		NotFocused,
		Focused,
		ChildFocused
	}
}
