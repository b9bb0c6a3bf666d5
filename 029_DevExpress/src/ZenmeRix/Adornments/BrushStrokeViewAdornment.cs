/*
 * Draws a brush-stroke adornment for a bound code element: Render takes the element's frame info
 * and passes its range and the fill and outline colors to a painter.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments.Painters;
using DevExpress.ZenmeRix.Platform.Drawing;
namespace DevExpress.ZenmeRix.Adornments {
	public class BrushStrokeViewAdornment : CodeViewAdornment {
		/// <summary>
		/// The feature defaults to an empty string.
		/// </summary>
		public BrushStrokeViewAdornment(IElementFrame binding)
			: this(string.Empty, binding) { }
		public BrushStrokeViewAdornment(string feature, IElementFrame binding)
			: base(feature, binding) { }
		public override void Render(IDrawingSurface context) {
			ViewElementFrameInfo info = GetViewElementFrameInfo();
			// The painter draws over the frame's own range.
			var painter = new BrushStrokeAdornmentPainter(info, info.Range);
			painter.FillColor = FillColorProperty;
			painter.OutlineColor = OutlineColorProperty;
			painter.Render(context);
		}
	}
}
