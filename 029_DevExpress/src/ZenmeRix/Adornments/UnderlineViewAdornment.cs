/*
 * Renders an underline for a bound frame by creating a painter on each Render call.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments.Painters;

namespace DevExpress.ZenmeRix.Adornments {
    public class UnderlineViewAdornment : CodeViewAdornment {
        public UnderlineViewAdornment(IElementFrame binding)
            : base(binding) {
        }

        #region Overrides
        #region Highlight
        public override void Render(IDrawingSurface context) {
            ViewElementFrameInfo viewInfo = GetViewElementFrameInfo();
            // The frame info is built fresh for this call, and the painter receives the frame's
            // range along with it, plus the current fill and outline colors.
            UnderlineAdornmentPainter adornmentPainter = new UnderlineAdornmentPainter(viewInfo, viewInfo.Range);
            adornmentPainter.FillColor = FillColorProperty;
            adornmentPainter.OutlineColor = OutlineColorProperty;
            adornmentPainter.Render(context);
        }        
        #endregion
        #endregion
    }
}
