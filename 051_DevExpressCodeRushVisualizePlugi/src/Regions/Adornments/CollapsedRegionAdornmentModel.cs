/*
 * Supplies the editor adornment for a collapsed region, creating either
 * CollapsedRegionAdornmentNew or the nested legacy canvas according to
 * RegionDrawingOptions.UseNewDrawing. The legacy canvas repaints on each render. It draws nothing
 * while the caret or selection touches the region, while the geometry is not a
 * TextSpanFrameGeometry, or while the region's first and last characters sit on different lines.
 * Otherwise it draws a filled, outlined box holding the region name.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.Adornments {
    sealed class CollapsedRegionAdornmentModel : IDocumentAdornmentModel {
        public string Feature { get { return "Region Painting"; } }
        public CollapsedRegionAdornmentModel(RegionInfo info, RegionDrawingOptions options) {
            Info = info;
            Options = options;
        }
        /// <summary>
        /// The new element receives the geometry computed here, which is null if CalculateGeometry
        /// returns another geometry type; the legacy element recalculates the geometry on every
        /// render instead.
        /// </summary>
        public System.Windows.FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            if (Options.UseNewDrawing) {
                TextSpanFrameGeometry frame = viewAdornment.CalculateGeometry() as TextSpanFrameGeometry;
                return new CollapsedRegionAdornmentNew(Info, Options, frame);
            }
            else
                return new CollapsedRegionAdornment(wpfView, viewAdornment, Info, Options);
        }

        RegionInfo Info { get; }

        RegionDrawingOptions Options { get; }

        sealed class CollapsedRegionAdornment : Canvas {

            ITextView textView;
            TextViewAdornment textViewAdornment;
            RegionInfo info;
            RegionDrawingOptions drawingOptions;
            public CollapsedRegionAdornment(ITextView textView, TextViewAdornment textViewAdornment, RegionInfo info, RegionDrawingOptions drawingOptions) {
                this.textView = textView;
                this.textViewAdornment = textViewAdornment;
                this.info = info;
                this.drawingOptions = drawingOptions;
                // The canvas takes no hit tests, so mouse input reaches the elements beneath it.
                IsHitTestVisible = false;
            }
            /// <summary>
            /// Hides the box while the caret lies in the span or the selection overlaps it. The
            /// selection ends are ordered with Min and Max because FromBounds needs a start that is
            /// not after the end.
            /// </summary>
            bool CanDraw(Microsoft.CodeAnalysis.Text.TextSpan regionSpan) {
                int caretPosition = textView.Caret.CaretPosition;
                if (regionSpan.IntersectsWith(caretPosition))
                    return false;
                var textSelection = textView.Selection;
                if (textSelection == null || textSelection.IsEmpty)
                    return true;
                int startPosition = Math.Min(textSelection.StartPosition, textSelection.EndPosition);
                int endPosition = Math.Max(textSelection.StartPosition, textSelection.EndPosition);
                if (Microsoft.CodeAnalysis.Text.TextSpan.FromBounds(startPosition, endPosition).IntersectsWith(regionSpan))
                    return false;
                return true;
            }
            System.Windows.Media.GuidelineSet CreateGuidlineSet(params System.Windows.Point[] points) {
                GuidelineSet guidelines = new System.Windows.Media.GuidelineSet();
                double halfPenWidth = 0.5;
                foreach (System.Windows.Point point in points) {
                    guidelines.GuidelinesX.Add(point.X + halfPenWidth);
                    guidelines.GuidelinesY.Add(point.Y + halfPenWidth);
                }
                return guidelines;
            }
            protected override void OnRender(System.Windows.Media.DrawingContext dc) {
                base.OnRender(dc);
                if (!CanDraw(info.FullSpan)) return;
                TextSpanFrameGeometry frame = textViewAdornment.CalculateGeometry() as TextSpanFrameGeometry;
                if (frame == null)
                    return;
                Rect? start = textView.GetCharacterBounds(info.FullSpan.Start);
                Rect? end = textView.GetCharacterBounds(info.FullSpan.End);
                if (start == null || end == null)
                    return;
                var rectStart = start.Value;
                var rectEnd = end.Value;
                // Nothing is painted unless the span's first and last characters have the same Y.
                if (rectStart.Y != rectEnd.Y)
                    return;
                // Coordinates are made relative to the frame. X is the larger left edge of the two
                // characters minus frame.Location.X, and Y is the distance from the frame's start
                // rect to its end rect. For example, characters at X 120 and 180 with the frame at
                // X 100 give x = 80.
                Point offset = frame.Location;
                Point offsetPoint = new System.Windows.Point(
                        Math.Max(rectStart.Location.X, rectEnd.Location.X) - offset.X,
                        frame.EndRect.Y - frame.StartRect.Y);
                FormattedText formattedText = new System.Windows.Media.FormattedText(this.info.Name, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, drawingOptions.Typeface, drawingOptions.FontSize, new SolidColorBrush(drawingOptions.CollapsedRegionsTextColor));
                SolidColorBrush fillBrush = new System.Windows.Media.SolidColorBrush(drawingOptions.CollapsedRegionsFillColor);
                Pen linePen = new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(drawingOptions.CollapsedRegionsLineColor), 1);
                // The box is as wide as the wider of the two characters and one unit taller than
                // the start character; it is drawn before the text so the name stays on top.
                System.Windows.Rect containingRect = new System.Windows.Rect(offsetPoint, new Size(Math.Max(rectStart.Width, rectEnd.Width), rectStart.Height + 1));
                dc.DrawRectangle(fillBrush, linePen, containingRect);
                dc.DrawText(formattedText, offsetPoint);
            }
        }
    }
}
