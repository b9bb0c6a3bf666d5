/*
 * A WPF control whose template supplies three GradientStop parts and a Brush part, with six
 * dependency properties (three colors and three offsets) copied onto those stops. Every change to
 * any of the six runs a static callback, then a virtual instance hook, then ProcessBackground,
 * which rewrites all three stops at once. Until OnApplyTemplate finds the parts, the stop fields
 * are null and changes are only stored. OnApplyTemplate then pushes whatever values were already
 * set. GradientStopEventArgs simply carries one GradientStop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.WPFUserControls {
    [TemplatePart(Name = "startGradientStop", Type = typeof(Color))]
    [TemplatePart(Name = "middleGradientStop", Type = typeof(Color))]
    [TemplatePart(Name = "endGradientStop", Type = typeof(Color))]
    [TemplatePart(Name = "brush", Type = typeof(Brush))]
    public class GlareFrame : Control {
        /// <summary>
        /// Template element names looked up by OnApplyTemplate; a template must use these exact
        /// x:Name values or the matching field stays null.
        /// </summary>
        public const string StartGradientStopName = "startGradientStop";
        public const string MiddleGradientStopName = "middleGradientStop";
        public const string EndGradientStopName = "endGradientStop";
        public const string BrushName = "brush";
        /// <summary>
        /// None of the six registrations gives a default value, so colors start as default(Color)
        /// and offsets start at 0.0, which puts all three stops at offset 0 until they are set.
        /// </summary>
        public static readonly DependencyProperty StartColorProperty = DependencyProperty.Register(
            "StartColor", typeof(Color), typeof(GlareFrame),
            new PropertyMetadata(new PropertyChangedCallback(OnStartColorChanged)));
        public static readonly DependencyProperty MiddleColorProperty = DependencyProperty.Register(
            "MiddleColor", typeof(Color), typeof(GlareFrame),
            new PropertyMetadata(new PropertyChangedCallback(OnMiddleColorChanged)));
        public static readonly DependencyProperty EndColorProperty = DependencyProperty.Register(
            "EndColor", typeof(Color), typeof(GlareFrame),
            new PropertyMetadata(new PropertyChangedCallback(OnEndColorChanged)));
        public static readonly DependencyProperty StartColorOffsetProperty = DependencyProperty.Register(
            "StartColorOffset", typeof(double), typeof(GlareFrame),
            new PropertyMetadata(new PropertyChangedCallback(OnStartColorOffsetChanged)));
        public static readonly DependencyProperty MiddleColorOffsetProperty = DependencyProperty.Register(
            "MiddleColorOffset", typeof(double), typeof(GlareFrame),
            new PropertyMetadata(new PropertyChangedCallback(OnMiddleColorOffsetChanged)));
        public static readonly DependencyProperty EndColorOffsetProperty = DependencyProperty.Register(
            "EndColorOffset", typeof(double), typeof(GlareFrame),
            new PropertyMetadata(new PropertyChangedCallback(OnEndColorOffsetChanged)));
        /// <summary>
        /// Null before the template is applied, or when a part is missing or is not a GradientStop,
        /// because the "as" cast yields null instead of throwing.
        /// </summary>
        GradientStop _StartGradientStop;
        GradientStop _MiddleGradientStop;
        GradientStop _EndGradientStop;
        Brush _Brush;
        public GlareFrame() {
            // Makes WPF look up the default style, and so the template holding the named parts,
            // under this type's key in the theme resources.
            DefaultStyleKey = typeof(GlareFrame);
        }
        /// <summary>
        /// Writes all three stops from the current property values no matter which property
        /// changed, so every hook can call it alike. Each null check skips a part the template
        /// lacks. The values are passed through unclamped and unsorted.
        /// </summary>
        private void ProcessBackground() {
            if (_StartGradientStop != null) {
                _StartGradientStop.Color = StartColor;
                _StartGradientStop.Offset = StartColorOffset;
            }
            if (_MiddleGradientStop != null) {
                _MiddleGradientStop.Color = MiddleColor;
                _MiddleGradientStop.Offset = MiddleColorOffset;
            }
            if (_EndGradientStop != null) {
                _EndGradientStop.Color = EndColor;
                _EndGradientStop.Offset = EndColorOffset;
            }
        }
        /// <summary>
        /// Each static callback casts the sender to GlareFrame, which holds because the property is
        /// registered with this owner type, and forwards the old and new values to the virtual
        /// hook.
        /// </summary>
        static void OnStartColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((GlareFrame)obj).OnStartColorChanged((Color)args.OldValue, (Color)args.NewValue);
        }
        static void OnMiddleColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((GlareFrame)obj).OnMiddleColorChanged((Color)args.OldValue, (Color)args.NewValue);
        }
        static void OnEndColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((GlareFrame)obj).OnEndColorChanged((Color)args.OldValue, (Color)args.NewValue);
        }
        static void OnStartColorOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((GlareFrame)obj).OnStartColorOffsetChanged((double)args.OldValue, (double)args.NewValue);
        }
        static void OnMiddleColorOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((GlareFrame)obj).OnMiddleColorOffsetChanged((double)args.OldValue, (double)args.NewValue);
        }
        static void OnEndColorOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((GlareFrame)obj).OnEndColorOffsetChanged((double)args.OldValue, (double)args.NewValue);
        }
        /// <summary>
        /// The hooks ignore oldValue and newValue and simply resync. An override that skips the
        /// base call stops that property from reaching its gradient stop.
        /// </summary>
        protected virtual void OnStartColorChanged(Color oldValue, Color newValue) {
            ProcessBackground();
        }
        protected virtual void OnMiddleColorChanged(Color oldValue, Color newValue) {
            ProcessBackground();
        }
        protected virtual void OnEndColorChanged(Color oldValue, Color newValue) {
            ProcessBackground();
        }
        protected virtual void OnStartColorOffsetChanged(double oldValue, double newValue) {
            ProcessBackground();
        }
        protected virtual void OnMiddleColorOffsetChanged(double oldValue, double newValue) {
            ProcessBackground();
        }
        protected virtual void OnEndColorOffsetChanged(double oldValue, double newValue) {
            ProcessBackground();
        }
        /// <summary>
        /// Order matters here. For example, StartColorOffset = 0.3 set in XAML before the template
        /// loads finds null fields in ProcessBackground, so nothing happens. The final
        /// ProcessBackground call here is what copies 0.3 onto the start stop. Without it, such
        /// early values would never show until changed again.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            _StartGradientStop = GetTemplateChild(StartGradientStopName) as GradientStop;
            _MiddleGradientStop = GetTemplateChild(MiddleGradientStopName) as GradientStop;
            _EndGradientStop = GetTemplateChild(EndGradientStopName) as GradientStop;
            // The brush part is only captured for the Brush property. ProcessBackground never
            // touches it.
            _Brush = GetTemplateChild(BrushName) as Brush;
            ProcessBackground();
        }
        /// <summary>
        /// Read-only, and null until OnApplyTemplate runs or when the template has no matching
        /// Brush part.
        /// </summary>
        public Brush Brush {
            get { return _Brush; }
        }
        public Color StartColor {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }
        public Color EndColor {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }
        public Color MiddleColor {
            get { return (Color)GetValue(MiddleColorProperty); }
            set { SetValue(MiddleColorProperty, value); }
        }
        /// <summary>
        /// Offsets go straight to GradientStop.Offset with no range or order check, so keeping
        /// start, middle and end in sequence is the caller's job.
        /// </summary>
        public double StartColorOffset {
            get { return (double)GetValue(StartColorOffsetProperty); }
            set { SetValue(StartColorOffsetProperty, value); }
        }
        public double EndColorOffset {
            get { return (double)GetValue(EndColorOffsetProperty); }
            set { SetValue(EndColorOffsetProperty, value); }
        }
        public double MiddleColorOffset {
            get { return (double)GetValue(MiddleColorOffsetProperty); }
            set { SetValue(MiddleColorOffsetProperty, value); }
        }
    }
    /// <summary>
    /// Holds the GradientStop passed to the constructor and exposes it read-only through Stop.
    /// </summary>
    public class GradientStopEventArgs : EventArgs {
        GradientStop _Stop;
        public GradientStopEventArgs(GradientStop stop) {
            _Stop = stop;
        }
        public GradientStop Stop {
            get { return _Stop; }
        }
    }
}
