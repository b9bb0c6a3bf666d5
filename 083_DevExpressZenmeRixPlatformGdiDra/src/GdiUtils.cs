/*
 * Converts between the platform's drawing types and their System.Drawing or Windows Forms
 * equivalents, and builds GDI+ pens and brushes from platform colors, opacity and line styles. The
 * opacity overloads pass through GetOpacityColor, which replaces the alpha channel, before the
 * GDI+ object is made. Cursors convert by name, through reflection one way and enum parsing the
 * other, and fall back to the default cursor on any failure. Pens and brushes are returned as new
 * GDI+ objects for the caller to dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Image = System.Drawing.Image;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
	public static class GdiUtils {
		#region Convertions
		public static DashStyle ToDashStyle( LineStyle lineStyle ) {
			switch ( lineStyle ) {
				case LineStyle.Solid:
					return DashStyle.Solid;
				case LineStyle.Dash:
					return DashStyle.Dash;
				case LineStyle.DashDot:
					return DashStyle.DashDot;
				case LineStyle.DashDotDot:
					return DashStyle.DashDotDot;
				case LineStyle.Dot:
					return DashStyle.Dot;
			}
			// Any other style falls back to Solid.
			return DashStyle.Solid;
		}
		public static Color ToGdiColor( DevExpress.ZenmeRix.Platform.Drawing.Color color ) {
			return Color.FromArgb( color.A, color.R, color.G, color.B );
		}
		public static DevExpress.ZenmeRix.Platform.Drawing.Color FromGdiColor( Color color ) {
			return DevExpress.ZenmeRix.Platform.Drawing.Color.FromArgb( color.A, color.R, color.G, color.B );
		}
		public static DevExpress.ZenmeRix.Platform.Drawing.Point FromGdiPoint( Point point ) {
			return new DevExpress.ZenmeRix.Platform.Drawing.Point( point.X, point.Y );
		}
		public static DevExpress.ZenmeRix.Platform.Drawing.Point FromGdiPointF( PointF point ) {
			return new DevExpress.ZenmeRix.Platform.Drawing.Point( point.X, point.Y );
		}
		public static DevExpress.ZenmeRix.Platform.Drawing.Rect FromGdiRectangle( Rectangle rect ) {
			return new Rect( rect.X, rect.Y, rect.Width, rect.Height );
		}
		/// <summary>
		/// The Rect is returned boxed as object, so callers must cast it back.
		/// </summary>
		public static Object FromGdiRectangleF( RectangleF rect ) {
			return new DevExpress.ZenmeRix.Platform.Drawing.Rect(rect.X, rect.Y, rect.Width, rect.Height);
		}
		public static Point ToGdiPoint( DevExpress.ZenmeRix.Platform.Drawing.Point point ) {
			return new Point( (int)point.X, (int)point.Y );
		}
		public static PointF ToGdiPointF( DevExpress.ZenmeRix.Platform.Drawing.Point point ) {
			return new PointF( (float)point.X, (float)point.Y );
		}
		public static Rectangle ToGdiRectangle( Rect rect ) {
			if ( rect.IsEmpty )
				return Rectangle.Empty;
			// The casts truncate toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
			return new Rectangle( (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height );
		}
		/// <summary>
		/// The RectangleF is returned boxed; GdiDrawingVisual casts it back before use.
		/// </summary>
		public static object ToGdiRectangleF(Rect rect) {
			return new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
		}
		public static PointF[] ToGdiPointsF( IEnumerable<DevExpress.ZenmeRix.Platform.Drawing.Point> points ) {
			List<PointF> list = new List<PointF>();
			foreach ( var p in points )
				list.Add( ToGdiPointF( p ) );
			return list.ToArray();
		}
		public static Point[] ToGdiPoints( IEnumerable<DevExpress.ZenmeRix.Platform.Drawing.Point> points ) {
			List<Point> list = new List<Point>();
			foreach ( var p in points )
				list.Add( ToGdiPoint( p ) );
			return list.ToArray();
		}
		#endregion
		public static Pen CreateGdiPen(DevExpress.ZenmeRix.Platform.Drawing.Color color) {
			Color gdiColor = ToGdiColor(color);
			Pen pen = new Pen(gdiColor);
			return pen;
		}
		/// <summary>
		/// A null color gives a null pen, and a null thickness keeps the pen's default width of 1.
		/// </summary>
		public static Pen CreateGdiPen(ColorProperty color, DoubleProperty opacity, DoubleProperty thickness) {
			Pen pen = null;
			if ( color == null )
				return pen;
			DevExpress.ZenmeRix.Platform.Drawing.Color colorResult = GetColor( color, opacity );
			pen = CreateGdiPen( colorResult );
			if ( thickness != null )
				pen.Width = (float)thickness.Value;
			return pen;
		}
		public static Pen CreateGdiPen(DevExpress.ZenmeRix.Platform.Drawing.Color color, double thickness) {
			return CreateGdiPen(color, thickness, LineStyle.Solid);
		}
		public static Pen CreateGdiPen(DevExpress.ZenmeRix.Platform.Drawing.Color color, double thickness, LineStyle lineStyle) {
			Color gdiColor = ToGdiColor(color);
			DashStyle style = ToDashStyle(lineStyle);
			var pen = new Pen(gdiColor, (float)thickness) { 
				DashStyle = style
			};
			return pen;
		}
		/// <summary>
		/// color must not be null; a null opacity keeps the color's own alpha.
		/// </summary>
		public static DevExpress.ZenmeRix.Platform.Drawing.Color GetColor( ColorProperty color, DoubleProperty opacity ) {
			if ( opacity != null )
				return GetOpacityColor( color.Value, opacity.Value );
			return color.Value;
		}
		/// <summary>
		/// The alpha becomes 255 times opacity, truncated: 0.5 gives 127, and anything above 1,
		/// such as 1.5, is capped to 255.
		/// </summary>
		public static DevExpress.ZenmeRix.Platform.Drawing.Color GetOpacityColor( DevExpress.ZenmeRix.Platform.Drawing.Color color, double opacity ) {
			if ( opacity > 1 )
				opacity = 1;
			return DevExpress.ZenmeRix.Platform.Drawing.Color.FromArgb( (int)( 255 * opacity ), color );
		}
		public static SolidBrush CreateGdiSolidBrush(DevExpress.ZenmeRix.Platform.Drawing.Color color) {
			Color gdiColor = ToGdiColor(color);
			return new SolidBrush(gdiColor);
		}
		public static System.Drawing.Brush CreateGdiSolidBrush( DevExpress.ZenmeRix.Platform.Drawing.Color color, double opacity ) {
			DevExpress.ZenmeRix.Platform.Drawing.Color colorResult = GetOpacityColor( color, opacity );
			return CreateGdiSolidBrush( colorResult );
		}
		public static System.Drawing.Brush CreateGdiGradientBrush( DevExpress.ZenmeRix.Platform.Drawing.Rect rect, DevExpress.ZenmeRix.Platform.Drawing.Color startColor, DevExpress.ZenmeRix.Platform.Drawing.Color endColor ) {
			Rectangle gdiRect = ToGdiRectangle( rect );
			Color gdiStartColor = ToGdiColor( startColor );
			Color gdiEndColor = ToGdiColor( endColor );
			// Horizontal gradient from startColor on the left to endColor on the right across the
			// truncated rectangle; an empty rect becomes Rectangle.Empty.
			return new LinearGradientBrush( gdiRect, gdiStartColor, gdiEndColor, LinearGradientMode.Horizontal );
		}
		public static System.Drawing.Brush CreateGdiGradientBrush( DevExpress.ZenmeRix.Platform.Drawing.Rect rect, DevExpress.ZenmeRix.Platform.Drawing.Color startColor, DevExpress.ZenmeRix.Platform.Drawing.Color endColor, double opacity ) {
			return CreateGdiGradientBrush( rect, GetOpacityColor( startColor, opacity ), GetOpacityColor( endColor, opacity ) );
		}
		/// <summary>
		/// Reads the static Cursors property named like the enum value, so a value named Hand
		/// returns Cursors.Hand. A missing property, a missing getter or any exception returns
		/// Cursors.Default.
		/// </summary>
		public static System.Windows.Forms.Cursor ToGdiCursor( DevExpress.ZenmeRix.Platform.Drawing.Cursor cursor ) {
			try {
				Type t = typeof( System.Windows.Forms.Cursors );
				PropertyInfo prop = t.GetProperty( cursor.ToString() );
				if ( prop == null )
					return Cursors.Default;
				MethodInfo method = prop.GetGetMethod();
				if ( method == null )
					return Cursors.Default;
				return (Cursor)method.Invoke( null, null );
			}
			catch {
				return Cursors.Default;
			}
		}
		/// <summary>
		/// Strips "[Cursor:" and "]" from the cursor's text and parses the rest as an enum name,
		/// case-sensitively, so "[Cursor: Hand]" becomes "Hand". A name with no matching member, or
		/// a null src, ends in the catch and returns Default.
		/// </summary>
		public static DevExpress.ZenmeRix.Platform.Drawing.Cursor FromGdiCursor( Cursor src ) {
			try {
				string srcText = src.ToString();
				if ( string.IsNullOrEmpty( srcText ) )
					return DevExpress.ZenmeRix.Platform.Drawing.Cursor.Default;
				srcText = srcText.Replace( "[Cursor:", "" );
				srcText = srcText.Replace( "]", "" );
				srcText = srcText.Trim();
				return (DevExpress.ZenmeRix.Platform.Drawing.Cursor)Enum.Parse( typeof( DevExpress.ZenmeRix.Platform.Drawing.Cursor ), srcText );
			}
			catch {
				return DevExpress.ZenmeRix.Platform.Drawing.Cursor.Default;
			}
		}
		public static DevExpress.ZenmeRix.Platform.Drawing.Image FromGdiImage( Image image ) {
			if ( image == null )
				return null;
			return new DevExpress.ZenmeRix.Platform.Drawing.Image( image );
		}
		/// <summary>
		/// Null stays null; otherwise the wrapper's GDI image is returned, or null if it is not a
		/// System.Drawing.Image.
		/// </summary>
		public static Image ToGdiImage( DevExpress.ZenmeRix.Platform.Drawing.Image image ) {
			if ( image == null )
				return null;
			return image.GetSpecificImage<Image>() as Image;
		}

		#region Colors
		/// <summary>
		/// Mixes each channel by percentage, giving aColor1 the stated weight and aColor2 the rest.
		/// The result is opaque because three-argument FromArgb ignores both input alphas. For red
		/// 200 and 100 at 30 percent: (30*200 + 70*100) / 100 = 130. A percentage above 100 is
		/// capped at 100.
		/// </summary>
		public static Color Blend( Color aColor1, Color aColor2, byte aPercentOfColor1 ) {
			if ( aPercentOfColor1 > 100 )
				aPercentOfColor1 = 100;
			int R1 = aColor1.R;
			int G1 = aColor1.G;
			int B1 = aColor1.B;
			int R2 = aColor2.R;
			int G2 = aColor2.G;
			int B2 = aColor2.B;
			int perc2 = 100 - aPercentOfColor1;
			return Color.FromArgb( ( aPercentOfColor1 * R1 + perc2 * R2 ) / 100, ( aPercentOfColor1 * G1 + perc2 * G2 ) / 100, ( aPercentOfColor1 * B1 + perc2 * B2 ) / 100 );
		}
		public static Color Blend( Color aColor1, Color aColor2 ) {
			// An equal mix whose integer division truncates, so 255 and 0 give 127.
			return Blend( aColor1, aColor2, 50 );
		}
		#endregion
	}
}
