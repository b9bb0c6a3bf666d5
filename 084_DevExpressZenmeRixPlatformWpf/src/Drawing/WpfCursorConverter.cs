/*
 * Converts cursors between WPF and the platform Cursor type by casting the argument and passing it
 * to the matching WpfUtils method.
 */
using System;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing
{
    public class WpfCursorConverter : IPropertyConverter 
    {
        public object Convert(object src)
        {
            return WpfUtils.FromWpfCursor((System.Windows.Input.Cursor)src);
        }
        public object ConvertBack(object dst)
        {
            return WpfUtils.ToWpfCursor((Cursor)dst);
        }
    }
}
