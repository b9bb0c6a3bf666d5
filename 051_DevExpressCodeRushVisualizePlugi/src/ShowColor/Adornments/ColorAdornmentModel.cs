/*
 * Draws a colored bar under a color reference in the editor and lets the user pick a replacement
 * color by clicking it. ColorAdornmentModel tells the adornment host where the bar goes (NextLine
 * geometry, bottom-aligned, stretched, one line high) and creates a single ColorBar on its first
 * call. ColorBar builds its brush once from the ColorInfo color. Its render pass draws a thick
 * horizontal stroke snapped to pixels, then a transparent rectangle that lets clicks register. A
 * click opens ShowColorDialog and hands any different color to ColorServices.
 */
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Adornments;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeRush.TextEditor;
using System.Windows.Input;
using DevExpress.CodeRush.VisualizePlugins.ShowColor.UI;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Common;
using DevExpress.Xpf.Editors.Localization;
using System.Windows.Controls;
using Microsoft.CodeAnalysis.Editing;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.Adornments {
    class ColorAdornmentModel : IDocumentAdornmentModel, IAlignedWithLine {
        ColorInfo _ColorBarInfo;
        /// <summary>
        /// Cached on the first CreateVisualElement call and returned as-is afterwards, so its width
        /// and height stay as measured at that first call.
        /// </summary>
        FrameworkElement control;
        public ColorAdornmentModel(ColorInfo colorBarInfo) {
            _ColorBarInfo = colorBarInfo;
        }

        public string Feature => "Show Color";

        public TextLineGeometryKind Geometry => TextLineGeometryKind.NextLine;

        public VerticalAlignment VerticalAlignment => VerticalAlignment.Bottom;

        public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;

        public double CalculateHeight(ITextView wpfView) {
            return wpfView.LineHeight;
        }

        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            if(control == null) {
                double height = CalculateHeight(wpfView);
                var geometry = viewAdornment.CalculateGeometry();
                control = new ColorBar(_ColorBarInfo, geometry.Size.Width, height);
            }
            return control;
        }
    }

    class ColorBar : FrameworkElement {
        Brush brush;
        double thickness;
        ColorInfo info;
        public ColorBar(ColorInfo info, double width, double height) {
            this.info = info;
            this.brush = GetBarBrush(info.Color);
            Width = width;
            Height = height;
            // Stroke thickness is a seventh of the bar height, e.g. a 14 px line height gives a 2
            // px stroke.
            thickness = Height / 7;
            Cursor = Cursors.Hand;
            // Aliased edges keep the stroke crisp instead of blurring its borders across
            // neighbouring pixels.
            SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
        }
        Pen CreatePen() {
            return new Pen(brush, thickness) {
                StartLineCap = PenLineCap.Flat,
                EndLineCap = PenLineCap.Flat,
                LineJoin = PenLineJoin.Miter,
            };
        }
        /// <summary>
        /// Each point adds an X and a Y guideline, which WPF uses to snap the stroke onto whole
        /// device pixels.
        /// </summary>
        GuidelineSet CreateGuidelineSet(IReadOnlyList<Point> points) {
            var guide = new GuidelineSet();
            foreach(var point in points) {
                guide.GuidelinesX.Add(point.X);
                guide.GuidelinesY.Add(point.Y);
            }
            return guide;
        }
        /// <summary>
        /// Fully opaque colors (alpha 255) get a solid brush. Otherwise the brush tiles a 10x5
        /// cell: the whole cell is filled with the translucent color, and its left 5x5 half is
        /// filled again with the same RGB at full opacity, because FromRgb drops alpha. The bar
        /// shows alternating solid and see-through stripes, which signals transparency.
        /// </summary>
        Brush GetBarBrush(ArgbColor argbColor) {
            var alpha = argbColor.Alpha;
            var red = argbColor.Red;
            var green = argbColor.Green;
            var blue = argbColor.Blue;

            var color = argbColor.ToWpf();
            if(alpha == 255) {
                return new SolidColorBrush(color);
            }
            var brush = new DrawingBrush();
            var bg = new GeometryDrawing(new SolidColorBrush(color), null,
                new RectangleGeometry(new Rect(0, 0, 10, 5))
            );

            GeometryGroup gg = new GeometryGroup();
            gg.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), new Size(5, 5))));

            var rl = new GeometryDrawing(new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                red, green, blue
            )), null, gg);

            var drawGroup = new DrawingGroup();
            drawGroup.Children.Add(bg);
            drawGroup.Children.Add(rl);
            brush.Drawing = drawGroup;
            // With the default relative viewport units, a 0.025 width repeats the tile 40 times
            // across the bar, e.g. a 400 px bar gets 10 px tiles.
            brush.Viewport = new Rect(0, 0, 0.025, 1);
            brush.TileMode = TileMode.Tile;
            return brush;
        }
        IReadOnlyList<Point> CalculatePoints() {
            // E.g. a 16 px high bar puts the stroke at y = 14.
            double y = Height * 0.875; // y = 7/8 
            return new[]  {
                new Point(0, y),
                new Point(Width, y),
            };
        }
        /// <summary>
        /// The rectangle covers the lower third of the bar, e.g. y from 12 to 18 on an 18 px bar.
        /// </summary>
        IReadOnlyList<Point> CalculateBoundsRectanglePoints() {
            return new[]  {            
                new Point(0, Height *2/3),
                new Point(Width, Height *2/3),
                new Point(Width, Height),
                new Point(0, Height),
            };
        }
        /// <summary>
        /// Any mouse button opens the dialog. Cancelling or picking the same color returns with no
        /// change, and exceptions are logged instead of thrown. The finally block marks the event
        /// handled on every path, including the early returns, so the editor does not also act on
        /// the click.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e) {
            base.OnMouseDown(e);
            try {
                var dialog = new ShowColorDialog(info.Color);
                if(!dialog.TryGetColor(out ColorDialogResult newColor)) return;
                if(newColor.Equals(info.Color)) return;

                ColorServices.Instance.ChangeColor(info, newColor);
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
            finally {
                e.Handled = true;
            }
        }
        protected override void OnRender(DrawingContext dc) {
            base.OnRender(dc);
            var points = CalculatePoints();
            if(points == null) return;
            var guide = CreateGuidelineSet(points);

            // The guideline set stays active only for the stroke and is removed by the Pop below.
            dc.PushGuidelineSet(guide);
            // Single line
            {
                var geometry = new StreamGeometry();
                using(var context = geometry.Open()) {
                    // The figure is open and unfilled, so only the pen paints and the brush
                    // argument adds no fill.
                    context.BeginFigure(points[0], false, false);
                    context.LineTo(points[1], true, true);
                }

                var pen = CreatePen();
                dc.DrawGeometry(brush, pen, geometry);
            }
            dc.Pop();

            points = CalculateBoundsRectanglePoints();
            var cnt = points.Count;
            // NOTE: rectangle bounds for hit-test event, in orther case event not working because drawing not have background
            var geometry2 = new StreamGeometry();
            using (var context = geometry2.Open()) {
                // The figure here is closed and filled with a non-null transparent brush, which is
                // what makes the area count for hit tests.
                context.BeginFigure(points[0], true, true);
                for(int i = 1; i < cnt; i++) {
                    context.LineTo(points[i], true, true);
                }
            }
            var pen2 = new Pen(Brushes.Transparent, thickness);
            dc.DrawGeometry(Brushes.Transparent, pen2, geometry2);
        }
    }
}
