/*
 * Draws two arrows from the start of the bound element's range. Both take the adornment's fill and
 * outline colours. The first arrow is placed one column in and lifted half a line. The second is
 * inverted, placed three columns in and shifted one and a half lines the other way, so the two
 * arrows straddle the text.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments.Painters;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
	public class ReverseArrowsViewAdornment : CodeViewAdornment {
		public ReverseArrowsViewAdornment(IElementFrame binding)
			: this(string.Empty, binding) {
		}

		public ReverseArrowsViewAdornment(string feature, IElementFrame binding)
			: base(feature, binding) {
		}

		public override void Render(IDrawingSurface context) {
			ViewElementFrameInfo info = GetViewElementFrameInfo();
			SourcePoint arrowLocation = info.Range.Start;
			// The arrows are placed relative to the range start rather than at it: the first sits
			// one column right of the start, and the second sits two columns further.
			SourcePoint leftMostArrowLocation = new SourcePoint(arrowLocation.Line, arrowLocation.Offset + 1);
			ReverseArrowPainter rightToLeftArrow = new ReverseArrowPainter(info, leftMostArrowLocation);
			// The vertical offset is negative half the line height, so with a line height of 16
			// this is -8.
			rightToLeftArrow.VerticalOffset = -(info.TextView.LineHeight / 2);
			rightToLeftArrow.FillColor = FillColorProperty;
			rightToLeftArrow.OutlineColor = OutlineColorProperty;
			rightToLeftArrow.Render(context);

			SourcePoint rightMostArrowLocation = new SourcePoint(arrowLocation.Line, arrowLocation.Offset + 3);
			ReverseArrowPainter leftToRightArrow = new ReverseArrowPainter(info, rightMostArrowLocation);
			// With a line height of 16 this is 3 * 8 = 24, which puts the arrow one and a half
			// lines from its line.
			leftToRightArrow.VerticalOffset = 3 * (info.TextView.LineHeight / 2);
			leftToRightArrow.IsInverted = true;
			leftToRightArrow.FillColor = FillColorProperty;
			leftToRightArrow.OutlineColor = OutlineColorProperty;
			leftToRightArrow.Render(context);
		}
	}
}
