/*
 * Holds the highlighting settings for one node kind: color, opacity, thickness and drawing
 * suppression. Preview values fall back to the parent StructuralHighlightingOptions defaults when
 * a Use flag is off and a parent is attached. Any setting change, and any change to the parent's
 * DefaultColor, DefaultOpacity or DefaultThickness, raises notifications for all three Preview
 * properties so that bound previews refresh. Colors are stored separately for dark and light
 * themes, and CustomColor routes to whichever one matches the current theme.
 */
using System.ComponentModel;
using System.Windows.Media;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options {
    public sealed partial class NodeHighlightingOptions : OptionsContainer {
        /// <summary>
        /// Assigned only through ParentOptions, which keeps the PropertyChanged subscription in
        /// step with the current parent.
        /// </summary>
        StructuralHighlightingOptions parentOptions;

        /// <summary>
        /// Only the three parent defaults feed the previews, so changes to other parent properties
        /// are ignored.
        /// </summary>
        void ehParentPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "DefaultColor" || e.PropertyName == "DefaultOpacity" || e.PropertyName == "DefaultThickness")
                PreviewChanged();
        }
        void PreviewChanged() {
            OnPropertyChanged("PreviewBrush", false);
            OnPropertyChanged("PreviewOpacity", false);
            OnPropertyChanged("PreviewThickness", false);
        }
        internal StructuralHighlightingOptions ParentOptions {
            get { return parentOptions; }
            // The old parent is unsubscribed before the new one is subscribed, so a replaced
            // parent no longer refreshes previews and the handler is not attached twice. Assigning
            // the same parent returns early and raises nothing.
            set {
                if (parentOptions == value)
                    return;
                if (parentOptions != null)
                    parentOptions.PropertyChanged -= ehParentPropertyChanged;
                parentOptions = value;
                if (parentOptions != null)
                    parentOptions.PropertyChanged += ehParentPropertyChanged;
                PreviewChanged();
            }
        }
        public override string ToString() {
            return NodeName;
        }
        /// <summary>
        /// Reads and writes whichever of CustomDarkColor or CustomLightColor matches the theme at
        /// the moment of the call, so switching themes changes what this property returns.
        /// </summary>
        public Color CustomColor {
            get {
                if (UIThemeHolder.Instance.IsDarkTheme)
                    return CustomDarkColor;
                return CustomLightColor;
            }
            set {
                var newColor = value;
                var transparency = value.A;
                // Alpha is forced to 255 before storing; opacity is a separate setting in
                // CustomOpacity.
                newColor.A = 255;
                if (UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty(() => CustomDarkColor, newColor);
                else
                    SetProperty(() => CustomLightColor, newColor);
                // CustomColor has no stored value of its own, so its notification and the preview
                // refresh are raised explicitly after storing the theme color.
                OnPropertyChanged("CustomColor", false);
                PreviewChanged();
            }
        }
        [Option]
        public Color CustomDarkColor {
            get { return GetProperty(() => CustomDarkColor); }
            // Any incoming alpha is replaced with 255, so a color of #80FF0000 is stored as
            // #FFFF0000.
            set {
                byte transparency = value.A;
                transparency = 255;
                SetProperty(() => CustomDarkColor, Color.FromArgb(transparency, value.R, value.G, value.B));
            }
        }
        [Option]
        public Color CustomLightColor {
            get { return GetProperty(() => CustomLightColor); }
            // Applies the same opaque rule as CustomDarkColor.
            set {
                byte transparency = value.A;
                transparency = 255;
                SetProperty(() => CustomLightColor, Color.FromArgb(transparency, value.R, value.G, value.B));
            }
        }
        [Option, OptionDefaultValueAttribute((byte)255)]
        public byte CustomOpacity {
            get { return GetProperty(() => CustomOpacity); }
            set { SetProperty(() => CustomOpacity, value, PreviewChanged); }
        }
        [Option, OptionDefaultValueAttribute(1)]
        public byte CustomThickness {
            get { return GetProperty(() => CustomThickness); }
            // Clamps the value to the range 1 to 5 before storing it: 0 becomes 1, and 9 becomes
            // 5.
            set {
                byte result = value;
                if (result < 1)
                    result = 1;
                else if (result > 5)
                    result = 5;
                SetProperty(() => CustomThickness, result, PreviewChanged);
            }
        }
        [Option]
        public string NodeName {
            get { return GetProperty(() => NodeName); }
            set { SetProperty(() => NodeName, value, PreviewChanged); }
        }
        /// <summary>
        /// A new brush is created on every read. The parent's DefaultColor is used only when
        /// UseCustomColor is off and a parent is attached.
        /// </summary>
        public Brush PreviewBrush {
            get {
                if (!UseCustomColor && ParentOptions != null)
                    return new SolidColorBrush(ParentOptions.DefaultColor);
                return new SolidColorBrush(CustomColor);
            }
        }
        /// <summary>
        /// Maps the byte range 0-255 onto 0.0-1.0, using the parent's DefaultOpacity only when
        /// UseCustomOpacity is off and a parent exists. For example, an opacity of 128 gives about
        /// 0.502.
        /// </summary>
        public double PreviewOpacity { get { return (double)(UseCustomOpacity || ParentOptions == null ? CustomOpacity : ParentOptions.DefaultOpacity) / 255; } }
        public byte PreviewThickness {
            get {
                if (!UseCustomThickness && ParentOptions != null)
                    return ParentOptions.DefaultThickness;
                return CustomThickness;
            }
        }
        [Option, OptionDefaultValueAttribute(false)]
        public bool SuppressDrawing {
            get { return GetProperty(() => SuppressDrawing); }
            set { SetProperty(() => SuppressDrawing, value, PreviewChanged); }
        }
        [Option, OptionDefaultValueAttribute(true)]
        public bool UseCustomColor {
            get { return GetProperty(() => UseCustomColor); }
            set { SetProperty(() => UseCustomColor, value, PreviewChanged); }
        }
        [Option, OptionDefaultValueAttribute(true)]
        public bool UseCustomOpacity {
            get { return GetProperty(() => UseCustomOpacity); }
            set { SetProperty(() => UseCustomOpacity, value, PreviewChanged); }
        }
        [Option, OptionDefaultValueAttribute(false)]
        public bool UseCustomThickness {
            get { return GetProperty(() => UseCustomThickness); }
            set { SetProperty(() => UseCustomThickness, value, PreviewChanged); }
        }
    }
}
