/*
 * Draws an image into a text view at a point given at construction, which the base class treats as
 * a screen point or not according to the flag. Render takes the frame location and sizes the image
 * from the stored size.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Adornments {
    public class ImageAdornment : ViewPortAdornment {
        Image _Image;
        Size _Size;
        public ImageAdornment(TextView textView, Image image, Point point, bool isScreenPoint, Size size)
            : this(string.Empty, textView, image, point, isScreenPoint, size) { }
        public ImageAdornment(string feature, TextView textView, Image image, Point point, bool isScreenPoint, Size size)
            : base(feature, textView, point, isScreenPoint) {
            _Image = image;
            _Size = size;
        }

        public override void Render(IDrawingSurface context) {
            if (_Image == null) return;
            ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            Size size = _Size;
            // A zero size means the image's own size is used, e.g. a 16×16 image with a zero Size
            // draws into a 16×16 rect at the frame location.
            if (_Size.IsZero)
                size = new Size(_Image.Width, _Image.Height);
            Rect rect = new Rect(geometry.Location, size);
            context.DrawImage(_Image, rect);
        }
    }
}
