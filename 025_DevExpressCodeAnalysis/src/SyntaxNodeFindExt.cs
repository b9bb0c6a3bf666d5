using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis {
	public static class SyntaxNodeFindExt {
		/// <summary>
		/// The node of type T at the span: the node Roslyn finds there if it is a T, else (as asked) its nearest T
		/// ancestor, else the first T inside it that holds the span; null when there is none or the span is outside the root.
		/// </summary>
		public static T FindNode<T>(this SyntaxNode root, TextSpan span, bool findInsideTrivia = false, bool getInnermostNodeForTie = false,
			bool searchAncestors = true, bool searchDescendants = false) where T : SyntaxNode {
			if (root == null || !root.FullSpan.Contains(span))
				return null;
			SyntaxNode node = root.FindNode(span, findInsideTrivia, getInnermostNodeForTie);
			if (node is T found)
				return found;
			if (searchAncestors && node.FirstAncestorOrSelf<T>() is T ancestor)
				return ancestor;
			if (searchDescendants)
				return node.DescendantNodes(n => n.FullSpan.Contains(span)).OfType<T>().FirstOrDefault(n => n.Span.Contains(span));
			return null;
		}
	}
}
