/*
 * Shows an expression line for one location at the document level. For each view it creates an
 * ExpressionLineViewAdornment from the stored location, node state and evaluation result, and it
 * cleans up every view adornment when removed from its holder. Through IRequireLineTransformation
 * it asks to be shown on transformed lines, not arranged horizontally and without an extra bottom
 * gap.
 */
namespace CR_DebuggerVisualizer {
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;

    using DevExpress.ZenmeRix.Platform.Drawing;

    class ExpressionLineAdornment: TextDocumentAdornment, IRequireLineTransformation {

        /// <summary>
        /// Supplies the document range passed to the base constructor, and is exposed as a plain
        /// AdornmentRect through Location.
        /// </summary>
        readonly ValueAdornmentRect _Location;
        readonly ExpressionTreeNodeState _State;
        readonly IExpressionResult _Result;

        public ExpressionLineAdornment(ValueAdornmentRect location, ExpressionTreeNodeState state, IExpressionResult result)
            : base("Debug Visualizer", location.Range) {

            _Location = location;
            _Result = result;
            _State = state;
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
            return new ExpressionLineViewAdornment(feature, frame, _Location, _State, _Result);
        }
        protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder) {
            // Each view adornment is cleaned up before the base class handles the removal.
            foreach (ExpressionLineViewAdornment adornment in Adornments)
                adornment.CleanUp();
            base.OnRemovedFromHolder(holder);
        }

        public AdornmentRect Location {
            get { return _Location; }
        }

        #region IRequireLineTransformation Members

        public bool ShowOnTransformedLine {
            get { return true; }
        }

        public bool ArrangeHorizontally {
            get { return false; }
        }

        public bool NeedsAdditionalBottomGap {
            get { return false; }
        }

        #endregion
    }
}
