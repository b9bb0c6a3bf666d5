/*
 * A WPF popup that lists test results and an optional caption inside a rounded balloon with an
 * arrow, placed above a given screen point. The constructor fills the content, stores the point
 * and subscribes to Visual Studio deactivation and editor scrolling, both of which close the
 * window. Positioning and the balloon shape wait for the Loaded event, when the size is known. A
 * static slot holds the tooltip currently shown; each newly loaded tooltip hides the previous one
 * first, so at most one stays open.
 */
namespace CR_UnitTestRunner {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using CR_UnitTestRunner.UI;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Core.Testing;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.UserControls.TestRunner;
    using Color = System.Drawing.Color;
    using FontStyle = System.Drawing.FontStyle;
    using Font = System.Drawing.Font;
    using SystemColors = System.Drawing.SystemColors;
    using PointF = System.Drawing.PointF;
    using Rectangle = System.Drawing.Rectangle;
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;
    using Pen = System.Drawing.Pen;
    using TextRenderingHint = System.Drawing.Text.TextRenderingHint;
    #region ToolTipWindowWPF
    public partial class ToolTipWindowWPF : Window {
        #region Private Fields
        /// <summary>
        /// Target point, divided by the active view's DpiX/DpiY when the window is positioned.
        /// </summary>
        System.Windows.Point _Location;
        /// <summary>
        /// The tooltip currently shown; cleared by CloseWindow and HideVisible.
        /// </summary>
        static ToolTipWindowWPF _VisibleToolTip;
        #endregion
        #region Constructors & Dispose
        public ToolTipWindowWPF() {
            this.InitializeComponent();
        }
        public ToolTipWindowWPF(ToolTipData data, Point location) : this(data, new System.Windows.Point(location.X, location.Y)) { }
        public ToolTipWindowWPF(ToolTipData data, System.Windows.Point location) : this() {
            // With null data the window stays empty, subscribes to no events and never positions
            // itself.
            if (data == null)
                return;
            #region Test Results
            if (data.TestResults != null) {
                foreach (TestResult result in data.TestResults)
                    this.stackPanel.Children.Add(new TestResultControl(result));
            }
            #endregion
            #region Caption
            Color color = CodeRush.Hints.Appearance.Messages.Foreground;
            // Converts the System.Drawing hint colour into a WPF brush.
            System.Windows.Media.SolidColorBrush foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
            this.txtCaption.Foreground = foreground;
            if (data.Caption != null && data.Caption.Count > 0) {
                txtCaption.Inlines.AddRange(data.Caption);
            } else {
                txtCaption.Visibility = Visibility.Collapsed;
            }
            this._Location = location;
            this.Loaded += new RoutedEventHandler(this.ehLoaded);
            EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
            EventNexus.EditorScrolled += new EditorScrolledEventHandler(EventNexus_EditorScrolled);
            #endregion
        }
        void CloseWindow() {
            // Removing a fresh delegate works because delegates compare equal by target and
            // method.
            EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
            EventNexus.EditorScrolled -= new EditorScrolledEventHandler(EventNexus_EditorScrolled);
            if (_VisibleToolTip == this)
                _VisibleToolTip = null;
            this.Close();
        }
        #endregion
        public static void HideVisible() {
            if (_VisibleToolTip == null)
                return;
            _VisibleToolTip.Hide();
            _VisibleToolTip.CloseWindow();
            _VisibleToolTip = null;
        }
        void ehLoaded(object sender, RoutedEventArgs e) {
            try {
                HideVisible();
                _VisibleToolTip = this;
                // Detaches itself so layout runs only on the first load.
                this.Loaded -= new RoutedEventHandler(this.ehLoaded);
                double height = this.Height;
                double width = this.Width;
                double dpiX = CodeRush.TextViews.Active.DpiX;
                double dpiY = CodeRush.TextViews.Active.DpiY;
                // Before VS2010 the rendered ActualHeight/ActualWidth are used instead of the set
                // Height/Width.
                if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010)) {
                    height = ActualHeight;
                    width = ActualWidth;
                }
                // Puts the window's bottom edge at the target point.
                this.Top = this._Location.Y / dpiY - height;
                int Offset = 0;
                // If the window would start above the screen it is clamped to 0, and Offset keeps
                // the overflow; Top -30 gives Offset 30, which later raises the arrow tip.
                if (this.Top < 0) {
                    Offset = (int)Math.Abs(this.Top);
                    this.Top = 0;
                }
                this.Left = this._Location.X / dpiX;
                #region Add tooltip shape
                Path path = new Path();
                Color colorBackground = CodeRush.Hints.Appearance.Messages.Background;
                System.Windows.Media.SolidColorBrush background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(colorBackground.A, colorBackground.R, colorBackground.G, colorBackground.B));
                path.Fill = background;
                path.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(205, 177, 124));
                path.Stretch = Stretch.Fill;
                path.StrokeThickness = 1;
                // Inner size of the balloon, excluding the grid's margins.
                double toolTipHeigth = (height - grid.Margin.Bottom - grid.Margin.Top);
                double toolTipWidth = (width - grid.Margin.Left - grid.Margin.Right);
                PathFigure arrowFigure = new PathFigure();
                // The arrow is a triangle from its tip at x=0 to the body's left edge at x=50,
                // spanning ±h/10 around mid-height; with h=100 those points are (50,40) and
                // (50,60).
                arrowFigure.StartPoint = new System.Windows.Point(0, toolTipHeigth - Offset);
                arrowFigure.Segments.Add(new LineSegment(new System.Windows.Point(50, (toolTipHeigth / 2) - (toolTipHeigth / 10)), false));
                arrowFigure.Segments.Add(new LineSegment(new System.Windows.Point(50, (toolTipHeigth / 2) + (toolTipHeigth / 10)), false));
                arrowFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, toolTipHeigth - Offset), false));
                PathGeometry arrowGeometry = new PathGeometry();
                arrowGeometry.Figures.Add(arrowFigure);
                // Body begins where the arrow ends, with corners rounded by 10.
                RectangleGeometry toolTipBody = new RectangleGeometry(new Rect(50, 0, toolTipWidth - 50, toolTipHeigth), 10, 10);
                path.Data = new CombinedGeometry(GeometryCombineMode.Union, arrowGeometry, toolTipBody);
                System.Windows.Media.Effects.DropShadowEffect dropShadow = new System.Windows.Media.Effects.DropShadowEffect();
                dropShadow.BlurRadius = 10;
                dropShadow.Opacity = 0.5;
                dropShadow.ShadowDepth = 4.0;
                path.Effect = dropShadow;
                // Inserted at index 0 so the shape renders behind the text and result controls.
                this.root.Children.Insert(0, path);
                #endregion
                // Moves the window down by the bottom margin so the drawn shape, not the margin,
                // sits above the point.
                this.Top += grid.Margin.Bottom;
            } catch {
            }
        }
        /// <summary>
        /// Loss of Visual Studio focus closes the tooltip.
        /// </summary>
        void EventNexus_VisualStudioDeactivated() {
            CloseWindow();
        }
        /// <summary>
        /// Any editor scroll closes the tooltip, since its position would no longer match the text.
        /// </summary>
        void EventNexus_EditorScrolled(EditorScrolledEventArgs ea) {
            CloseWindow();
        }
    }
    #endregion
}
