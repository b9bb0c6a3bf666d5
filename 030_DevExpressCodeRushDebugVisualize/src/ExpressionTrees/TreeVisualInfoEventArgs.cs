/*
 * Adds the expanded or collapsed expression tree node to the base event arguments; SetValues
 * stores the visuals through the base and the node together in one call.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using System.Collections.Generic;
using DevExpress.CodeRush.DebugVisualizer.UI;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees {
	class TreeVisualInfoEventArgs : VisualInfoEventArgs {
		ExpressionTreeNode expandedOrCollapsedNode;
		public ExpressionTreeNode ExpandedOrCollapsedNode { get { return expandedOrCollapsedNode; } }
		public void SetValues(IEnumerable<ElementVisualInfo> visuals, ExpressionTreeNode expandedOrCollapsedNode) {
			SetValues(visuals);
			this.expandedOrCollapsedNode = expandedOrCollapsedNode;
		}
	}
}
