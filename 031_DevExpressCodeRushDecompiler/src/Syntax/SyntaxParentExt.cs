using System;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Syntax {
	public static class SyntaxParentExt {
		/// <summary>
		/// Whether the node sits in a T; parent is then the nearest ancestor that the predicate
		/// accepts (the declaration that holds the T), else null.
		/// </summary>
		public static bool IsParentedBy<T>(this SyntaxNode node, Func<SyntaxNode, bool> predicate, out SyntaxNode parent) where T : SyntaxNode {
			parent = null;
			T container;
			if (!node.IsParentedBy(out container) && !(node is T))
				return false;
			foreach (SyntaxNode ancestor in node.AncestorsAndSelf()) {
				if (predicate(ancestor)) {
					parent = ancestor;
					return true;
				}
			}
			return false;
		}
	}
}
