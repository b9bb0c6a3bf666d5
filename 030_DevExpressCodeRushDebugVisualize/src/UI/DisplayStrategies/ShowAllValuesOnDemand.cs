/*
 * A display strategy that shows value adornments only when asked. A value is shown only if the
 * values option is on, hidden adornments are requested and the info lies in the active span;
 * otherwise a visible one is hidden. Infos without value adornments are shown. The parent pass and
 * the optional engine-error pass then run, and either may hide them again.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;

namespace DevExpress.CodeRush.DebugVisualizer.UI.DisplayStrategies
{
    class ShowAllValuesOnDemand : NoLineTransformations, IVisualInfoDisplayStrategy
    {
        public void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentSpans currentSpans, IGeneralOptions options, bool showHiddenValueAdornments)
        {
            foreach (ElementVisualInfo visualInfo in cache.GetVisualInfos())
            {
                if (visualInfo.HasValueAdornments)
                {
                    // All three conditions must hold. With showHiddenValueAdornments false, every
                    // visible value adornment is hidden, even in the active span.
                    if (options.ShowVariableAndExpressionValues && showHiddenValueAdornments && visualInfo.IsInSpan(currentSpans.ActiveSpan))
                    {
                        if (!visualInfo.IsVisible)
                        {
                                result.ShowVisualInfo(visualInfo);
                        }
                    }
                    else if (visualInfo.IsVisible)
                    {
                        result.HideVisualInfo(visualInfo);
                    }
                }
                else
                {
                    if (!visualInfo.IsVisible)
                    {
                        result.ShowVisualInfo(visualInfo);
                    }
                }
            }

            // Runs after the main loop so it sees the visibility just set there, including infos
            // shown a moment ago whose parent is hidden.
            HideChildVisualInfoIfParentIsHidden(result, cache);

            if (!options.ShowDebuggerEngineErrors)
                HideEvaluationEngineErrorsIfNeeded(result, cache);
        }
    }
}
