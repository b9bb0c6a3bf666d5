/*
 * Converts colors between WPF and the platform Color type for property conversion, unboxing the
 * argument and passing it to the matching WpfUtils method.
 */
using System;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing
{
    public class WpfColorConverter : IPropertyConverter 
    {
        public object Convert(object src)
        {
            return WpfUtils.FromWpfColor((System.Windows.Media.Color)src);
        }
        public object ConvertBack(object dst)
        {
            return WpfUtils.ToWpfColor((DevExpress.ZenmeRix.Platform.Drawing.Color)dst);
        }
    }

}
