using System.Linq;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Base of the display strategies that never make room for values between lines: every affected
    /// line goes back to no transformation, and values are shown only where they fit.
    /// </summary>
    internal abstract class NoLineTransformationsDisplayStrategy
    {
        public void CollectLineTransformations(VisualInfoUpdate result, IVisualInfoCache cache)
        {
            foreach (int line in result.AffectedLines.ToList())
                result.SetTargetLineTransformation(line, LineTransformationInfo.Empty);
        }

        /// <summary>
        /// A value shown for a part of an expression whose own value is hidden is hidden too, down
        /// the whole tree.
        /// </summary>
        protected void HideChildVisualInfoIfParentIsHidden(VisualInfoUpdate result, IVisualInfoCache cache)
        {
            bool hidden;
            do
            {
                hidden = false;
                foreach (ElementVisualInfo info in cache.GetVisualInfos())
                    if (info.IsVisible && info.ParentInfo != null && !info.ParentInfo.IsVisible)
                    {
                        result.HideVisualInfo(info);
                        hidden = true;
                    }
            } while (hidden);
        }
    }
}
