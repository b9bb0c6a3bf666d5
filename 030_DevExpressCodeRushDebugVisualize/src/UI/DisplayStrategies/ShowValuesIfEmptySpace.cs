/*
 * A display strategy that shows values only where they fit without extra line space, unless hidden
 * adornments are requested for the active span. Span membership and the historical-values option
 * decide whether a value is wanted at all. Infos that need a line transformation are then shown
 * only on demand. Infos without value adornments are shown, and afterwards the shared parent and
 * engine-error passes run.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;

namespace DevExpress.CodeRush.DebugVisualizer.UI.DisplayStrategies
{
    class ShowValuesIfEmptySpace : NoLineTransformations, IVisualInfoDisplayStrategy
    {
        public void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentSpans currentSpans, IGeneralOptions options, bool showHiddenValueAdornments)
        {
            foreach (ElementVisualInfo visualInfo in cache.GetVisualInfos())
            {
                if (visualInfo.HasValueAdornments)
                {
                    if (options.ShowVariableAndExpressionValues)
                    {
                        bool isInActiveSpan = visualInfo.IsInSpan(currentSpans.ActiveSpan);
                        // Short-circuits so IsInAnySpan is not evaluated when the info is already
                        // in the active span.
                        bool isInAnySpan = isInActiveSpan || visualInfo.IsInAnySpan(currentSpans.All());
                        bool requirementsLineTransformation = visualInfo.RequireLineTransformation();

                        if ((options.ShowHistoricalVariableAndExpressionValues || isInAnySpan))
                        {
                            // && binds tighter than ||, so this reads (showHidden && active) || no
                            // transformation needed. For example, an info outside the active span
                            // that needs no transformation is shown even when
                            // showHiddenValueAdornments is false.
                            if (showHiddenValueAdornments && isInActiveSpan || !requirementsLineTransformation)
                            {
                                if (visualInfo.IsVisible)
                                    continue;

                                result.ShowVisualInfo(visualInfo);
                                continue;
                            }
                        }

                        // Reached only when the show branch above did not apply. HideVisualInfo is
                        // called without an IsVisible check, so an already hidden info is still
                        // recorded and its lines are still marked affected.
                        if (!options.ShowHistoricalVariableAndExpressionValues && !isInAnySpan)
                        {
                            result.HideVisualInfo(visualInfo);
                        }
                        else if (!showHiddenValueAdornments && requirementsLineTransformation)
                        {
                            result.HideVisualInfo(visualInfo);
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

            HideChildVisualInfoIfParentIsHidden(result, cache);

            if (!options.ShowDebuggerEngineErrors)
                HideEvaluationEngineErrorsIfNeeded(result, cache);

        }
    }
}
