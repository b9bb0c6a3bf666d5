/*
 * Plugs the GDI+/WinForms back end into PlatformEngine when Register is called. It supplies the
 * visual-object host and drawing-surface providers, the string measurer, and converters between
 * platform values and the Color, Point, PointF, Rectangle, RectangleF, Cursor and Image types.
 */
using System.Drawing;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi {
    class GdiPlatformEngineRegistration : IPlatformEngineRegistration {

        #region IPlatformEngineRegistration Members

        public void Register() {
            PlatformEngine.RegisterVisualObjectHostProvider(new GdiVisualObjectHostProvider());
            PlatformEngine.RegisterSurfaceProvider(new GdiDrawingSurfaceProvider());
            PlatformEngine.RegisterConverter<Color>(new GdiColorConverter());
            PlatformEngine.RegisterConverter<Point>(new GdiPointConverter());
            PlatformEngine.RegisterConverter<PointF>(new GdiPointFConverter());
            PlatformEngine.RegisterConverter<Rectangle>(new GdiRectConverter());
            PlatformEngine.RegisterConverter<RectangleF>(new GdiRectFConverter());
            PlatformEngine.RegisterConverter<Cursor>(new GdiCursorConverter());
            // Image is the only registration that passes an extra false argument.
            PlatformEngine.RegisterConverter<Image>(new GdiImageConverter(), false);
            PlatformEngine.RegisterMeasureStringProvider(new GdiMeasureStringProvider());
        }
        #endregion
    }
}
