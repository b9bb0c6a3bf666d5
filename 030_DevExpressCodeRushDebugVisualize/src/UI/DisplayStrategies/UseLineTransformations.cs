/*
 * A display strategy that makes room under lines for values instead of hiding them. Every affected
 * line with non-zero bottom space gets that space as both arguments. Value visibility depends on
 * whether the value is meaningful, whether it is a local initialized with a literal, span
 * membership, and the adornment's own IsVisible. Unlike the other two strategies, it runs no
 * parent-hidden pass.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.Foundation.LineTransformations;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.Variables;

namespace DevExpress.CodeRush.DebugVisualizer.UI.DisplayStrategies
{
    class UseLineTransformations : BaseDisplayStrategy, IVisualInfoDisplayStrategy
    {
        public void CollectLineTransformations(VisualInfoUpdate result, IVisualInfoCache cache)
        {
            foreach (int line in result.AffectedLines)
            {
                double bottomSpace = cache.GetLineTransformationBottomSpace(line);

                // Zero space clears the line with Empty. Any other value is applied in full, with
                // no in-between check.
                if (bottomSpace == 0)
                {
                    result.SetTargetLineTransformation(line, LineTransformationInfo.Empty);
                }
                else
                {
                    result.SetTargetLineTransformation(line, new LineTransformationInfo(bottomSpace, bottomSpace));
                }
            }
        }

        public void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentSpans currentSpans, IGeneralOptions options, bool showHiddenValueAdornments)
        {
            foreach (ElementVisualInfo visualInfo in cache.GetVisualInfos())
            {
                if (visualInfo.HasValueAdornments)
                {
                    if (options.ShowVariableAndExpressionValues)
                    {
                        IValueAdornmentModel valueAdornment = visualInfo.ValueAdornment;

                        bool isInAnySpan = visualInfo.IsInAnySpan(currentSpans.All());
                        bool isVariableValue = valueAdornment.ReferencedVariable != null;
                        // A value counts as meaningful when the info is nested, is not a variable
                        // reference, or the adornment says so. A top-level variable whose
                        // adornment reports not meaningful is hidden.
                        bool isMeaningfulValue = visualInfo.ParentInfo != null || !isVariableValue || valueAdornment.IsMeaningfulValue;

                        // A null Owner, or an Owner that is not a Local, gives false through ?.
                        // and ??.
                        bool localVariableInitializedWithLiteral = (visualInfo.Owner as Local)?.IsInitializedWithLiteral ?? false;

                        if (!isMeaningfulValue || localVariableInitializedWithLiteral)
                        {
                            if (visualInfo.IsVisible)
                                result.HideVisualInfo(visualInfo);
                        }
                        else if (options.ShowHistoricalVariableAndExpressionValues || isInAnySpan)
                        {
                            // Inside a span, or with historical values on, the info follows the
                            // adornment's own IsVisible. When the two already agree, nothing is
                            // recorded.
                            if (!visualInfo.IsVisible && valueAdornment.IsVisible)
                                result.ShowVisualInfo(visualInfo);
                            else if (visualInfo.IsVisible && !valueAdornment.IsVisible)
                                result.HideVisualInfo(visualInfo);
                        }
                        else if (visualInfo.IsVisible)
                        {
                            result.HideVisualInfo(visualInfo);
                        }
                    }
                    else if (visualInfo.IsVisible)
                    {
                        result.HideVisualInfo(visualInfo);
                    }
                }
                else if (!visualInfo.IsVisible)
                {
                    result.ShowVisualInfo(visualInfo);
                }
            }

            // Only the engine-error pass runs here, so a child may stay visible under a hidden
            // parent.
            if (!options.ShowDebuggerEngineErrors)
                HideEvaluationEngineErrorsIfNeeded(result, cache);
        }
    }
}
