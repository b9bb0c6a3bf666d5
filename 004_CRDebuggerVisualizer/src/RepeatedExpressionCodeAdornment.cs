/*
 * Shows repeated code text at a given location at the document level. Each view gets a
 * RepeatedExpressionCodeViewAdornment built from the location and the text. It receives its view
 * on registration and has its events unregistered on removal. For line transformation it shows on
 * transformed lines, arranged horizontally, without an extra bottom gap.
 */
namespace CR_DebuggerVisualizer {
    using DevExpress.ZenmeRix.Adornments;
    using DevExpress.ZenmeRix.Platform.Drawing;

    class RepeatedExpressionCodeAdornment: TextDocumentAdornment, IRequireLineTransformation {
        /// <summary>
        /// Text supplied by the caller and passed unchanged to every view adornment.
        /// </summary>
        readonly string _RepeatedCode;
        /// <summary>
        /// Its range is also the document range given to the base constructor.
        /// </summary>
        readonly AdornmentRect _Location;
        public RepeatedExpressionCodeAdornment(AdornmentRect repeatedCodeLocation, string repeatedCode)
            : base("Debug Visualizer", repeatedCodeLocation.Range) {

            _Location = repeatedCodeLocation;
            _RepeatedCode = repeatedCode;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
            return new RepeatedExpressionCodeViewAdornment(feature, frame, _Location, _RepeatedCode);
        }
        protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, DevExpress.CodeRush.Core.TextView view) {
            // Base registration runs first, then the view is stored; the cast matches the type
            // NewAdornment creates.
            base.OnRegisterAdornmentForView(adornment, view);
            ((RepeatedExpressionCodeViewAdornment)adornment).View = view;
        }
        protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder) {
            // Each view adornment drops its event registrations before the base class handles the
            // removal.
            foreach(RepeatedExpressionCodeViewAdornment adornment in this.Adornments)
                adornment.UnregisterEvents();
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
            get { return true; }
        }

        public bool NeedsAdditionalBottomGap {
            get { return false; }
        }

        #endregion
    }
}
