/*
 * Converts values between the platform's drawing types and their WPF counterparts: colors, points,
 * rectangles, point lists, cursors and images. Color, point and rect conversions copy fields one
 * to one, and cursors are matched by name with Arrow as the fallback. Image conversions prefer a
 * representation already stored in the Drawing.Image; otherwise they convert through PNG in memory
 * and store the result back in it, so later calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Windows.Input;


namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	using Drawing = DevExpress.ZenmeRix.Platform.Drawing;
	using Color = System.Windows.Media.Color;
	using Point = System.Windows.Point;
	using Rect = System.Windows.Rect;
	using Image = System.Drawing.Image;

	public class WpfUtils {
		public static Color ToWpfColor(Drawing.Color color) {
			return Color.FromArgb(color.A, color.R, color.G, color.B);
		}
		public static Drawing.Color FromWpfColor(Color color) {
			return Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
		}
		public static Point ToWpfPoint(Drawing.Point point) {
			return new Point((double)point.X, (double)point.Y);
		}
		public static Drawing.Point FromWpfPoint(Point point) {
			return new Drawing.Point((Coordinate)point.X, (Coordinate)point.Y);
		}
		public static Rect ToWpfRect(Drawing.Rect rect) {
			return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
		}
		public static Drawing.Rect FromWpfRect(Rect rect) {
			return new Drawing.Rect(rect.X, rect.Y, rect.Width, rect.Height);
		}
		public static Int32Rect ToWpfInt32Rect(Drawing.Rect rect) {
			// Casting to int truncates toward zero, so an X of 2.7 becomes 2 and -1.5 becomes -1;
			// width and height are truncated the same way, not rounded.
			return new Int32Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
		}
		public static Drawing.Rect FromWpfInt32Rect(Int32Rect rect) {
			return new Drawing.Rect(rect.X, rect.Y, rect.Width, rect.Height);
		}
		public static Point[] ToWpfPoints(IEnumerable<Drawing.Point> points) {
			List<Point> wpfPoints = new List<Point>();
			foreach(Drawing.Point point in points)
				wpfPoints.Add(WpfUtils.ToWpfPoint(point));
			return wpfPoints.ToArray();
		}

		/// <summary>
		/// Looks up a public static property on Cursors whose name equals the enum value's name and
		/// returns its value; no such property, no getter or any exception yields Cursors.Arrow.
		/// </summary>
		public static System.Windows.Input.Cursor ToWpfCursor(Drawing.Cursor cursor) {
			try {
				Type cursorsType = typeof(System.Windows.Input.Cursors);
				PropertyInfo property = cursorsType.GetProperty(cursor.ToString());
				if(property == null) return System.Windows.Input.Cursors.Arrow;
				MethodInfo getMethod = property.GetGetMethod();
				if(getMethod == null) return System.Windows.Input.Cursors.Arrow;
				return getMethod.Invoke(null, null) as System.Windows.Input.Cursor;
			} catch {
				return System.Windows.Input.Cursors.Arrow;
			}
		}
		/// <summary>
		/// Parses the cursor's ToString text as a Drawing.Cursor name, case-sensitively; empty
		/// text, a name not in the enum, or a null cursor (whose ToString call throws) all give
		/// Drawing.Cursor.Arrow.
		/// </summary>
		public static Drawing.Cursor FromWpfCursor(System.Windows.Input.Cursor cursor) {
			try {
				string cursorName = cursor.ToString();
				if(String.IsNullOrEmpty(cursorName)) return Drawing.Cursor.Arrow;
				cursorName = cursorName.Trim();
				return (Drawing.Cursor)Enum.Parse(typeof(Drawing.Cursor), cursorName);
			} catch {
				return Drawing.Cursor.Arrow;
			}
		}
		public static Drawing.Image FromWpfImageSource(ImageSource imageSource) {
			if(imageSource == null) return null;
			return new Drawing.Image(imageSource);
		}
		public static ImageSource ToWpfImageSource(Drawing.Image image) {
			if(image == null) return null;
			ImageSource imageSource = image.GetSpecificImage<ImageSource>() as ImageSource;
			if(imageSource != null) return imageSource;
			Image gdiImage = image.GetSpecificImage<Image>() as Image;
			if(gdiImage == null) return null;
			imageSource = ToWpfImageSource(gdiImage);
			// Storing the converted source in the Drawing.Image lets the next call return it from
			// the first lookup instead of converting again.
			if(imageSource != null) image.AddSpecificImage(imageSource);
			return imageSource;
		}
		/// <summary>
		/// Encodes the GDI image to PNG in memory and decodes it with WPF, returning the first
		/// frame, or null when the decoder yields none.
		/// </summary>
		private static ImageSource ToWpfImageSource(Image image){
			if(image == null) return null;
			MemoryStream stream = new MemoryStream();
			image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			if(decoder != null && decoder.Frames.Count > 0) return decoder.Frames[0];
			return null;
		}
		#region Gdi image
		public static Drawing.Image FromGdiImage(Image gdiImage) {
			if(gdiImage == null) return null;
			return new Drawing.Image(gdiImage);
		}
		public static Image ToGdiImage(Drawing.Image image) {
			if(image == null) return null;
			Image gdiImage = image.GetSpecificImage<Image>() as Image;
			if(gdiImage != null) return gdiImage;
			// Only a BitmapSource can be encoded here; any other ImageSource kind gives null.
			BitmapSource bitmapSource = image.GetSpecificImage<ImageSource>() as BitmapSource;
			if(bitmapSource == null) return null;
			MemoryStream stream = new MemoryStream();
			PngBitmapEncoder encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
			encoder.Save(stream);
			// GDI+ requires the source stream to stay open while the image is in use, and the
			// stream is left undisposed.
			gdiImage = Image.FromStream(stream);
			if(gdiImage != null) image.AddSpecificImage(gdiImage);
			return gdiImage;
		}
		#endregion
	}
}
