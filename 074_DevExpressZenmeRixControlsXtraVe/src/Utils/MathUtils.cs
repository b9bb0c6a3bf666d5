/*
 * Clamps value into [min, max]; if min exceeds max, min wins.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public class MathUtils {
		public static int FitBounds(int value, int min, int max) {
			return Math.Max(min, Math.Min(value, max));
		}
	}
}
