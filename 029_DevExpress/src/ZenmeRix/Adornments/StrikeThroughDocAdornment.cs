/*
 * Document-level adornment over a source range whose per-view adornment is a
 * StrikeThroughViewAdornment on the given frame; the feature name is not passed on to it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
    public class StrikeThroughDocAdornment : CodeDocumentAdornment {
        public StrikeThroughDocAdornment(SourceRange range)
            : base(range) {
        }
        #region Overrides
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
            return new StrikeThroughViewAdornment(frame);
        }
        #endregion
    }
}
