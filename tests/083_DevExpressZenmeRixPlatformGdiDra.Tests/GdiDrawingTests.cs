using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;
using Xunit;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Tests {
	public class GdiDrawingTests {
		static readonly Color Red = Color.FromArgb(255, 255, 0, 0);
		static readonly Color Blue = Color.FromArgb(255, 0, 0, 255);

		static IDrawingSurface CreateSurface(Bitmap bitmap) {
			// The GDI platform registers itself with the engine once its assembly is loaded.
			return PlatformEngine.CreateDrawingSurface(new GdiDrawingSurfaceContext(Graphics.FromImage(bitmap)));
		}
		static Bitmap CreateWhiteBitmap() {
			var bitmap = new Bitmap(60, 60);
			using (var g = Graphics.FromImage(bitmap))
				g.Clear(System.Drawing.Color.White);
			return bitmap;
		}

		[Fact]
		public void SurfaceDrawsRectangleAndPolygonOntoBitmap() {
			using (var bitmap = CreateWhiteBitmap()) {
				using (var surface = CreateSurface(bitmap)) {
					Assert.NotNull(surface);
					surface.DrawRectangle(new ColorProperty(Red), null, new Rect(10, 10, 20, 20));
					surface.DrawPolygon(new ColorProperty(Blue), null, new[] { new Point(40, 40), new Point(58, 40), new Point(58, 58), new Point(40, 58) });
				}
				Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 0, 0).ToArgb(), bitmap.GetPixel(20, 20).ToArgb());
				Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0, 255).ToArgb(), bitmap.GetPixel(50, 50).ToArgb());
				Assert.Equal(System.Drawing.Color.White.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
				Assert.Equal(System.Drawing.Color.White.ToArgb(), bitmap.GetPixel(35, 20).ToArgb());
			}
		}

		[Fact]
		public void PolygonOutlineWithoutAThicknessIsDrawn() {
			using (var bitmap = CreateWhiteBitmap()) {
				using (var surface = CreateSurface(bitmap))
					surface.DrawPolygon(null, new ColorProperty(Blue), null, new[] { new Point(10, 10), new Point(50, 10), new Point(50, 50) });
				Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0, 255).ToArgb(), bitmap.GetPixel(50, 30).ToArgb());
			}
		}

		[Fact]
		public void OpacityBlendsTheFillWithTheBackground() {
			using (var bitmap = CreateWhiteBitmap()) {
				using (var surface = CreateSurface(bitmap))
					surface.DrawRectangle(new ColorProperty(Red), new DoubleProperty(0.5), null, null, null, new Rect(0, 0, 30, 30));
				System.Drawing.Color pixel = bitmap.GetPixel(10, 10);
				Assert.Equal(255, pixel.R);
				Assert.InRange(pixel.G, 120, 135);
			}
		}

		[Fact]
		public void ConvertersRegisteredByTheGdiPlatformRoundTrip() {
			new GdiDrawingSurfaceContext(null, null);
			Color color = Color.ConvertFrom(System.Drawing.Color.FromArgb(10, 20, 30, 40));
			Assert.Equal(Color.FromArgb(10, 20, 30, 40), color);
			Assert.Equal(System.Drawing.Color.FromArgb(10, 20, 30, 40), color.ConvertTo<System.Drawing.Color>());
			Assert.Equal(new Rectangle(1, 2, 3, 4), new Rect(1.4, 2, 3, 4).ConvertTo<Rectangle>());
			Assert.Same(System.Windows.Forms.Cursors.Hand, DevExpress.ZenmeRix.Platform.Drawing.Cursors.ConvertTo<System.Windows.Forms.Cursor>(DevExpress.ZenmeRix.Platform.Drawing.Cursor.Hand));
			using (var bitmap = new Bitmap(4, 3)) {
				var image = DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(bitmap);
				Assert.Same(bitmap, image.ConvertTo<Bitmap>());
				Assert.Equal(4d, image.Width);
			}
		}

		[Fact]
		public void ConvertingToATypeNoPlatformConvertsFails() {
			new GdiDrawingSurfaceContext(null, null);
			Assert.Throws<System.InvalidCastException>(() => PlatformEngine.ConvertBack<System.TimeSpan>(Color.Zero));
			Assert.Null(PlatformEngine.ConvertBack<System.Uri>(Color.Zero));
		}

		/// <summary>
		/// A filled square whose fill color is a bound property.
		/// </summary>
		class Square : IVisualObject {
			public readonly ColorProperty Fill = new ColorProperty(Red);
			public void Render(IDrawingSurface context) {
				context.DrawRectangle(Fill, null, new Rect(0, 0, 20, 20));
			}
			public Size GetSize() {
				return new Size(20, 20);
			}
			public void SetClipRegions(IClipRegionValidator validator) {
			}
			public bool IsOutsideViewBounds() {
				return false;
			}
			public bool IsHitTestVisible {
				get { return true; }
			}
		}

		class View : Control, IInvalidationListener {
			public readonly List<Rect> Invalidated = new List<Rect>();
			void IInvalidationListener.Invalidate() {
				Invalidated.Add(Rect.Empty);
			}
			void IInvalidationListener.Invalidate(Rect rect) {
				Invalidated.Add(rect);
			}
		}

		[Fact]
		public void HostedObjectRepaintsWithTheNewValueOfItsProperty() {
			using (var view = new View()) {
				IVisualObjectHost host = PlatformEngine.CreateVisualObjectHost(view);
				var square = new Square();
				host.Add(new Point(10, 10), square);
				Assert.True(view.Invalidated[0].Contains(new Rect(10, 10, 20, 20)));

				using (var bitmap = CreateWhiteBitmap()) {
					using (var surface = CreateSurface(bitmap))
						host.Render(surface);
					// Drawn in the object's own coordinates; Mono's libgdiplus ignores the offset of the
					// container, so only the part shared by both placements is checked.
					Assert.Equal(System.Drawing.Color.Red.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
					Assert.Equal(System.Drawing.Color.White.ToArgb(), bitmap.GetPixel(45, 45).ToArgb());
				}

				view.Invalidated.Clear();
				square.Fill.Value = Blue;
				Assert.Equal(Blue, square.Fill.Value);
				Assert.Single(view.Invalidated);

				using (var bitmap = CreateWhiteBitmap()) {
					using (var surface = CreateSurface(bitmap))
						host.Render(surface, new Rect(0, 0, 60, 60));
					Assert.Equal(System.Drawing.Color.Blue.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
				}

				host.Remove(square);
				Assert.Equal(0, host.Count);
			}
		}
	}
}
