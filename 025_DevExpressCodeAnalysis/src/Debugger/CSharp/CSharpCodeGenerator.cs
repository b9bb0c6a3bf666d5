using System.Text;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Debugger.CSharp {
	/// <summary>C# code for the debugger: the expression's tokens, one space where trivia (spaces, line breaks, comments) stood.</summary>
	public class CSharpCodeGenerator : ICodeGenerator {
		public string GetCodeToEvaluate(SyntaxNode expression) {
			var code = new StringBuilder();
			SyntaxToken previous = default(SyntaxToken);
			foreach(SyntaxToken token in expression.DescendantTokens()) {
				if(code.Length > 0 && (previous.HasTrailingTrivia || token.HasLeadingTrivia))
					code.Append(' ');
				code.Append(token.Text);
				previous = token;
			}
			return code.ToString();
		}
	}
}
