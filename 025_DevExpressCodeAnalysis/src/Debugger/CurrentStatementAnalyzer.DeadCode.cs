using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	public abstract partial class CurrentStatementAnalyzer {
		/// <summary>
		/// The dead code of the active statement when it is a conditional one (an if, a loop): its condition, taken from
		/// the statement's expressions (evaluated in the frame where it wasn't yet), decides which branch runs; the other
		/// (the loop's body for a false loop condition) is dead. None where the condition has no boolean value.
		/// </summary>
		public async Task<IEnumerable<DeadCodeInfo>> GetDeadCodeInfoAsync(SyntaxNode activeNode, ISymbolCache cache, TextSpan statementSpan, IEnumerable<ExpressionInfo> expressions, IExpressionEvaluator evaluator, EvaluationOptions options) {
			var result = new List<DeadCodeInfo>();
			if(activeNode == null || !GetBranches(activeNode, out SyntaxNode condition, out SyntaxNode whenTrue, out SyntaxNode whenFalse) || condition == null)
				return result;
			ExpressionInfo expression = expressions?.FirstOrDefault(e => e != null && e.Span == condition.Span);
			if(expression == null) {
				expression = new ExpressionInfo(condition);
				AddSubExpressions(expression, condition, cache, true);
			}
			if(!expression.Evaluation.HasValue && evaluator != null)
				await expression.EvaluateAsync(evaluator, CodeGenerator, cache, options).ConfigureAwait(false);
			if(expression.Evaluation.IsError)
				return result;
			string value = expression.Evaluation.Value;
			SyntaxNode dead = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ? whenFalse :
				string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) ? whenTrue : null;
			if(dead != null)
				result.Add(new DeadCodeInfo(activeNode, new[] { dead.Span }));
			return result;
		}

		/// <summary>
		/// A conditional statement's condition and the branches it picks between (null for a branch it lacks: an if
		/// without else, a loop's way out); false for another statement.
		/// </summary>
		protected abstract bool GetBranches(SyntaxNode statement, out SyntaxNode condition, out SyntaxNode whenTrue, out SyntaxNode whenFalse);
	}
}
