/*
 * Paints a background that fades into the editor's background color around an adornment.
 * RenderFadeOutBackground fills the rectangle at full opacity, then calls RenderBorder over and
 * over to draw rings one unit further out, each fainter than the last. RenderBorder works on the
 * rectangle, opacity and per-side counts through ref parameters, so each call continues from the
 * state left by the previous one.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
namespace CR_DebuggerVisualizer {
	class FadeOutAdornmentBackgroundPainter {

		public void RenderFadeOutBackground(IDrawingSurface context, Rect adornmentRect, double? leftSpaceToFadeOut, double? rightSpaceToFadeOut, double? topSpaceToFadeOut) {
			var fillRect = new Rect(adornmentRect.Location.Offset(0, 1), new Size(adornmentRect.Width, adornmentRect.Height - 1));
			double opacity = 1;
			Color fillColor = Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor);
			// The top allowance is reduced by one and capped at 15, with 15 used when it is null;
			// for example, 5 gives 4. This value goes into RenderBorder's top count, and the
			// bottom count is always 15.
			double bottomSpaceToFadeOut = Math.Min(15, topSpaceToFadeOut - 1 ?? 15);
			double bottomOrTopSpaceToFadeOut = 15;
			double leftOrRightSpaceToFadeOut = Math.Min(15, leftSpaceToFadeOut ?? 15);
			double rightSpace = Math.Min(15, rightSpaceToFadeOut ?? 15);
			context.DrawRectangle(fillColor, opacity, fillColor, opacity, 1, fillRect);
			// The first five rings use opacities 1, 0.95, 0.9, 0.85 and 0.8, which leaves 0.75.
			// The loop below then steps by 0.1 until opacity is no longer positive, which takes
			// about eight more rings.
			for(int index = 0 ; index < 5 ; ++index)
				RenderBorder(context, fillColor, 0.05, ref fillRect, ref leftOrRightSpaceToFadeOut, ref rightSpace, ref bottomSpaceToFadeOut, ref bottomOrTopSpaceToFadeOut, ref opacity);
			while(opacity > 0) {
				RenderBorder(context, fillColor, 0.1, ref fillRect, ref leftOrRightSpaceToFadeOut, ref rightSpace, ref bottomSpaceToFadeOut, ref bottomOrTopSpaceToFadeOut, ref opacity);
			}
		}
		static void RenderBorder(IDrawingSurface context, Color color, double diff, ref Rect rect, ref double leftSpaceToFadeOut, ref double rightSpaceToFadeOut, ref double topSpaceToFadeOut, ref double bottomSpaceToFadeOut, ref double opacity) {
			// A side moves outward by one unit only while its remaining count is positive. With a
			// left count of 3, the left edge grows for three rings and then stays fixed with no
			// more lines drawn.
			double leftOffset = leftSpaceToFadeOut > 0 ? 1 : 0;
			double rightOffset = rightSpaceToFadeOut > 0 ? 1 : 0;
			double topOffset = topSpaceToFadeOut > 0 ? 1 : 0;
			double bottomOffset = bottomSpaceToFadeOut > 0 ? 1 : 0;
			Point topLeftPoint = new Point(rect.Left - leftOffset, rect.Top - topOffset);
			Point bottomLeftPoint = new Point(rect.Left - leftOffset, rect.Bottom + bottomOffset);
			Point topRightPoint = new Point(rect.Right + rightOffset, rect.Top - topOffset);
			Point bottomRightPoint = new Point(rect.Right + rightOffset, rect.Bottom + bottomOffset);
			if(leftOffset > 0) {
				context.DrawLine(color, topLeftPoint, bottomLeftPoint, opacity, 1);
			}
			if(rightSpaceToFadeOut > 0) {
				context.DrawLine(color, topRightPoint, bottomRightPoint, opacity, 1);
			}
			if(topOffset > 0) {
				context.DrawLine(color, topLeftPoint, topRightPoint, opacity, 1);
			}
			if(bottomOffset > 0) {
				// The bottom line is extended half a unit at each end.
				context.DrawLine(color, bottomLeftPoint.Offset(-0.5, 0), bottomRightPoint.Offset(0.5, 0), opacity, 1);
			}
			// The rectangle grows to enclose the ring just drawn, so the next call draws one unit
			// further out.
			rect = new Rect(topLeftPoint, new Size(rect.Width + leftOffset + rightOffset, rect.Height + topOffset + bottomOffset));
			--leftSpaceToFadeOut;
			--rightSpaceToFadeOut;
			--topSpaceToFadeOut;
			--bottomSpaceToFadeOut;
			opacity -= diff;
		}
	}
}
