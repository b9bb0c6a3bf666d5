/*
 * Supplies a multi-value converter that mixes two brush or color values into one opaque
 * SolidColorBrush by an integer percentage given as the converter parameter, along with three
 * attached brush properties registered on the same type. A second, static class moves the current
 * item of a CollectionViewSource's view by a relative offset, clamping at the ends or wrapping on
 * single steps.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
namespace DevExpress.CodeRush.Intellisense.UI {
    public class ColorBlend : IMultiValueConverter {
        /// <summary>
        /// Weights each channel by the percentage and averages with integer division; at 25
        /// percent, red 200 against red 100 gives (25*200 + 75*100) / 100 = 125. Alpha is always
        /// 255, so the inputs' transparency is dropped.
        /// </summary>
        static Color BlendColor(Color aColor1, Color aColor2, int aPercentOfColor1) {
            if (aPercentOfColor1 > 100)
                aPercentOfColor1 = 100;
            int Red1 = aColor1.R;
            int Green1 = aColor1.G;
            int Blue1 = aColor1.B;
            int Red2 = aColor2.R;
            int Green2 = aColor2.G;
            int Blue2 = aColor2.B;
            int percentOfColor2 = 100 - aPercentOfColor1;
            return Color.FromArgb(255, (byte)(((aPercentOfColor1 * Red1) + (percentOfColor2 * Red2)) / 100),
            (byte)(((aPercentOfColor1 * Green1) + (percentOfColor2 * Green2)) / 100),
            (byte)(((aPercentOfColor1 * Blue1) + (percentOfColor2 * Blue2)) / 100));
        }
        /// <summary>
        /// Accepts only an exact SolidColorBrush or a boxed Color; any other brush type or value
        /// gives null.
        /// </summary>
        Color? GetColor(object value) {
            if (value == null) return null;
            if (value.GetType() == typeof(SolidColorBrush)) return (value as SolidColorBrush).Color;
            if (value.GetType() == typeof(Color)) return (Color)value;
            return null;
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values == null || values.Length < 2)
                return values[0];
            object firstBrush = values[0];
            object secondBrush = values[1];
            object percent = parameter;
            // The percentage must be a boxed int; a parameter of any other type, such as a string,
            // leaves the first value unconverted.
            if (percent.GetType() != typeof(int))
                return values[0];
            Color? blendColor = null;
            Color? firstColor = GetColor(firstBrush);
            Color? secondColor = GetColor(secondBrush);
            // With both colors present they are blended; with only one, that color is used as is;
            // with neither, the result is null.
            if (firstColor != null && secondColor != null)
                blendColor = BlendColor(firstColor.Value, secondColor.Value, (int)percent);
            else  if (firstColor!= null)
                blendColor = firstColor;
            else if (secondColor!=null)
                blendColor = secondColor;
            if (blendColor == null)
                return null;
            return new SolidColorBrush(blendColor.Value);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
        /// <summary>
        /// The three attached brushes default to Transparent and bind two-way by default, so a
        /// binding on them writes changes back to its source without asking for TwoWay mode.
        /// </summary>
        public static readonly DependencyProperty SharedBrushProperty =
            DependencyProperty.RegisterAttached("SharedBrush",
                typeof(Brush), typeof(ColorBlend),
                new FrameworkPropertyMetadata(Brushes.Transparent,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static object GetSharedBrush(DependencyObject obj) {
            return obj.GetValue(SharedBrushProperty);
        }
        public static void SetSharedBrush(DependencyObject obj, Brush value) {
            obj.SetValue(SharedBrushProperty, value);
        }
        public static readonly DependencyProperty CachedBrush1Property =
            DependencyProperty.RegisterAttached("CachedBrush1",
                typeof(Brush), typeof(ColorBlend),
                new FrameworkPropertyMetadata(Brushes.Transparent,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty CachedBrush2Property =
            DependencyProperty.RegisterAttached("CachedBrush2",
                typeof(Brush), typeof(ColorBlend),
                new FrameworkPropertyMetadata(Brushes.Transparent,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static object GetCachedBrush1(DependencyObject obj) {
            return obj.GetValue(CachedBrush1Property);
        }
        public static void SetCachedBrush1(DependencyObject obj, Brush value) {
            obj.SetValue(CachedBrush1Property, value);
        }
        public static object GetCachedBrush2(DependencyObject obj) {
            return obj.GetValue(CachedBrush2Property);
        }
        public static void SetCachedBrush2(DependencyObject obj, Brush value) {
            obj.SetValue(CachedBrush2Property, value);
        }
    }
    public static class CollectionViewSourceExtensions {
        /// <summary>
        /// Moves by relativeIndex from the view's current position. When the target lies outside
        /// the items, the view either reports false or throws, and both cases clamp to the last or
        /// first item; only a single step of +1 or -1 with isCyclomatic wraps around instead. With
        /// five items at position 4, +1 goes to position 0 when cyclic and stays on the last item
        /// otherwise, while +3 always ends on the last.
        /// </summary>
        public static void SelectRelative(this CollectionViewSource collectionViewSource, int relativeIndex, bool isCyclomatic = false) {
            if (collectionViewSource == null || collectionViewSource.View == null)
                return;
            int index = collectionViewSource.View.CurrentPosition + relativeIndex;
            if (relativeIndex >= 0) {
                try {
                    if (!collectionViewSource.View.MoveCurrentToPosition(index))
                        if (isCyclomatic && relativeIndex == 1)
                            collectionViewSource.View.MoveCurrentToFirst();
                        else
                            collectionViewSource.View.MoveCurrentToLast();
                }
                catch {
                    collectionViewSource.View.MoveCurrentToLast();
                }
            }
            else {
                try {
                    if (!collectionViewSource.View.MoveCurrentToPosition(index))
                        if (isCyclomatic && relativeIndex == -1)
                            collectionViewSource.View.MoveCurrentToLast();
                        else
                            collectionViewSource.View.MoveCurrentToFirst();
                }
                catch {
                    collectionViewSource.View.MoveCurrentToFirst();
                }
            }
        }
        /// <summary>
        /// Does nothing when there is no source or no view yet, like the other two helpers.
        /// </summary>
        public static void SelectFirst(this CollectionViewSource collectionViewSource) {
            if (collectionViewSource == null || collectionViewSource.View == null)
                return;
            collectionViewSource.View.MoveCurrentToFirst();
        }
        public static void SelectLast(this CollectionViewSource collectionViewSource) {
            if (collectionViewSource == null || collectionViewSource.View == null)
                return;
            collectionViewSource.View.MoveCurrentToLast();
        }
    }
}
