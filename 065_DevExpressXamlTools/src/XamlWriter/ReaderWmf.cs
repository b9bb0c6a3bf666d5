/*
 * Declares types with no behaviour of their own. The first namespace holds an internal IXamlWriter
 * contract whose one Save method turns an object into a string. The second holds two delegates
 * that map an image or a resource to a string, two option enums, and a settings interface with
 * limits, start indexes, key format strings and a key-resolving callback.
 */
namespace DevExpress.XamlTools.XamlWriter {
    using System.Windows.Media;
    using System.Windows;

    internal interface IXamlWriter {
        string Save(object obj);
    }
}
namespace DevExpress.XamlTools.Common.ReaderWmf
{
    using System.Windows.Media.Imaging;
    using System.Windows.Media;

    public delegate string ResolveImagePathDelegate(BitmapSource imageToResolve);
    public delegate string ResolveResourceKeyDelegate(object resource, string recommendedKey);

    public enum MetafileUnits { Default, Pixel, Millimeter, Inch, GdiCompatible, Device };
    public enum GeometryTextExportType { None, RemoveText, GlyphRun, PathGeometry }
    public interface IResourceXamlWriterSettings {
        int ResourcesCountLimit { get; set; }
        int ResourcesBrushStartIndex { get; set; }
        string ResourcesPenKeyFormatString { get; set; }
        int ResourcesPenStartIndex { get; set; }
        string ResourcesSolidColorBrushKeyFormatString { get; set; }
        ResolveResourceKeyDelegate ResolveResourceKey { get; set; }
    }
}
