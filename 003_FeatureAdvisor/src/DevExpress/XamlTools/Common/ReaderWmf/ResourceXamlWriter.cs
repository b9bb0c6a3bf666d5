using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows;
using DevExpress.XamlTools.ObjectRecognition;

namespace DevExpress.XamlTools.Common.ReaderWmf
{
    /// <summary>
    /// Returns the path written into the markup for a bitmap being exported.
    /// </summary>
    public delegate string ResolveImagePathDelegate(BitmapSource imageToResolve);

    /// <summary>
    /// Controls how pen and brush resources are keyed and limited in the generated markup.
    /// </summary>
    public interface IResourceXamlWriterSettings
    {
        /// <summary>
        /// Gets or sets the maximum number of resources (pens and brushes) that will be used within the resulting xaml file.
        /// </summary>
        int ResourcesCountLimit { get; set; }

        /// <summary>
        /// Gets or sets the start index that is used to generate brushes resources keys.
        /// </summary>
        int ResourcesBrushStartIndex { get; set; }

        /// <summary>
        /// Gets or sets the string format that is used to generate pens resources keys.
        /// </summary>
        string ResourcesPenKeyFormatString { get; set; }

        /// <summary>
        /// Gets or sets the start index that is used to generate pens resources keys.
        /// </summary>
        int ResourcesPenStartIndex { get; set; }

        /// <summary>
        /// Gets or sets the string format that is used to generate solid color brushes resources keys.
        /// </summary>
        string ResourcesSolidColorBrushKeyFormatString { get; set; }

        /// <summary>
        /// Gets or sets the method that is used to rename resources keys.
        /// </summary>
        ResolveResourceKeyDelegate ResolveResourceKey { get; set; }
    }

    /// <summary>
    /// Receives the resource and the key the writer would use; the returned string becomes the key,
    /// so it must be unique within the file.
    /// </summary>
    public delegate string ResolveResourceKeyDelegate(object resource, string recommendedKey);
}
