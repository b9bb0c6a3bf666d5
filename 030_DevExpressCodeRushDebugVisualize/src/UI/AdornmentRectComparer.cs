/*
 * Orders adornment rectangles by their line-position spans through one shared comparer, placing
 * null before any non-null rectangle and treating two nulls as equal.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using System.Collections.Generic;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	class AdornmentRectComparer : IComparer<AdornmentRect> {
		public static readonly IComparer<AdornmentRect> Instance = new AdornmentRectComparer();
		/// <summary>
		/// The private constructor makes Instance the only way to get this comparer.
		/// </summary>
		AdornmentRectComparer() { }

		public int Compare(AdornmentRect x, AdornmentRect y) {
			if(x == null && y == null)
				return 0;
			if(x == null)
				return -1;
			if(y == null)
				return 1;
			return LinePositionSpanComparer.Default.Compare(x.LineSpan, y.LineSpan);
		}
	}
}
