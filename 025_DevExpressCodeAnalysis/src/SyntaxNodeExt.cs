using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis {
	public static partial class SyntaxNodeExt {
		/// <summary>The nearest ancestor (the node itself not counted) of the type or a kind of it.</summary>
		public static SyntaxNode GetParent(this SyntaxNode node, Type type) {
			if(node == null || type == null)
				return null;
			return node.Ancestors().FirstOrDefault(type.IsInstanceOfType);
		}
		public static T GetParent<T>(this SyntaxNode node) where T : SyntaxNode => node?.Ancestors().OfType<T>().FirstOrDefault();
		public static T GetParentOrSelf<T>(this SyntaxNode node) where T : SyntaxNode => node?.AncestorsAndSelf().OfType<T>().FirstOrDefault();
		/// <summary>The nearest ancestor-or-self of one of the types (or a kind of one).</summary>
		public static SyntaxNode GetParentOrSelf(this SyntaxNode node, params Type[] types) {
			if(node == null || types == null)
				return null;
			return node.AncestorsAndSelf().FirstOrDefault(n => types.Any(t => t.IsInstanceOfType(n)));
		}
		/// <summary>All nodes below this one (at any depth) of the type or a kind of it, in document order.</summary>
		public static IEnumerable<SyntaxNode> GetAllChildNodes(this SyntaxNode node, Type type) {
			if(node == null || type == null)
				return Enumerable.Empty<SyntaxNode>();
			return node.DescendantNodes().Where(type.IsInstanceOfType);
		}
	}

	public static class TextSpanExt {
		/// <summary>The span from the start of the first to the end of the last of the two.</summary>
		public static TextSpan Union(this TextSpan span, TextSpan other) => TextSpan.FromBounds(Math.Min(span.Start, other.Start), Math.Max(span.End, other.End));
		/// <summary>Whether the position is inside the span or at its end.</summary>
		public static bool ContainsOrEnds(this TextSpan span, int position) => span.Contains(position) || span.End == position;
	}
}
