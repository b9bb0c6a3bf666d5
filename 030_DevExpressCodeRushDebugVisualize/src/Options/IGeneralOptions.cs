/*
 * General visualizer settings. Through this interface only Enabled and
 * ShowVariableAndExpressionValues can be set; the rest are read-only.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Options
{
	public interface IGeneralOptions
	{
		bool AnimateLineTransformations { get; }
		bool Enabled { get; set; }
		bool FadeOutDeadCodePaths { get; }
		bool HighlightConclusiveBooleanSubexpressions { get; }
		bool ShowBooleanConditionIcons { get; }
		bool ShowHistoricalVariableAndExpressionValues { get; }
		ShowNodeMap ShowNodeMap { get; }
		bool ShowRecurrentCallCounters { get; }
		bool ShowVariableAndExpressionValues { get; set; }

		/// <summary>
		/// Picks between on demand, only where there is room, or using line transformation.
		/// </summary>
		ShowExpressionValues ShowVariableAndExpressionValuesMode { get; }
		bool UseOutputWindow { get; }
		bool ShowDebuggerEngineErrors { get; }
	}
}
