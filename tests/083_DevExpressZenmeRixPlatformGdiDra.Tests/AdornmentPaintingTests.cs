using System.Drawing;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using Xunit;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Tests {
	public class AdornmentPaintingTests {
		/// <summary>
		/// A frame that lies where it was put: from a point in one character cell to a point in
		/// another, each point halfway down its 10 pixel high cell.
		/// </summary>
		class FixedFrame : IElementFrame {
			readonly ElementFrameGeometry _Geometry;
			public FixedFrame(Point start, Point end) {
				_Geometry = new ElementFrameGeometry(start, new Rect(new Point(start.X, start.Y - 5), new Size(1, 10)), end, new Rect(new Point(end.X, end.Y - 5), new Size(1, 10)));
			}
			public ElementFrameGeometry CalculateGeometry() { return _Geometry; }
			public IElementFrame GetBaseFrame() { return null; }
			public void CleanUp() { }
		}

		static void Render(VisualObjectAdornment adornment, Bitmap bitmap) {
			using (var g = Graphics.FromImage(bitmap))
				g.Clear(System.Drawing.Color.White);
			using (var surface = PlatformEngine.CreateDrawingSurface(new GdiDrawingSurfaceContext(Graphics.FromImage(bitmap))))
				adornment.Render(surface);
		}

		[Fact]
		public void LineAdornmentPaintsItsColorPropertyThroughTheGdiSurfaceAtItsOwnLocation() {
			// The frame's cells start at (10, 25): drawn at its own location, the line from (10, 30)
			// to (50, 30) lies on row 5 from x 0 to 40.
			var adornment = new LineAdornment(new FixedFrame(new Point(10, 30), new Point(50, 30)));
			adornment.Color = Color.FromArgb(255, 255, 0, 0);
			using (var bitmap = new Bitmap(60, 60)) {
				Render(adornment, bitmap);
				Assert.Equal(System.Drawing.Color.Red.ToArgb(), bitmap.GetPixel(20, 5).ToArgb());
				Assert.Equal(System.Drawing.Color.White.ToArgb(), bitmap.GetPixel(20, 30).ToArgb());
				Assert.Equal(System.Drawing.Color.White.ToArgb(), bitmap.GetPixel(50, 5).ToArgb());

				// A value set by the property's name goes to the bound color property.
				adornment.SetValue("Color", Color.FromArgb(255, 0, 0, 255));
				Render(adornment, bitmap);
				Assert.Equal(System.Drawing.Color.Blue.ToArgb(), bitmap.GetPixel(20, 5).ToArgb());
			}
		}
	}
}
