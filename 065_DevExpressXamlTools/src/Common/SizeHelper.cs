/*
 * Size validation and scaling helpers, where a dimension counts as valid only if it is finite and
 * greater than zero.
 */
using System;
using System.Windows;

namespace DevExpress.XamlTools.Common {
	internal static class SizeHelper {
		public static Boolean IsValidSize(Size size) {
			return IsValidWidthHeight(size.Width) && IsValidWidthHeight(size.Height);
		}
		public static Boolean IsValidWidthHeight(Double widthOrHeight) {
			return !Double.IsNaN(widthOrHeight) && !Double.IsInfinity(widthOrHeight) && widthOrHeight > 0;
		}
		/// <summary>
		/// With one valid new dimension, the other is scaled to keep the aspect ratio, so an
		/// original of 200x100 with newWidth 50 gives 50x25. With neither valid, the original size
		/// is returned, or Size.Empty when returnEmptyIfNoNewSize is set.
		/// </summary>
		public static Size GetNewSize(Size originalSize, Double newWidth, Double newHeight, Boolean returnEmptyIfNoNewSize) {
			Size result;
			Boolean hasNewWidth = IsValidWidthHeight(newWidth);
			Boolean hasNewHeight = IsValidWidthHeight(newHeight);
			double width, height;
			if(hasNewWidth & hasNewHeight) {
				width = newWidth;
				height = newHeight;
			} else if (hasNewWidth) {
				width = newWidth;
				height = newWidth / originalSize.Width * originalSize.Height;
			} else if(hasNewHeight) {
				width = newHeight / originalSize.Height * originalSize.Width;
				height = newHeight;
			} else {
				width = originalSize.Width;
				height = originalSize.Height;
			}
			if(hasNewWidth | hasNewHeight || !returnEmptyIfNoNewSize) {
				result = new Size(width, height);
			} else {
				result = Size.Empty;
			}
			return result;
		}
	}
}
