/*
 * Converts points between GDI integer and WPF double coordinates, and answers region queries for
 * text-view lines by delegating to the owning WpfTextView.
 */
using System;
using DevExpress.CodeRush.Core;
using SourcePoint = DevExpress.CodeRush.StructuralParser.SourcePoint;

namespace DevExpress.ZenmeRix.Wpf.TextViews {
	public static class WpfDrawingHelper {
		public static System.Windows.Point ToWpfPoint(System.Drawing.Point gdiPoint) {
			// Adds half a unit to place the WPF point at the GDI pixel's center, so (3,4) becomes
			// (3.5,4.5).
			return new System.Windows.Point(gdiPoint.X + 0.5, gdiPoint.Y + 0.5);
		}
		public static System.Drawing.Point ToGdiPoint(System.Windows.Point wpfPoint) {
			double dX = wpfPoint.X;
			double dY = wpfPoint.Y;
			double dDeltaX = 0.99;
			double dDeltaY = 0.99;
			if(dX < 0) {
				dDeltaX = -0.99;
			}
			if(dY < 0) {
				dDeltaY = -0.99;
			}
			// Adding 0.99 in the sign's direction and then truncating rounds away from zero unless
			// the fraction is under 0.01: 2.5 gives 3, -2.5 gives -3, 2.005 gives 2.
			int x = Convert.ToInt32(Math.Truncate(dX + dDeltaX));
			int y = Convert.ToInt32(Math.Truncate(dY + dDeltaY));
			return new System.Drawing.Point(x, y);
		}
	}
	public class WpfTextViewLines : TextViewLines {
		internal WpfTextViewLines(TextView view)
			: base(view) {
		}
		public override bool StartsRegion(int lineNumber) {
			WpfTextView textView = TextView as WpfTextView;
			// If the view is not a WpfTextView, every override here returns false.
			return (textView != null) ? textView.StartsRegion(lineNumber) : false;
		}
		public override bool EndsRegion(int lineNumber) {
			WpfTextView textView = TextView as WpfTextView;
			return (textView != null) ? textView.EndsRegion(lineNumber) : false;
		}
		public override bool InCollapsedRegion(int lineNumber) {
			WpfTextView textView = TextView as WpfTextView;
			return (textView != null) ? textView.InCollapsedRegion(lineNumber) : false;
		}
		public override bool InCollapsedRegion(SourcePoint pos, bool checkStart, bool checkEnd) {
			WpfTextView textView = TextView as WpfTextView;
			return (textView != null) ? textView.InCollapsedRegion(pos, checkStart, checkEnd) : false;
		}
	}
}
