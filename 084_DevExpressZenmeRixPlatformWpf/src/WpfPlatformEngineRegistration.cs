/*
 * Registers the WPF implementations with PlatformEngine when Register is called. These are the
 * visual object host and drawing surface providers, and the string measuring provider. It also
 * adds converters for WPF colors, points, rects, integer rects, cursors, and both WPF and GDI
 * images.
 */
using System.Windows;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Wpf.Drawing;
namespace DevExpress.ZenmeRix.Platform.Wpf {
    class WpfPlatformEngineRegistration : IPlatformEngineRegistration {
        public void Register() {
            PlatformEngine.RegisterVisualObjectHostProvider(new WpfVisualObjectHostProvider());
            PlatformEngine.RegisterSurfaceProvider(new WpfDrawingSurfaceProvider());
            // Each converter is keyed by the generic type argument, which names the WPF or GDI
            // type that the converter handles.
            PlatformEngine.RegisterConverter<System.Windows.Media.Color>(new WpfColorConverter());
            PlatformEngine.RegisterConverter<System.Windows.Point>(new WpfPointConverter());
            PlatformEngine.RegisterConverter<System.Windows.Rect>(new WpfRectConverter());
            PlatformEngine.RegisterConverter<System.Windows.Int32Rect>(new WpfInt32RectConverter());
            PlatformEngine.RegisterConverter<System.Windows.Input.Cursor>(new WpfCursorConverter());
            PlatformEngine.RegisterConverter<System.Windows.Media.ImageSource>(new WpfImageConverter(), true);
            PlatformEngine.RegisterConverter<System.Drawing.Image>(new WpfGdiImageConverter(), true);
            PlatformEngine.RegisterMeasureStringProvider(new WpfMeasureStringProvider());
        }
    }
}
