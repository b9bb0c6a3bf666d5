using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	public static class VisualBasicSyntaxNodeExt {
		/// <summary>The block of statements the node runs in: its method, property accessor, constructor or multi-line lambda.</summary>
		public static SyntaxNode GetParentOrSelfBlock(this SyntaxNode node) {
			return node?.AncestorsAndSelf().FirstOrDefault(n => n is MethodBlockBaseSyntax || n is MultiLineLambdaExpressionSyntax);
		}
	}
}
