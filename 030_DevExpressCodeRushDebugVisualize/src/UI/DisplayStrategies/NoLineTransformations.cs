/*
 * Computes per-line spacing for strategies that do not push code down. Each affected line gets the
 * bottom space the cache reports. The second LineTransformationInfo argument is non-zero only
 * where the line lies inside a visible multi-line element that shows a value.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.Foundation.LineTransformations;

namespace DevExpress.CodeRush.DebugVisualizer.UI.DisplayStrategies
{
    abstract class NoLineTransformations : BaseDisplayStrategy
    {
        public void CollectLineTransformations(VisualInfoUpdate result, IVisualInfoCache cache)
        {
            foreach (int line in result.AffectedLines)
            {
                bool isInBetweenLine = false;
                foreach (ElementVisualInfo visualInfo in cache.GetVisualInfos())
                {
                    int start = visualInfo.Location.LineSpan.Start.Line;
                    int end = visualInfo.Location.LineSpan.End.Line;

                    if (!visualInfo.IsVisible || start == end || line < start || line >= end || !visualInfo.HasValueAdornments)
                        continue;

                    isInBetweenLine = true;
                    break;
                }

                double bottomSpace = cache.GetLineTransformationBottomSpace(line);

                // SetTargetLineTransformation uses Dictionary.Add, so each line may be set only
                // once per update. AffectedLines is a set, so this loop visits each line once.
                if (bottomSpace == 0)
                {
                    result.SetTargetLineTransformation(line, LineTransformationInfo.Empty);
                }
                else if (!isInBetweenLine)
                {
                    result.SetTargetLineTransformation(line, new LineTransformationInfo(bottomSpace, 0));
                }
                else
                {
                    result.SetTargetLineTransformation(line, new LineTransformationInfo(bottomSpace, bottomSpace));
                }
            }
        }
    }
}
