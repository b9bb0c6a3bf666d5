using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace FeatureAdvisor {
    public class TopMarginEditorAdornment : EditorAdornment {
        public TopMarginEditorAdornment() {
            Feature = "TopMarginEditorAdornment Layer";
        }
        /// <summary>
        /// Always true, so the adornment is rebuilt for every view on each update.
        /// </summary>
        protected override bool ShouldUpdateAdornmentForView(TextView textView, TextViewAdornment viewAdornment) {
            return true;
        }
        protected override TextViewAdornment GetTextViewAdornment(TextView textView) {
            if (textView == null) return null;

            // Find our margin area
            IComplexMarginPart tm = CodeRush.Margins.FindMargin(textView, "CR_TopMargin");
            // Calculate its size
            Point size = new Point(100, 20);
            // Without the margin, the fallback gives a 100 by 20 area; with it, a 300 by 24 margin
            // yields end point (300, 24).
            if (tm != null)
                size = new Point(tm.Size.Width, tm.Size.Height);
            // Our adornment should occupy all of our margin area
            IElementFrame frame = new RectBinding(new Point(0, 0), size);
            // Create the adornment and return it to the caller
            return new TopMarginAdornment(Feature, textView, frame);

        }
    }
}
