using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// An expression of the current statement whose value the debug visualizer shows: its node, its sub-expressions (the
	/// parts with a value of their own, found by the language's <see cref="CurrentStatementAnalyzer"/>) and its evaluation.
	/// </summary>
	public partial class ExpressionInfo {
		readonly List<ExpressionInfo> subExpressions = new List<ExpressionInfo>();
		readonly EvaluationInfo evaluation = new EvaluationInfo();

		public ExpressionInfo(SyntaxNode node) {
			Node = node ?? throw new ArgumentNullException(nameof(node));
			evaluation.SourceCode = SourceCode;
			evaluation.DependsOnParent = Analyzer?.DependsOnParent(node) == true;
			evaluation.IsLeftSideOfAssignment = Analyzer?.IsLeftSideOfAssignment(node) == true;
		}

		public SyntaxNode Node { get; }
		public TextSpan Span => Node.Span;
		public string SourceCode => Node.ToString();
		public IEnumerable<ExpressionInfo> SubExpressions => subExpressions;
		public IEvaluationInfo Evaluation => evaluation;
		public bool IsInterpolatedString => LanguageFeatures.GetFeature<InterpolatedStringFacts>(Node.Language)?.IsInterpolatedString(Node) == true;

		internal void AddSubExpression(ExpressionInfo expression) {
			expression.Parent = this;
			subExpressions.Add(expression);
		}

		/// <summary>
		/// The outermost sub-expression that lies within the span (for an interpolation's span, the expression it holds), or
		/// null when none does.
		/// </summary>
		public ExpressionInfo GetSubExpressionInfo(TextSpan span) {
			foreach(ExpressionInfo subExpression in subExpressions) {
				if(span.Contains(subExpression.Span))
					return subExpression;
				if(subExpression.Span.Contains(span))
					return subExpression.GetSubExpressionInfo(span);
			}
			return null;
		}

		/// <summary>
		/// Evaluates the sub-expressions, innermost first, then the expression, in the evaluator's frame: each as the code
		/// generator writes it for the debugger.
		/// </summary>
		public async Task EvaluateAsync(IExpressionEvaluator evaluator, ICodeGenerator codeGenerator, ISymbolCache cache, EvaluationOptions options) {
			if(evaluator == null)
				throw new ArgumentNullException(nameof(evaluator));
			foreach(ExpressionInfo subExpression in subExpressions)
				await subExpression.EvaluateAsync(evaluator, codeGenerator, cache, options).ConfigureAwait(false);
			string code = codeGenerator?.GetCodeToEvaluate(Node) ?? SourceCode;
			evaluation.SetResult(await evaluator.EvaluateExpressionAsync(code, SourceCode, options).ConfigureAwait(false));
		}
	}
}
