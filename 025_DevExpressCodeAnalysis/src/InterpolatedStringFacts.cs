using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// What the engine asks of a language's interpolated strings (see <see cref="LanguageFeatures"/>): whether a node is
	/// one, and its parts in source order: the literal text parts and the interpolations (the braces and what they hold).
	/// </summary>
	public abstract class InterpolatedStringFacts {
		public abstract bool IsInterpolatedString(SyntaxNode node);
		public abstract IEnumerable<SyntaxNode> GetTextParts(SyntaxNode interpolatedString);
		public abstract IEnumerable<SyntaxNode> GetInterpolations(SyntaxNode interpolatedString);
	}
}
