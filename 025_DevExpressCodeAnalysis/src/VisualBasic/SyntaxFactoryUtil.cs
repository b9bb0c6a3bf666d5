using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Simplification;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>Visual Basic syntax the engine builds from text.</summary>
	public static class SyntaxFactoryUtil {
		/// <summary>The (possibly dotted) name parsed from its text; marked for simplification when asked.</summary>
		public static NameSyntax QualifiedName(string name, bool simplify) {
			var result = SyntaxFactory.ParseName(name);
			return simplify ? result.WithAdditionalAnnotations(Simplifier.Annotation) : result;
		}
		public static SyntaxTrivia EndOfLineTrivia() => SyntaxFactory.EndOfLineTrivia(System.Environment.NewLine);
	}
}
