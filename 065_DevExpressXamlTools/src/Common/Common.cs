/*
 * Helpers shared by the GDI-to-WPF conversion: a tolerance comparison for doubles, transform
 * conversion between a WPF Matrix and the GDI XFORM struct, a cached query of screen size in
 * pixels and millimetres, and mapping of GDI RECTL rectangles to WPF Rect values. The screen sizes
 * are read once into static fields and returned from them afterwards.
 */
using DevExpress.XamlTools.Metafile;
using static DevExpress.XamlTools.Common.GdiWrapper;
using System;
using System.Windows;
using System.Windows.Media;

using _Size = System.Windows.Size;
namespace DevExpress.XamlTools.Common {
	internal class DoubleUtil
	{
		public static bool IsSame(double a, double b)
		{
			return IsZero(a - b);
		}
		public static bool IsZero(double value)
		{
			// The tolerance is ten times double machine epsilon, about 2.2E-15 absolute. So 1.0
			// and 1.0 + 1E-16 count as the same, while 1.0 and 1.000001 do not.
			return Math.Abs(value) < 10d * 2.2204460492503131E-16;
		}
	}

	internal class GdiHelper
	{
		private static _Size _pixelSize;
		private static _Size _millimeterSize;

		public static XFORM ConvertFromWpfMatrix(System.Windows.Media.Matrix matrix)
		{
			XFORM result = new XFORM();
			result.eM11 = Convert.ToSingle(matrix.M11);
			result.eM12 = Convert.ToSingle(matrix.M12);
			result.eM21 = Convert.ToSingle(matrix.M21);
			result.eM22 = Convert.ToSingle(matrix.M22);
			result.eDx = Convert.ToSingle(matrix.OffsetX);
			result.eDy = Convert.ToSingle(matrix.OffsetY);
			// Only the four scale and rotation terms are snapped to zero when below 1E-6 in
			// magnitude, so float residues such as the cosine of a 90-degree rotation become exact
			// zeros. The offsets are kept as converted.
			if (Math.Abs(result.eM11) < 0.000001)
				result.eM11 = 0;
			if (Math.Abs(result.eM12) < 0.000001)
				result.eM12 = 0;
			if (Math.Abs(result.eM22) < 0.000001)
				result.eM22 = 0;
			if (Math.Abs(result.eM21) < 0.000001)
				result.eM21 = 0;
			return result;
		}

		/// <summary>
		/// Passing the bitmap's own width and height makes the aspect ratios match in
		/// ConvertToWpfBitmapImage, so it decodes at the original pixel size.
		/// </summary>
		public static System.Windows.Media.Imaging.BitmapSource ConvertToBitmapSource(System.Drawing.Bitmap sourceBitmap) {
			return GdiConverter.ImageConverter.ConvertToWpfBitmapImage(sourceBitmap, Convert.ToDouble(sourceBitmap.Width), Convert.ToDouble(sourceBitmap.Height));
		}

		public static System.Windows.Media.Matrix ConvertToWpfMatrix(XFORM xform)
		{
			return new System.Windows.Media.Matrix(xform.eM11, xform.eM12, xform.eM21, xform.eM22, xform.eDx, xform.eDy);
		}
		public static void GetCurrentScreenSizes(out _Size pixelSize, out _Size millimeterSize)
		{
			// A zero width or height means the sizes have not been read yet. After one successful
			// read, later calls skip the device context and return the stored values.
			if (_pixelSize.Width == 0 || _pixelSize.Height == 0)
			{
				var handleOfDesktop = IntPtr.Zero;
				// A zero window handle asks for the device context of the whole screen. The
				// finally block releases it even if a GetDeviceCaps call throws.
				var dC = User32Wrapper.GetDC(handleOfDesktop);
				try
				{
					int widthPx = GdiWrapper.GetDeviceCaps(dC, DeviceCapIndex.HorzRes);
					int heightPx = GdiWrapper.GetDeviceCaps(dC, DeviceCapIndex.VertRes);
					int widthMm = GdiWrapper.GetDeviceCaps(dC, DeviceCapIndex.HorzSize);
					int heightMm = GdiWrapper.GetDeviceCaps(dC, DeviceCapIndex.VertSize);
					_pixelSize = new _Size(widthPx, heightPx);
					_millimeterSize = new _Size(widthMm, heightMm);
				}
				finally
				{
					User32Wrapper.ReleaseDC(handleOfDesktop, dC);
				}
			}
			pixelSize = _pixelSize;
			millimeterSize = _millimeterSize;
		}
		
		public static Rect GetRect(
			RECTL gdiRectangle, Context currentContext)
		{
			Rect wpfRectangle = new Rect();
			int left, right;
			// The inversion flags only swap which edge is read first. The comparisons below then
			// take the smaller edge as origin and the difference as size, so left 10 and right 4
			// give X 4 and Width 6.
			if (currentContext.IsXAxisInverted)
			{
				left = gdiRectangle.right;
				right = gdiRectangle.left;
			}
			else
			{
				left = gdiRectangle.left;
				right = gdiRectangle.right;
			}
			int top, bottom;
			if (currentContext.IsYAxisInverted)
			{
				top = gdiRectangle.bottom;
				bottom = gdiRectangle.top;
			}
			else
			{
				top = gdiRectangle.top;
				bottom = gdiRectangle.bottom;
			}
			if (left < right)
			{
				wpfRectangle.X = left;
				wpfRectangle.Width = right - left;
			}
			else
			{
				wpfRectangle.X = right;
				wpfRectangle.Width = left - right;
			}
			if (top < bottom)
			{
				wpfRectangle.Y = top;
				wpfRectangle.Height = bottom - top;
			}
			else
			{
				wpfRectangle.Y = bottom;
				wpfRectangle.Height = top - bottom;
			}
			return wpfRectangle;
		}

		/// <summary>
		/// Unlike GetRect, the origin is the left and top as given and only the size is made
		/// non-negative, so left 10 and right 4 give X 10 and Width 6.
		/// </summary>
		public static Rect GetRectSafe(RECTL gdiRectangle)
		{
			Rect wpfRectangle = new Rect();
			double width = gdiRectangle.right - gdiRectangle.left;
			double height = gdiRectangle.bottom - gdiRectangle.top;
			if (width < 0)
				width = -width;
			if (height < 0)
				height = -height;
			wpfRectangle.X = gdiRectangle.left;
			wpfRectangle.Y = gdiRectangle.top;
			wpfRectangle.Width = width;
			wpfRectangle.Height = height;
			return wpfRectangle;
		}
	}
}
