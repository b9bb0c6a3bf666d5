/*
 * Orders expression tree nodes: nulls first, then ascending nesting level, span start and span
 * length.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees {
	internal class ExpressionTreeNodeComparer : IComparer<ExpressionTreeNode> {
		public int Compare(ExpressionTreeNode x, ExpressionTreeNode y) {
			if(x == null && y == null) {
				return 0;
			}
			if(x == null) {
				return -1;
			}
			if(y == null) {
				return 1;
			}

			int value = Comparer<int>.Default.Compare(x.NestingLevel, y.NestingLevel);
			if(value == 0) {
				value = Comparer<int>.Default.Compare(x.Span.Start, y.Span.Start);
			}
			// Example: two level-2 nodes both starting at 5 sort by length, so length 3 precedes
			// length 7.
			if(value == 0) {
				value = Comparer<int>.Default.Compare(x.Span.Length, y.Span.Length);
			}
			return value;
		}
	}
}
