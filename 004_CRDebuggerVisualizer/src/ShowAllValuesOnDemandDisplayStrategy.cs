using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Shows the values of the active statement only when the user asks for the hidden values;
    /// decorations without values are always shown.
    /// </summary>
    internal class ShowAllValuesOnDemandDisplayStrategy : NoLineTransformationsDisplayStrategy, IVisualInfoDisplayStrategy
    {
        public void CollectExpressionValues(VisualInfoUpdate result, IVisualInfoCache cache, CurrentRanges currentRanges, DebuggerVisualizerOptions options, bool showHiddenValueAdornments)
        {
            foreach (ElementVisualInfo info in cache.GetVisualInfos())
            {
                bool show = !info.HasValueAdornments ||
                    (options.ShowVariableAndExpressionValues && showHiddenValueAdornments && info.IsInRange(currentRanges.ActiveRange));
                if (show && !info.IsVisible)
                    result.ShowVisualInfo(info);
                else if (!show && info.IsVisible)
                    result.HideVisualInfo(info);
            }
            HideChildVisualInfoIfParentIsHidden(result, cache);
        }
    }
}
