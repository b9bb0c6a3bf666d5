/*
 * Renders a strike-through over a bound frame by building a fresh painter on each Render call.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments.Painters;

namespace DevExpress.ZenmeRix.Adornments {
    public class StrikeThroughViewAdornment : CodeViewAdornment {
        public StrikeThroughViewAdornment(IElementFrame binding)
            : base(binding) {
        }
        #region Overrides
        #region Highlight
        /// <summary>
        /// Frame info is taken anew on every call, so the geometry matches the frame at render
        /// time; the painter gets the adornment's current fill and outline colors before drawing.
        /// </summary>
        public override void Render(IDrawingSurface context) {
            ViewElementFrameInfo viewInfo = GetViewElementFrameInfo();
            StrikeThroughAdornmentPainter adornmentPainter = new StrikeThroughAdornmentPainter(viewInfo);
            adornmentPainter.FillColor = FillColorProperty;
            adornmentPainter.OutlineColor = OutlineColorProperty;
            adornmentPainter.Render(context);
        }        
        #endregion
        #endregion
    }
}
