/*
 * Provides one strip of a ComplexMargin: a clipping Canvas on which adornment visuals are placed
 * along the margin's axis, by top and bottom for a vertical part or by left and right for a
 * horizontal one. CreateVisual builds the canvas and records its orientation and size, and the
 * overridden AddVisual and RemoveVisual put adornment visuals on that canvas. TranslateMargin
 * reacts to a layout change that scrolls the viewport along the part's own axis by rebinding every
 * adornment to the new snapshot and removing them all. The IComplexMarginPart members convert
 * points between screen and canvas coordinates and report the canvas size in whole pixels.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Platform.Drawing;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;

using System.Drawing;
using Orientation = DevExpress.ZenmeRix.Margins.MarginOrientation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Drawing.Point;

#pragma warning disable 67

namespace DevExpress.ZenmeRix.MefComponents {
    public class ComplexMarginPart : AdornmentVisualizerBase, IComplexMarginPart {
        string _Name;
        double _Size;
        double _TempVisualSize;
        FrameworkElement _Visual;
        IWpfTextView _View;
        public ComplexMarginPart(IWpfTextView view, string name) {
            _View = view;
            _Name = name;
        }
        #region IComplexMarginPart Members
        /// <summary>
        /// Returns Point.Empty when the input is empty (which for System.Drawing.Point includes
        /// 0,0), when there is no canvas, or when the canvas has no presentation source, since
        /// WPF's PointToScreen needs one. Coordinates are truncated, so a screen X of 12.7 becomes
        /// 12.
        /// </summary>
        Point IComplexMarginPart.ToScreenPoint(Point point) {
            if (point.IsEmpty || Visual == null)
                return Point.Empty;
            System.Windows.Point inputPoint = new System.Windows.Point(point.X, point.Y);
            PresentationSource source = PresentationSource.FromVisual(Visual);
            if (source == null)
                return Point.Empty;
            System.Windows.Point screenPoint = Visual.PointToScreen(inputPoint);
            return new Point((int)screenPoint.X, (int)screenPoint.Y);
        }
        /// <summary>
        /// Works like ToScreenPoint in reverse, mapping a screen point into canvas coordinates
        /// under the same three Point.Empty cases and the same truncation.
        /// </summary>
        Point IComplexMarginPart.ToClientPoint(Point point) {
            if (point.IsEmpty || Visual == null)
                return Point.Empty;
            System.Windows.Point inputPoint = new System.Windows.Point(point.X, point.Y);
            if (PresentationSource.FromVisual(Visual) == null)
                return Point.Empty;
            System.Windows.Point clientPoint = Visual.PointFromScreen(inputPoint);
            return new Point((int)clientPoint.X, (int)clientPoint.Y);
        }
        #endregion
        /// <summary>
        /// Each call replaces the part's canvas, and the part keeps only the newest one.
        /// Orientation is set only here, so every orientation-dependent method depends on this call
        /// having been made first.
        /// </summary>
        internal virtual FrameworkElement CreateVisual(ComplexMargin complexMargin, Orientation orientation, double size) {
            _Visual = new System.Windows.Controls.Canvas();
            _Visual.ClipToBounds = true;
            Orientation = orientation;
            MarginUtils.SetSize(_Visual, size, Orientation);
            _Size = size;
            return _Visual;
        }
        private double GetStartLocation(UIElement visual) {
            if (Orientation == Orientation.Vertical)
                return Canvas.GetTop(visual);
            return Canvas.GetLeft(visual);
        }
        /// <summary>
        /// The end value is read from the same Bottom or Right attached property that SetLocation
        /// writes it to, so the values GetLocation reads match those SetLocation stored.
        /// </summary>
        private void GetLocation(UIElement visual, out double start, out double end) {
            if (Orientation == Orientation.Vertical) {
                start = Canvas.GetTop(visual);
                end = Canvas.GetBottom(visual);
                return;
            }
            start = Canvas.GetLeft(visual);
            end = Canvas.GetRight(visual);
        }
        /// <summary>
        /// Only scrolling along the part's own axis counts. For a vertical part whose ViewportTop
        /// goes from 100 to 160, the delta is -60. A horizontal scroll on the same part gives 0.
        /// </summary>
        private double GetTranslationDelta(ViewState oldState, ViewState newState, bool verticalTranslation, bool horizontalTranslation) {
            double delta = 0;
            if (verticalTranslation && Orientation == Orientation.Vertical)
                delta = oldState.ViewportTop - newState.ViewportTop;
            if (horizontalTranslation && Orientation == Orientation.Horizontal)
                delta = oldState.ViewportLeft - newState.ViewportLeft;
            return delta;
        }
        /// <summary>
        /// Start and end move by the same amount, so the size is kept. With start 40, end 55 and
        /// delta 18, the result is 58 and 73.
        /// </summary>
        private void TranslateVisual(UIElement visual, double translationDelta) {
            double visualStart;
            double visualEnd;
            GetLocation(visual, out visualStart, out visualEnd);
            double translatedStart = visualStart + translationDelta;
            double translatedEnd = visualEnd + translationDelta;
            SetLocation(visual, translatedStart, translatedEnd);
        }
        /// <summary>
        /// The visuals are not moved. Every adornment is pointed at the new snapshot, collected,
        /// and then removed after the loop, so AdornmentList is not changed while it is being
        /// enumerated.
        /// </summary>
        internal void TranslateWholeMargin(double translationDelta, ITextSnapshot snapshot) {
            List<AdornmentBase> removedAdornments = new List<AdornmentBase>();
            foreach (AdornmentData data in AdornmentList) {
                UIElement visual = data.Visual;
                data.SetSnapshot(snapshot);
                removedAdornments.Add(data.Adornment);
            }
            RemoveAdornments(removedAdornments);
        }
        /// <summary>
        /// With a stored start of 40 and end of 55, the size is 15.
        /// </summary>
        double GetVisualSize(UIElement visual) {
            double start;
            double end;
            GetLocation(visual, out start, out end);
            return end - start;
        }
        void TranslateOrResizeVisualsIfNeeded(TextViewLayoutChangedEventArgs e, IWpfTextView view) {
            if (e == null || view == null)
                return;
            List<AdornmentBase> removed = new List<AdornmentBase>();
            foreach (AdornmentData data in AdornmentList) {
                bool isCreated = data.Span.HasValue;
                if (isCreated) {
                    data.SetSnapshot(e.NewSnapshot);
                    SnapshotSpan span = data.Span.Value;
                    UIElement visual = data.Visual;
                    if (visual != null) {
                        ITextViewLine startLine = view.TextViewLines.GetTextViewLineContainingBufferPosition(span.Start);
                        ITextViewLine endLine = view.TextViewLines.GetTextViewLineContainingBufferPosition(span.End);
                        if (startLine == null) {
                            removed.Add(data.Adornment);
                        }
                        else {
                            // Without a buffer change this marker is left as is and the loop
                            // goes on with the next one.
                            if (e.NewSnapshot.Version.VersionNumber == e.OldSnapshot.Version.VersionNumber)
                                continue; // no changes in buffer
                            if (startLine.Change == TextViewLineChange.Translated)
                                TranslateVisual(visual, startLine.DeltaY);
                            else {
                                if (endLine != null && startLine != endLine && endLine.Change == TextViewLineChange.Translated) {
                                    double visualSize = GetVisualSize(visual);
                                    ScaleTransform transform = visual.RenderTransform as ScaleTransform;
                                    if (transform == null) {
                                        // The current height is taken from each marker's own
                                        // scale, so stretched markers do not share one size.
                                        transform = new ScaleTransform();
                                    }
                                    _TempVisualSize = visualSize * transform.ScaleY;
                                    double newTempVisualSize = _TempVisualSize + endLine.DeltaY;
                                    double newScaleY = newTempVisualSize / visualSize;
                                    _TempVisualSize = newTempVisualSize;
                                    transform.ScaleY = newScaleY;
                                    visual.RenderTransform = transform;
                                }
                            }
                        }
                    }
                }
            }
            foreach (AdornmentBase adornment in removed)
                RemoveAdornment(adornment);
        }
        /// <summary>
        /// Only a nonzero, non-NaN delta along the part's axis clears the part. A vertical part
        /// that sees only horizontal scrolling gives a delta of 0 and is left as it is.
        /// </summary>
        internal void TranslateMargin(TextViewLayoutChangedEventArgs e, IWpfTextView view) {
            double translationDelta = GetTranslationDelta(e.OldViewState, e.NewViewState, e.VerticalTranslation, e.HorizontalTranslation);
            if (!Double.IsNaN(translationDelta) && translationDelta != 0) {
                TranslateWholeMargin(translationDelta, e.NewSnapshot);
            }
        }
        internal void Scale(ScaleTransform transform) {
        }
        /// <summary>
        /// The visual spans the full breadth of the strip, from 0 to Size across, and from start to
        /// end along it.
        /// </summary>
        private void SetVerticalLocation(UIElement visual, double start, double end) {
            Canvas.SetLeft(visual, 0);
            Canvas.SetTop(visual, start);
            Canvas.SetRight(visual, Size);
            Canvas.SetBottom(visual, end);
        }
        /// <summary>
        /// This is the mirror of the vertical case: from start to end across, and from 0 to Size
        /// down.
        /// </summary>
        private void SetHorizontalLocation(UIElement visual, double start, double end) {
            Canvas.SetLeft(visual, start);
            Canvas.SetTop(visual, 0);
            Canvas.SetRight(visual, end);
            Canvas.SetBottom(visual, Size);
        }
        private void SetLocation(UIElement visual, double start, double end) {
            if (Orientation == Orientation.Vertical) {
                SetVerticalLocation(visual, start, end);
                return;
            }
            SetHorizontalLocation(visual, start, end);
        }
        /// <summary>
        /// Only the rectangle's edges along the part's axis are used. A Rect with Top 30 and Bottom
        /// 48 on a vertical part gives start 30 and end 48, while the cross-axis edges become 0 and
        /// Size.
        /// </summary>
        internal void SetLocation(UIElement visual, DevExpress.ZenmeRix.Platform.Drawing.Rect visualBounds) {
            double visualStart;
            double visualEnd;
            if (Orientation == Orientation.Vertical) {
                visualStart = visualBounds.Top;
                visualEnd = visualBounds.Bottom;
            }
            else {
                visualStart = visualBounds.Left;
                visualEnd = visualBounds.Right;
            }
            SetLocation(visual, visualStart, visualEnd);
        }
        /// <summary>
        /// Returns false until CreateVisual has built the canvas, so nothing is added before the
        /// part has a visual.
        /// </summary>
        protected override bool AddVisual(UIElement visual) {
            Panel panel = Visual as Panel;
            if (panel == null)
                return false;
            panel.Children.Add(visual);
            return true;
        }
        protected override void RemoveVisual(UIElement visual) {
            Panel panel = Visual as Panel;
            if (panel == null)
                return;
            panel.Children.Remove(visual);
        }
        /// <summary>
        /// The stored Size is updated along with the canvas, and later SetLocation calls read it
        /// for the cross-axis extent.
        /// </summary>
        public void SetSize(double size) {
            MarginUtils.SetSize(Visual, size, Orientation);
            _Size = size;
        }
        public string Name {
            get { return _Name; }
        }
        public double Size {
            get { return _Size; }
        }
        public Orientation Orientation { get; private set; }
        public FrameworkElement Visual {
            get { return _Visual; }
        }
        /// <summary>
        /// This is the rendered size truncated to whole pixels, or Size.Empty without a canvas. It
        /// is not the requested thickness that the Size property above holds.
        /// </summary>
        System.Drawing.Size IComplexMarginPart.Size {
            get { return Visual == null ? System.Drawing.Size.Empty : new System.Drawing.Size((int)Visual.ActualWidth, (int)Visual.ActualHeight); }
        }
        object IComplexMarginPart.Visual {
            get { return Visual; }
        }
    }
}
