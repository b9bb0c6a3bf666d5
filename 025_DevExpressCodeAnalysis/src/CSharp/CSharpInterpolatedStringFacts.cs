using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp {
	/// <summary>C#'s interpolated strings: <c>$"Total {count}"</c> has the text part <c>Total </c> and the interpolation <c>{count}</c>.</summary>
	public class CSharpInterpolatedStringFacts : InterpolatedStringFacts {
		public override bool IsInterpolatedString(SyntaxNode node) => node is InterpolatedStringExpressionSyntax;
		public override IEnumerable<SyntaxNode> GetTextParts(SyntaxNode interpolatedString)
			=> Contents(interpolatedString).OfType<InterpolatedStringTextSyntax>();
		public override IEnumerable<SyntaxNode> GetInterpolations(SyntaxNode interpolatedString)
			=> Contents(interpolatedString).OfType<InterpolationSyntax>();

		static IEnumerable<InterpolatedStringContentSyntax> Contents(SyntaxNode node)
			=> (node as InterpolatedStringExpressionSyntax)?.Contents ?? Enumerable.Empty<InterpolatedStringContentSyntax>();
	}
}
