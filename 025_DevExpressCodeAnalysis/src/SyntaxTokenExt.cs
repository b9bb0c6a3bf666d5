using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static class SyntaxTokenExt {
		/// <summary>Whether the token is default(SyntaxToken), the "no token" that lookups return.</summary>
		public static bool IsDefault(this SyntaxToken token) {
			return token == default(SyntaxToken);
		}
	}
}
