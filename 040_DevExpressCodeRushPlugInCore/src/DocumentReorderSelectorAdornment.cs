/*
 * Holds the selector position, arrow type and arrow flag for a document text range, and copies
 * them into each ReorderSelectorAdornment it builds for a view binding. The values are copied only
 * when NewAdornment runs, so changing these properties later does not update view adornments that
 * already exist.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.PlugInCore {
    public class DocumentReorderSelectorAdornment : TextDocumentAdornment {
        SelectorPosition _SelectorPosition;
        SelectorArrowType _SelectorArrowType;
        bool _ShowArrows;

        public DocumentReorderSelectorAdornment(string feature, DocPoint start, DocPoint end)
            : base(feature, start, end) {
        }
        /// <summary>
        /// Builds the per-view adornment and copies all three settings onto it before returning it.
        /// </summary>
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
            ReorderSelectorAdornment adornment = new ReorderSelectorAdornment(feature, binding);
            adornment.SelectorPosition = _SelectorPosition;
            adornment.SelectorArrowType = _SelectorArrowType;
            adornment.ShowArrows = _ShowArrows;
            return adornment;
        }

        /// <summary>
        /// This setter is the only way to set the position that NewAdornment copies.
        /// </summary>
        public SelectorPosition SelectorPosistion {
            set { _SelectorPosition = value; }
            get { return _SelectorPosition; }
        }
        public SelectorArrowType SelectorArrowType {
            set { _SelectorArrowType = value; }
            get { return _SelectorArrowType; }
        }
        public bool ShowArrows {
            set { _ShowArrows = value; }
            get { return _ShowArrows; }
        }
    };
}
