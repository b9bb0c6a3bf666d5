/*
 * Document-level adornment over a source range that creates an UnderlineViewAdornment for each
 * bound view; the feature name is not passed on.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
    public class UnderlineDocAdornment : CodeDocumentAdornment {
        public UnderlineDocAdornment(SourceRange range)
            : base(range) {
        }

        #region Overrides
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
            return new UnderlineViewAdornment(frame);
        }
        #endregion
    }
}
