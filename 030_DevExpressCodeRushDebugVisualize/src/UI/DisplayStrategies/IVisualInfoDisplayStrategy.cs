/*
 * Strategy contract that fills a VisualInfoUpdate from the visual info cache. One method collects
 * expression values for the current spans and options, and the other collects line
 * transformations.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;

namespace DevExpress.CodeRush.DebugVisualizer.UI.DisplayStrategies
{
	interface IVisualInfoDisplayStrategy
	{
		void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentSpans currentSpans, IGeneralOptions options, bool showHiddenValueAdornments);
		void CollectLineTransformations(VisualInfoUpdate result,IVisualInfoCache cache);
	}
}
