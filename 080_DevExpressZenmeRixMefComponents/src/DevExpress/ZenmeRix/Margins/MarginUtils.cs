/*
 * Translates margin placement into WPF sizing and orientation. Top and bottom margins count as
 * horizontal and are sized by height. Left, right and any other alignment count as vertical and
 * are sized by width. A null element reads as size 0, and setting its size does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.ZenmeRix.Margins {
    public static class MarginUtils {
        /// <summary>
        /// This reads the rendered ActualHeight or ActualWidth, while SetSize writes the requested
        /// Height or Width. A size that was just set may therefore not read back until layout has
        /// run.
        /// </summary>
        public static double GetSize(FrameworkElement visual, MarginOrientation orientation) {
            if(visual == null) return 0;
            if(orientation == MarginOrientation.Horizontal)
                return visual.ActualHeight;
            return visual.ActualWidth;
        }
        public static void SetSize(FrameworkElement visual, double size, MarginOrientation orientation) {
            if(visual == null) return;
            if(orientation == MarginOrientation.Horizontal)
                visual.Height = size;
            else
                visual.Width = size;
        }
        public static MarginOrientation GetMarginOrientation(MarginAlignment alignment) {
            switch(alignment) {
                case MarginAlignment.Bottom:
                case MarginAlignment.Top:
                    return MarginOrientation.Horizontal;
                case MarginAlignment.Left:
                case MarginAlignment.Right:
                    return MarginOrientation.Vertical;
                // Alignment values that are not listed fall back to vertical, which is the same
                // result as Left or Right.
                default:
                    return MarginOrientation.Vertical;
            }
        }
        public static Orientation GetWpfOrientation(MarginOrientation orientation) {
            if(orientation == MarginOrientation.Horizontal)
                return Orientation.Horizontal;
            return Orientation.Vertical;
        }
    }
}
