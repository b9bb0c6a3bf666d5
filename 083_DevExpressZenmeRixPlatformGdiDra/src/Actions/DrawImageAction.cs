/*
 * Draws a private clone of an image into a target rectangle, optionally taking only a source
 * region and optionally at reduced opacity. When the opacity is not 1, SetImageOpacity renders a
 * translucent bitmap and caches it with the opacity it was made for, so repeated draws at that
 * opacity reuse it.
 */
using System;
using System.Drawing;
using Image = System.Drawing.Image;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing.Imaging;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawImageAction : DrawingAction {

		private Image _Image;
		private RectangleF _Rect;
		private RectangleF _SrcRect;
		private DoubleProperty _ImageOpacity;
		private double _CachedOpacity;
		private Image _CachedImage;
		public DrawImageAction(Image image, RectangleF rect)
			: this(image, rect, null) {
		}
		public DrawImageAction(Image image, RectangleF rect, DoubleProperty imageOpacity)
			: this(image, rect, RectangleF.Empty, imageOpacity) {
		}
		public DrawImageAction(Image image, RectangleF rect, RectangleF srcRect)
			: this(image, rect, srcRect, null) {
		}
		public DrawImageAction(Image image, RectangleF rect, RectangleF srcRect, DoubleProperty imageOpacity) {
			_Image = (Image)image.Clone();
			_Rect = rect;
			_SrcRect = srcRect;
			_ImageOpacity = imageOpacity;
		}
		public override void Draw(Graphics g) {
			var image = _Image;
			var opacity = 1.0;
			if(_ImageOpacity != null)
				opacity = _ImageOpacity.Value;
			if(opacity != 1)
				image = SetImageOpacity(image, opacity);
			// An empty source rectangle scales the whole image into the target. Otherwise the
			// source region is read in pixels.
			if(_SrcRect.IsEmpty)
				g.DrawImage(image, _Rect);
			else
				g.DrawImage(image, _Rect, _SrcRect, GraphicsUnit.Pixel);
		}
		public override Rect GetBounds(Size size) {
			// The reported bounds are the target rectangle, whether or not a source region is
			// set.
			return Rect.ConvertFrom(_Rect);
		}
		Image SetImageOpacity(Image image, double opacity) {
			// The null check matters because the cached opacity starts at 0, so a first request
			// for opacity 0 must still build the bitmap.
			if(opacity == _CachedOpacity && _CachedImage != null)
				return _CachedImage;
			Bitmap b = new Bitmap(image.Width, image.Height);
			using(Graphics g = Graphics.FromImage(b)) {
				ColorMatrix clrMatrix = new ColorMatrix();
				// Matrix33 scales each pixel's alpha, and the identity entries leave the colour
				// channels unchanged. For example, 0.25 makes every pixel a quarter as opaque.
				clrMatrix.Matrix33 = (Single)opacity;
				using(ImageAttributes imgAttribs = new ImageAttributes()) {
					imgAttribs.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					g.DrawImage(image, new Rectangle(0, 0, b.Width, b.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttribs);
				}
			}
			// Only one cached bitmap is kept, and the previous one is disposed when a different
			// opacity is requested.
			if(_CachedImage != null)
				_CachedImage.Dispose();
			_CachedImage = b;
			_CachedOpacity = opacity;
			return b;
		}
	}
}
