/*
 * Reads and copies Canvas.Left/Top positions, treating an unset (NaN) coordinate as 0 and a
 * position of (0,0) as not set, and counts Panel children recursively.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.XamlTools.Utilities
{
    internal class CanvasUtils
    {
        /// <summary>
        /// Copies only a non-zero position, so a null source or a source at (0,0) or unset leaves
        /// the target's position untouched.
        /// </summary>
        public static void CopyCanvasLocation(FrameworkElement sourceElement, FrameworkElement targetElement)
        {
            double x, y;
            if (!GetCanvasPosition(sourceElement, out x, out y))
                return;

            Canvas.SetLeft(targetElement, x);
            Canvas.SetTop(targetElement, y);
        }

        /// <summary>
        /// Counts direct children plus the children of every nested Panel, recursively; each nested
        /// panel itself counts once as a child.
        /// </summary>
        public static int CountChildren(Panel panel)
        {
            int count = panel.Children.Count;
            foreach (object child in panel.Children)
                if (child is Panel)
                    count += CountChildren((Panel)child);

            return count;
        }

        public static bool GetCanvasPosition(FrameworkElement element, out double x, out double y)
        {
            if (element == null)
            {
                x = y = 0;
                return false;
            }

            x = Canvas.GetLeft(element);
            y = Canvas.GetTop(element);
            x = double.IsNaN(x) ? 0 : x;
            y = double.IsNaN(y) ? 0 : y;

            // Returns false at (0,0) even when both coordinates were set explicitly, although x
            // and y are still filled in.
            return x != 0 || y != 0;
        }

        public static bool IsCanvasPositionSet(FrameworkElement element)
        {
            if (element == null)
                return false;

            double x = Canvas.GetLeft(element);
            double y = Canvas.GetTop(element);
            x = double.IsNaN(x) ? 0 : x;
            y = double.IsNaN(y) ? 0 : y;

            return x != 0 || y != 0;
        }
    }
}
