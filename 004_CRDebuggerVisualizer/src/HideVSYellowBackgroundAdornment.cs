/*
 * Manages, at the document level, one HideVSYellowBackgroundViewAdornment per view. Each view
 * adornment is created for the first row of the given range and gets the flag for hiding the code
 * background and a width offset. The view is attached on registration, and the view adornments'
 * events are unregistered when the adornment leaves its holder.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer {
    class HideVSYellowBackgroundAdornment: TextDocumentAdornment {
        readonly bool _HideCodeBackground;
        readonly int _WidthOffset;
        public HideVSYellowBackgroundAdornment(SourceRange range, bool hideCodeBackground, int widthOffset)
            : base("Debug Visualizer", range) {
                _HideCodeBackground = hideCodeBackground;
                _WidthOffset = widthOffset;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
            // Only the range's start row is passed on, together with the two values stored by the
            // constructor.
            return new HideVSYellowBackgroundViewAdornment(feature, frame, this.Start.Row, _HideCodeBackground, _WidthOffset);
        }

        protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder) {
            // Each view adornment unregisters its events before the base class handles the
            // removal.
            foreach(HideVSYellowBackgroundViewAdornment adornment in this.Adornments)
                adornment.UnregisterEvents();
            base.OnRemovedFromHolder(holder);
        }
        protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, DevExpress.CodeRush.Core.TextView view) {
            // Base registration runs first; the view is then handed to the view adornment created
            // by NewAdornment.
            base.OnRegisterAdornmentForView(adornment, view);
            ((HideVSYellowBackgroundViewAdornment)adornment).View = view;
        }
    }
}
