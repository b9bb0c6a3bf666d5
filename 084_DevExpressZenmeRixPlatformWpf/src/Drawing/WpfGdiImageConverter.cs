/*
 * Converts images between GDI+ System.Drawing.Image and the platform Image through WpfUtils.
 */
using System;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing
{
    public class WpfGdiImageConverter : IPropertyConverter
    {
        public object Convert(object src)
        {
            System.Drawing.Image image = src as System.Drawing.Image;
            return WpfUtils.FromGdiImage(image);
        }
        public object ConvertBack(object dst)
        {
            Image image = dst as Image;
            // A null or non-Image argument yields null without calling WpfUtils.
            return image != null ? WpfUtils.ToGdiImage(image) : null;
        }
    }
}
