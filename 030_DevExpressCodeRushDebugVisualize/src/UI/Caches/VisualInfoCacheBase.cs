/*
 * Shared queries over whatever infos a derived cache returns from GetVisualInfos: whether
 * adornments overlap a column range on a line, and how much space to reserve below a line.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI.Caches {
    using DevExpress.CodeRush.DebugVisualizer.Core;
    using DevExpress.CodeRush.TextEditor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    abstract class VisualInfoCacheBase : IVisualInfoCache {
        public abstract IEnumerable<ElementVisualInfo> GetVisualInfos();

        // view must be not null
        public Intersection ContainsHorizontalAdornments(ITextView view, int line, int startColumnOffset, int endColumnOffset) {
            // Flags from every info are OR-ed together, so the result covers every kind of
            // intersection found; with no infos it stays None.
            Intersection result = Intersection.None;
            foreach(var visualInfo in GetVisualInfos()) {
                result |= visualInfo.IntersectsWithHorizontalRange(view, line, startColumnOffset, endColumnOffset);
            }
            return result;
        }

        public double GetLineTransformationBottomSpace(int line) {
            // Takes the largest bottom space among visible infos, not the sum; e.g. spaces 4 and
            // 10 give 10, and no visible info gives 0.
            double space = 0;
            foreach(var visualInfo in GetVisualInfos()) {
                if(!visualInfo.IsVisible)
                    continue;
                var currentBottomSpace = visualInfo.GetLineTransformationBottomSpace(line);
                space = Math.Max(space, currentBottomSpace);
            }
            return space;
        }
    }
}
