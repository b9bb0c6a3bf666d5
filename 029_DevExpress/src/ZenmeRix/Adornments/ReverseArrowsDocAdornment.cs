/*
 * Document-level adornment over a source range that creates a ReverseArrowsViewAdornment for each
 * bound text view and passes the feature name on to it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
    public class ReverseArrowsDocAdornment : CodeDocumentAdornment {
        public ReverseArrowsDocAdornment (SourceRange range)
            : base(range) {
        }
        #region Overrides                
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
            return new ReverseArrowsViewAdornment(feature, frame);
        }
        #endregion
    }
}
