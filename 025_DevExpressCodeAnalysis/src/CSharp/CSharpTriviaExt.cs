using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeAnalysis.CSharp {
	/// <summary>The kinds of C# comment trivia.</summary>
	public static class CSharpTriviaExt {
		/// <summary>A <c>///</c> or <c>/** */</c> documentation comment.</summary>
		public static bool IsDocumentationCommentTrivia(this SyntaxTrivia trivia) {
			return trivia.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia) || trivia.IsKind(SyntaxKind.MultiLineDocumentationCommentTrivia);
		}
		/// <summary>A <c>//</c> or <c>/* */</c> comment (not a documentation comment).</summary>
		public static bool IsCommentTrivia(this SyntaxTrivia trivia) {
			return trivia.IsKind(SyntaxKind.SingleLineCommentTrivia) || trivia.IsKind(SyntaxKind.MultiLineCommentTrivia);
		}
		/// <summary>Any comment: <c>//</c>, <c>/* */</c> or a documentation comment.</summary>
		public static bool IsAnyCommentTrivia(this SyntaxTrivia trivia) {
			return trivia.IsCommentTrivia() || trivia.IsDocumentationCommentTrivia();
		}
	}
}
