/*
 * Output contract that extends the debugger and evaluation outputs with logging of evaluation
 * attempts, visual info updates with shown and hidden counts, processed contexts and plain text
 * lines.
 */
using DevExpress.CodeRush.VisualStudio.Debugger;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IDebugVisualizerOutput : IDebuggerOutput, IEvaluationOutput
	{
		void WriteEvaluationAttempt(EvaluateExpressionReason reason);
		void WriteVisualInfoUpdate(string file, LinePositionSpan span, int shownInfoCount, int hiddenInfoCount);
		void WriteProcessingContext(LinePositionSpan currentStatementLineSpan, ContextProcessingReason reason);
		void WriteLine(string text);
	}
}
