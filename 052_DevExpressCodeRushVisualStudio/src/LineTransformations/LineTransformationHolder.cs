/*
 * Keeps per-line transforms for one feature, creating its map on the first write. Lines with the
 * identity transform (no top or bottom space, scale 1) are not stored. Any line without an entry
 * reads back as new LineTransform(1.0), so an absent line and an identity line look the same.
 */
using Microsoft.Internal.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Text.Formatting;

namespace DevExpress.CodeRush.VisualStudio.LineTransformations {
    internal class LineTransformationHolder {
        private HybridDictionary<int, LineTransform> lineTransformations;

        public void SetLineTransformation(int line, LineTransform lineTransform) {
            lineTransformations = lineTransformations ?? new HybridDictionary<int, LineTransform>();

            // Writing the identity removes the entry instead, so Count only counts lines whose
            // transform differs from the identity.
            if (lineTransform.BottomSpace == 0 &&
                lineTransform.TopSpace == 0 &&
                lineTransform.VerticalScale == 1) {
                lineTransformations.Remove(line);
                return;
            }

            lineTransformations[line] = lineTransform;
        }

        public void ClearLineTransformation(int line) {
            if (lineTransformations == null || !lineTransformations.ContainsKey(line))
                return;

            lineTransformations.Remove(line);
        }

        public LineTransform GetLineTransformation(int line) {
            LineTransform transformation;
            return lineTransformations == null || !lineTransformations.TryGetValue(line, out transformation) ? 
                new LineTransform(1.0d) 
                : transformation;
        }

        public int Count {
            get {
                return lineTransformations?.Count ?? 0;
            }
        }
    }
}
