/*
 * Contract for the state at one debugger stop: the debugger engine, document, semantic model,
 * active syntax node, current and nested scopes, current statement spans, call stack and stack
 * frame. Its async members fetch argument and local values and info, expression trees and dead
 * code info, and evaluate expressions. Several members come as overload pairs where one also takes
 * earlier results, so callers can pass along what a previous context produced.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IDebuggerContext
	{
		IDebuggerEngineInfo VSDebugger { get; }
		CurrentStatementAnalyzer CurrentStatementAnalyzer { get; }
		ICodeGenerator CodeGenerator { get; }
		ITextDocument TextDocument { get; }
		Document Document { get; }
		SemanticModel SemanticModel { get; }
		SyntaxNode ActiveNode { get; }
		IDebugScope Scope { get; }
		IDebugScope NestedScope { get; }
		TextSpan CurrentStatementSpan { get; }
		LinePositionSpan CurrentStatementLineSpan { get; }
		TextSpan ArgumentsSpan { get; }
		ICallStack CallStack { get; }
		IStackFrame StackFrame { get; }
		bool CanProcessPreviousFrame { get; }
		/// <summary>
		/// Values are looked up by variable name; the cached lookups are split into arguments and
		/// locals, while GetVariableValueAsync takes a name without that split.
		/// </summary>
		Task<IRuntimeValue> GetCachedArgumentValueAsync(string name);
		Task<IRuntimeValue> GetCachedLocalValueAsync(string name);
		Task<IRuntimeValue> GetVariableValueAsync(string name);
		Task<IEnumerable<Argument>> GetArgumentsInfoAsync();
		Task<IEnumerable<Local>> GetLocalsInfoAsync();
		Task<IEnumerable<Local>> GetActiveLocalsInfoAsync();
		Task<IEnumerable<Local>> GetActiveLocalsInfoAsync(IEnumerable<Local> previousLocals);
		Task<IEnumerable<ExpressionTree>> GetExpressionTreesAsync();
		/// <summary>
		/// analyzeScope chooses whether the scope is analyzed for trees, whereas the parameterless
		/// overload below returns the known trees without analyzing again.
		/// </summary>
		Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(bool analyzeScope);
		/// <summary>The known trees of the current statement, not analyzed again (what the visualizer shows).</summary>
		Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync();
		/// <summary>
		/// Also takes the trees from a previous context, alongside the analyze flag.
		/// </summary>
		Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(bool analyzeScope, IEnumerable<ExpressionTree> previousExpressionTrees);
		Task<IEvaluationResult> EvaluateExpressionAsync(string expression, EvaluationOptions options);
		Task<ExpressionTree> GetKnownTopExpressionTreeAsync(TextSpan expressionSpan);
		Task<IEnumerable<DeadCodeInfo>> GetDeadCodeInfoAsync(EvaluationOptions options);
		ISymbolCache GetSymbolCache();
		/// <summary>
		/// Maps a fixed TextSpan to a tracking span, which follows later edits to the buffer.
		/// </summary>
		ITrackingSpan GetTrackingSpan(TextSpan span);
	}
}
