using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>A language's code for the debugger to evaluate an expression of the source.</summary>
	public interface ICodeGenerator {
		/// <summary>
		/// The expression's code on one line, as the debugger's evaluator takes it: its comments dropped and its line breaks
		/// and indentation made single spaces.
		/// </summary>
		string GetCodeToEvaluate(SyntaxNode expression);
	}
}
