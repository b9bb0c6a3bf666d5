/*
 * Cache contract that returns all or only the active expression trees for a debugger context.
 * Overloads can analyze new expressions and take a previous set of trees. A separate method gets
 * or creates the known top tree for a span.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using Microsoft.CodeAnalysis;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
	public interface IExpressionTreeCache
	{
		Task<IEnumerable<ExpressionTree>> GetExpressionTreesAsync(IDebuggerContext context);
		Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(IDebuggerContext context, bool analyzeNewExpressions);
		Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(IDebuggerContext context, bool analyzeNewExpressions, IEnumerable<ExpressionTree> previousExpressionTrees);
		Task<ExpressionTree> GetOrCreateKnownTopExpressionTreeAsync(IDebuggerContext debuggerContext, Microsoft.CodeAnalysis.Text.TextSpan expressionSpan, bool analyzeNewExpressions);
	}
}
