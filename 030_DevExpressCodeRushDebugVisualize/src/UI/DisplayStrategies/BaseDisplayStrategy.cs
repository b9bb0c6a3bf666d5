/*
 * Shared hiding passes that display strategies run after their own visibility loop. Each pass
 * walks every cached visual info and records hides on the given update. HideVisualInfo also clears
 * the info's IsVisible at once, so later checks see the change.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.DebugVisualizer.Core;

namespace DevExpress.CodeRush.DebugVisualizer.UI.DisplayStrategies
{
    abstract class BaseDisplayStrategy
    {
        protected void HideEvaluationEngineErrorsIfNeeded(VisualInfoUpdate result, IVisualInfoCache cache)
        {
            IEnumerable<ElementVisualInfo> visualInfos = cache.GetVisualInfos();
            foreach (ElementVisualInfo info in visualInfos)
            {
                // Hides only infos that are visible, carry value adornments and whose evaluation
                // reports an engine error.
                if (info.IsVisible && info.HasValueAdornments && info.ValueAdornment.EvaluationHasEngineError)
                    result.HideVisualInfo(info);
            }
        }

        protected void HideChildVisualInfoIfParentIsHidden(VisualInfoUpdate result, IVisualInfoCache cache)
        {
            IEnumerable<ElementVisualInfo> visualInfos = cache.GetVisualInfos();
            foreach (ElementVisualInfo info in visualInfos)
            {
                if (info.IsVisible)
                {
                    ElementVisualInfo parentInfo = info.ParentInfo;
                    // Walks the entire ParentInfo chain, so a hidden grandparent hides the info as
                    // well as a hidden direct parent.
                    while (parentInfo != null)
                    {
                        if (!parentInfo.IsVisible)
                        {
                            result.HideVisualInfo(info);
                            // Setting parentInfo to null ends the walk at the first hidden
                            // ancestor, so each info is hidden at most once here.
                            parentInfo = null;
                        }
                        else
                        {
                            parentInfo = parentInfo.ParentInfo;
                        }
                    }
                }
            }
        }
    }
}
