/*
 * Fixed names of the text classifications for dead code and for code highlighted by the expression
 * visualizer.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI
{
	public static class TextClassifications
	{
		public const string DeadCode = "CR Debug Visualizer - Dead Code";
		public const string ExpressionVisualizerCode = "CR Debug Visualizer - Expression";
	}
}
