/*
 * Renders an arrow adornment for a bound element frame. The adornment holds no drawing state: each
 * Render builds an Arrow180AdornmentPainter from the frame's view info.
 */
using System;

using DevExpress.ZenmeRix.Adornments.Painters;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
    public class Arrow180ViewAdornment : CodeViewAdornment {
        /// <summary>
        /// The single-argument constructor forwards string.Empty as the feature to the two-argument
        /// constructor.
        /// </summary>
        public Arrow180ViewAdornment(IElementFrame binding) : this(string.Empty, binding) {
        }

        public Arrow180ViewAdornment(string feature, IElementFrame binding)
            : base(feature, binding) {
        }

        public override void Render(IDrawingSurface context) {
            ViewElementFrameInfo info = GetViewElementFrameInfo();
            Arrow180AdornmentPainter painter = new Arrow180AdornmentPainter(info, info.Range.Start);
            painter.FillColor = FillColorProperty;
            painter.OutlineColor = OutlineColorProperty;
            painter.Render(context);
        }
    }
}
