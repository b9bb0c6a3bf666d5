/*
 * Decides, for every cached visual info, whether its value adornment is shown, and copies cached
 * line transformations into the update. It never checks whether an adornment requires a line
 * transformation or whether hidden adornments were requested. CollectLineTransformations sets each
 * affected line's target to the cached transformation, passed as both arguments of
 * LineTransformationInfo, or to Empty. CollectExpressionValues records a show or hide only when
 * the wanted state differs from IsVisible. Infos without value adornments are shown, all
 * adornments are hidden when the values option is off, and otherwise they are shown when in a
 * current range or historical values are on.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    internal class UseLineTransformationsDisplayStrategy : IVisualInfoDisplayStrategy
    {
        #region IVisualInfoDisplayStrategy Members

        public void CollectLineTransformations(VisualInfoUpdate result, IVisualInfoCache cache)
        {
            foreach (int line in result.AffectedLines)
            {
                LineTransformation lineTransformation = cache.GetLineTransformation(line);
                // An empty cached transformation maps to LineTransformationInfo.Empty rather than
                // to an info wrapping the empty value.
                if (lineTransformation.IsEmpty)
                    result.SetTargetLineTransformation(line, LineTransformationInfo.Empty);
                else
                    result.SetTargetLineTransformation(line, new LineTransformationInfo(lineTransformation, lineTransformation));
            }
        }

        public void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentRanges currentRanges, DebuggerVisualizerOptions options, bool showHiddenValueAdornments)
        {
            List<SourceRange> writtenValueAdornmentSourceRanges = new List<SourceRange>();
            foreach (ElementVisualInfo info in cache.GetVisualInfos())
            {
                if (info.HasValueAdornments)
                {
                    if (options.ShowVariableAndExpressionValues)
                    {
                        IValueAdornment valueAdornment = info.ValueAdornment;
                        bool inAnyRange = info.IsInAnyRange(currentRanges.All());
                        bool inActiveRange = info.IsInRange(currentRanges.ActiveRange);

                        bool hasParent = info.ParentInfo != null;
                        bool hasVariableRange = !valueAdornment.ReferencedVariableRange.IsEmpty;
                        bool isMeaningfulValue = valueAdornment.IsMeaningfulValue;
                        // An adornment is dropped only when it has no parent, refers to a variable
                        // range and its value is not meaningful. A root adornment on a variable
                        // with a non-meaningful value is hidden, while the same value under a
                        // parent stays.
                        bool showValueAdornment = hasParent || !hasVariableRange || isMeaningfulValue;

                        if (hasVariableRange)
                            writtenValueAdornmentSourceRanges.Add(valueAdornment.ReferencedVariableRange);
                        // This test comes before the range and history test, so a dropped
                        // adornment stays hidden even inside the active range.
                        if (!showValueAdornment)
                        {
                            if (info.IsVisible)
                                result.HideVisualInfo(info);
                        }
                        else if (options.ShowHistoricalVariableAndExpressionValues || inAnyRange)
                        {
                            if (!info.IsVisible)
                                result.ShowVisualInfo(info);
                        }
                        else
                        {
                            if (info.IsVisible)
                                result.HideVisualInfo(info);
                        }
                    }
                    else
                    {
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
        }


        #endregion
    }
}
