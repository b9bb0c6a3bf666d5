using System.Windows;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// The rectangles of a span's first and last characters in a view, and the offset that moves them
	/// into the adornment layer's coordinates; Location and Size are those of the rectangle both span.
	/// </summary>
	public class TextSpanFrameGeometry {
		public TextSpanFrameGeometry(Rect startRect, Rect endRect) {
			StartRect = startRect;
			EndRect = endRect;
		}
		public static TextSpanFrameGeometry GetZeroGeometry() {
			return new TextSpanFrameGeometry(new Rect(), new Rect());
		}
		public Rect StartRect { get; }
		public Rect EndRect { get; }
		public Point Offset { get; set; }
		public bool IsZero => StartRect.IsEmpty || (StartRect == new Rect() && EndRect == new Rect());
		public Rect Bounds {
			get {
				Rect bounds = Rect.Union(StartRect, EndRect);
				bounds.Offset(Offset.X, Offset.Y);
				return bounds;
			}
		}
		public Point Location => Bounds.Location;
		public Size Size => Bounds.Size;
	}
}
