using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// The syntax node of a type at a location of source (a symbol's declaration or a reference found by
	/// <see cref="SymbolFinder"/>).
	/// </summary>
	public static class LocationExt {
		/// <summary>
		/// Finds the node at the location's span in its tree (the innermost one for a tie when asked, looking into
		/// structured trivia when asked); with <paramref name="exactNode"/> that node itself must be of the type (or a
		/// kind of it), else its nearest ancestor-or-self of the type is taken. Null when the location is not in source
		/// or no such node is there.
		/// </summary>
		public static async Task<SyntaxNode> GetNode(this Location location, Type type, Solution solution, bool getInnermostNodeForTie = true, bool findInsideTrivia = false, bool exactNode = false, CancellationToken cancellationToken = default(CancellationToken)) {
			if(location == null || !location.IsInSource || type == null)
				return null;
			SyntaxTree tree = location.SourceTree;
			Document document = solution?.GetDocument(tree);
			if(document != null)
				tree = await document.GetSyntaxTreeAsync(cancellationToken).ConfigureAwait(false) ?? tree;
			SyntaxNode root = await tree.GetRootAsync(cancellationToken).ConfigureAwait(false);
			var span = location.SourceSpan;
			if(span.End > root.FullSpan.End)
				return null;
			SyntaxNode node = root.FindNode(span, findInsideTrivia, getInnermostNodeForTie);
			if(node == null)
				return null;
			if(exactNode) {
				if(type.IsInstanceOfType(node))
					return node;
				// The token at the span may stand in a node that is the innermost one of the type.
				var tokenParent = root.FindToken(span.Start, findInsideTrivia).Parent;
				return tokenParent != null && tokenParent.Span == span && type.IsInstanceOfType(tokenParent) ? tokenParent : null;
			}
			for(var current = node; current != null; current = current.Parent)
				if(type.IsInstanceOfType(current))
					return current;
			return null;
		}
		/// <summary>The innermost node whose span is the location's, in the location's tree (null for a location not in source).</summary>
		public static async Task<SyntaxNode> ToNode(this Location location, CancellationToken cancellationToken = default(CancellationToken)) {
			if(location == null || !location.IsInSource)
				return null;
			var root = await location.SourceTree.GetRootAsync(cancellationToken).ConfigureAwait(false);
			if(location.SourceSpan.End > root.FullSpan.End)
				return null;
			return root.FindNode(location.SourceSpan, findInsideTrivia: false, getInnermostNodeForTie: true);
		}
		public static async Task<T> GetNode<T>(this Location location, Solution solution, bool getInnermostNodeForTie = true, bool findInsideTrivia = false, bool exactNode = false, CancellationToken cancellationToken = default(CancellationToken)) where T : SyntaxNode {
			return await GetNode(location, typeof(T), solution, getInnermostNodeForTie, findInsideTrivia, exactNode, cancellationToken).ConfigureAwait(false) as T;
		}
		public static Task<T> GetNode<T>(this ReferenceLocation location, Solution solution, bool getInnermostNodeForTie = true, bool findInsideTrivia = false, bool exactNode = false, CancellationToken cancellationToken = default(CancellationToken)) where T : SyntaxNode {
			return location.Location.GetNode<T>(solution ?? location.Document?.Project?.Solution, getInnermostNodeForTie, findInsideTrivia, exactNode, cancellationToken);
		}
	}
}
