using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static partial class SyntaxNodeExt {
		/// <summary>Whether the parent is one of the node's ancestors (the node itself not counted).</summary>
		public static bool IsParentedBy(this SyntaxNode node, SyntaxNode parent) {
			if(node == null || parent == null)
				return false;
			for(SyntaxNode current = node.Parent; current != null; current = current.Parent)
				if(current == parent)
					return true;
			return false;
		}
	}
}
