/*
 * Converts an element (values[0]) and a fallback root (values[1]) into a placement rectangle in
 * the element's visual root, always 4 units wider on the left. When the root sits in a Popup whose
 * type name has no "VisualStudio" and whose placement target's root vertically overlaps the
 * element, the rectangle spans the union of that target and the popup, converted back from screen
 * coordinates. In every other case it spans the root's width, or the element's width when either
 * is not ready. The helpers are protected virtual so subclasses can change how roots, validity and
 * coordinates are found.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DevExpress.Xpf.Core.Native;

namespace DevExpress.CodeRush.Intellisense.UI {
    public class PlacementRectangleTarget : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // The left edge moves out by this amount and the width grows by the same amount, so
            // the right edge stays put: a root 300 wide gives Rect(-4, 0, 304, height).
            double additionalPlacement = 4;
            if (values == null || values.Length < 2)
                return Rect.Empty;
            FrameworkElement element = values[0] as FrameworkElement;
            if (element == null)
                return Rect.Empty;
            Popup popup = null;
            FrameworkElement root = (GetRoot(element) as FrameworkElement);
            if (root != null)
                popup = root.Parent as Popup;
            // The fallback root is used only when the visual root is not a FrameworkElement, and
            // in that case popup stays null, so the popup-union branch is skipped.
            if (root == null)
                root = values[1] as FrameworkElement;
            if (!IsValid(root) || !IsValid(element))
                return new Rect(-additionalPlacement, 0, element.ActualWidth + additionalPlacement, element.ActualHeight);
            // Any exception from the screen conversions is ignored, and the result falls back to
            // the root-width rectangle below.
            try {
                if (popup != null && !popup.GetType().FullName.Contains("VisualStudio")) {
                    FrameworkElement targetElement = (GetRoot(popup.PlacementTarget) as FrameworkElement);
                    if (IsValid(targetElement)) {
                        Rect targetScreenRect = GetScreenRect(targetElement);
                        Rect elementScreenRect = GetScreenRect(element);
                        // The comparison is in screen coordinates: the union is used only when the
                        // target's bottom lies below the element's top.
                        if (targetScreenRect.Bottom > elementScreenRect.Top) {
                            Rect popupScreenRect = GetScreenRect(root);
                            Rect targetRect = Rect.Union(targetScreenRect, popupScreenRect);
                            targetRect = FromScreenRect((root), targetRect);
                            // Only the horizontal extent comes from the union; the top is fixed at
                            // 0 and the height is the element's own.
                            targetRect = new Rect(targetRect.Left - additionalPlacement, 0, targetRect.Width + additionalPlacement, element.ActualHeight);
                            return targetRect;
                        }
                    }
                }
            }
            catch { }
            return new Rect(-additionalPlacement, 0, root.ActualWidth + additionalPlacement, element.ActualHeight);
        }

        protected virtual DependencyObject GetRoot(UIElement item) {
            return LayoutHelper.GetRoot(item);
        }
        /// <summary>
        /// An element counts as valid only when loaded and attached to a PresentationSource, which
        /// PointToScreen and PointFromScreen require.
        /// </summary>
        protected virtual bool IsValid(FrameworkElement element) {
            if (element == null || !element.IsLoaded)
                return false;
            return PresentationSource.FromVisual(element) != null;
        }
        /// <summary>
        /// Both screen corners are mapped into the element's coordinates, and the rectangle is
        /// rebuilt from the two mapped points.
        /// </summary>
        protected virtual Rect FromScreenRect(FrameworkElement element, Rect rect) {
            Point point1 = element.PointFromScreen(rect.TopLeft);
            Point point2 = element.PointFromScreen(rect.BottomRight);
            return new Rect(point1, point2);
        }
        protected virtual Rect GetScreenRect(FrameworkElement element) {
            Point point1 = element.PointToScreen(new Point(0.0, 0.0));
            Point point2 = element.PointToScreen(new Point(element.ActualWidth, element.ActualHeight));
            return new Rect(point1, point2);
        }
        /// <summary>
        /// The conversion is one-way; converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
