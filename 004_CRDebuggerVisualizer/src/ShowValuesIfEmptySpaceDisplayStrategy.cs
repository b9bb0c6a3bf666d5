/*
 * Decides, for every cached visual info, whether its value adornments should be shown or hidden,
 * and records only the changes in the update. Infos without value adornments are made visible, and
 * when the values option is off every visible adornment is hidden. Otherwise an adornment is kept
 * only if it lies in a current range or historical values are on. It is then shown only when it
 * needs no line transformation, or when hidden adornments were requested and it lies in the active
 * range. A final pass handles children of hidden parents.
 */
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    class ShowValuesIfEmptySpaceDisplayStrategy : NoLineTransformationsDisplayStrategy, IVisualInfoDisplayStrategy
    {
        #region IVisualInfoDisplayStrategy Members

        public void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentRanges currentRanges, DebuggerVisualizerOptions options, bool showHiddenValueAdornments)
        {
            foreach (ElementVisualInfo info in cache.GetVisualInfos())
            {
                if (info.HasValueAdornments)
                {
                    if (options.ShowVariableAndExpressionValues)
                    {
                        bool inActiveRange = info.IsInRange(currentRanges.ActiveRange);
                        bool inAnyRange = inActiveRange || info.IsInAnyRange(currentRanges.All());
                        bool requiresLineTransformation = info.RequireLineTransformation();

                        if ((options.ShowHistoricalVariableAndExpressionValues || inAnyRange))
                        {
                            // Because && binds tighter than ||, one case runs neither branch:
                            // hidden adornments requested, info outside the active range and
                            // needing a line transformation. That info keeps its current
                            // visibility.
                            if (showHiddenValueAdornments && inActiveRange || !requiresLineTransformation)
                            {
                                if (!info.IsVisible)
                                    result.ShowVisualInfo(info);
                            }
                            else if (!showHiddenValueAdornments && requiresLineTransformation)
                            {
                                result.HideVisualInfo(info);
                            }
                        }
                        else
                        {
                            // Hidden even if already invisible, unlike the other branches, which
                            // check IsVisible first.
                            result.HideVisualInfo(info);
                        }
                    }
                    else
                    {
                        //options.ShowVariableAndExpressionValues == false
                        if (info.IsVisible)
                            result.HideVisualInfo(info);
                    }
                }
                else
                {
                    if (!info.IsVisible)
                        result.ShowVisualInfo(info);
                }
            }
            HideChildVisualInfoIfParentIsHidden(result, cache);
        }

        #endregion
    }
}
