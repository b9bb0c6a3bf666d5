using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Wpf;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DevExpress.CodeRush.DebugVisualizer.Options
{
    /// <summary>
    /// Color options for the design.
    /// </summary>
    [Export(typeof(IColorOptions))]
    public class ColorOptions : IColorOptions
    {
        /// <summary>
        /// Each palette is created only when its theme is first asked for. Lazy&lt;T&gt; in its
        /// default mode builds it once, even when several threads read it at the same time.
        /// </summary>
        private Lazy<DarkColors> darkColors = new Lazy<DarkColors>(() => new DarkColors());
        private Lazy<LightColors> lightColors = new Lazy<LightColors>(() => new LightColors());
        /// <summary>
        /// The theme is read again on every property access, so a theme switch takes effect on the
        /// next read without rebuilding anything. The two palettes keep separate formatted strings,
        /// so each one needs its own ResetFormattedStrings call.
        /// </summary>
        private IColorOptions Current => UIThemeHolder.Instance.IsDarkTheme ? darkColors.Value : (IColorOptions)lightColors.Value;

        /// <summary>
        /// Background color for exception thrown icon.
        /// </summary>
        /// <value>Color</value>
        public Brush ExceptionThrownBackgroundColor => Current.ExceptionThrownBackgroundColor;

        /// <summary>
        /// Glyph color for exception thrown icon.
        /// </summary>
        /// <value>Color</value>
        public Brush ExceptionThrownGlyphColor => Current.ExceptionThrownGlyphColor;

        /// <summary>
        /// Drag line color from left of the exception throw icon to exception line.
        /// </summary>
        /// <value>Color</value>
        public Brush ExceptionThrownLineColor => Current.ExceptionThrownLineColor;

        /// <summary>
        /// Loop counter text color in loop visualizer.
        /// </summary>
        /// <value>Color</value>
        public Color LoopCounterColor => Current.LoopCounterColor;

        /// <summary>
        /// Expression visualizer code text color.
        /// </summary>
        /// <value>Color</value>
        public Color ExpressionVisualizerCodeColor => Current.ExpressionVisualizerCodeColor;

        /// <summary>
        /// Expression visualizer code text background color.
        /// </summary>
        /// <value>Color</value>
        public Color ExpressionVisualizerCodeBackgroundColor => Current.ExpressionVisualizerCodeBackgroundColor;

        /// <summary>
        /// Repeated code color in expression visualizer.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionVisualizerRepeatedCodeColor => Current.ExpressionVisualizerRepeatedCodeColor;

        /// <summary>
        /// Formatted string for expression value visualizer to show arrow between original code and the value.
        /// </summary>
        /// <value>A FormattableString</value>
        public FormattableString ArrowFormattedString => Current.ArrowFormattedString;

        /// <summary>
        /// Formatted string for expression value visualizer when value is not evaluated.
        /// </summary>
        /// <value>A FormattableString</value>
        public FormattableString QuestionMarkFormattedString => Current.QuestionMarkFormattedString;

        /// <summary>
        /// Default value color in expression value visualizer.
        /// </summary>
        /// <value>Color</value>
        public Color ExpressionValueValueTextColor => Current.ExpressionValueValueTextColor;

        /// <summary>
        /// Changed value color in expression value visualizer.
        /// </summary>
        /// <value>Color</value>
        public Color ExpressionValueChangedValueTextColor => Current.ExpressionValueChangedValueTextColor;

        /// <summary>
        /// Conclusive logic value color in expression value visualizer.
        /// </summary>
        /// <value>Color</value>
        public Color ExpressionValueConclusiveValueTextColor => Current.ExpressionValueConclusiveValueTextColor;

        /// <summary>
        /// Expression value visualizer background color.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueBackgroundColor => Current.ExpressionValueBackgroundColor;

        /// <summary>
        /// Expression value visualizer border color.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueBorderColor => Current.ExpressionValueBorderColor;

        /// <summary>
        /// Expression value visualizer line color which drags from value to expression line.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueExpressionLineColor => Current.ExpressionValueExpressionLineColor;

        /// <summary>
        /// Active expression value visualizer background color.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueActiveBackgroundColor => Current.ExpressionValueActiveBackgroundColor;

        /// <summary>
        /// Active expression value visualizer border color.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueActiveBorderColor => Current.ExpressionValueActiveBorderColor;

        /// <summary>
        /// Active expression value visualizer line color which drags from value to expression line.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueActiveExpressionLineColor => Current.ExpressionValueActiveExpressionLineColor;

        /// <summary>
        /// Parent code expression value visualizer background color.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueParentBackgroundColor => Current.ExpressionValueParentBackgroundColor;

        /// <summary>
        /// Parent code expression value visualizer border color.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueParentBorderColor => Current.ExpressionValueParentBorderColor;

        /// <summary>
        /// Parent code expression value visualizer line color which drags from value to expression line.
        /// </summary>
        /// <value>Color</value>
        public Brush ExpressionValueParentExpressionLineColor => Current.ExpressionValueParentExpressionLineColor;

        /// <summary>
        /// Successfully evaluated expression visualizer border color.
        /// </summary>
        /// <value>Color</value>
        public Brush EvaluatedCodeBorderColor => Current.EvaluatedCodeBorderColor;

        /// <summary>
        /// Successfully evaluated expression visualizer background color.
        /// </summary>
        /// <value>Color</value>
        public Brush EvaluatedCodeBackgroundColor => Current.EvaluatedCodeBackgroundColor;

        /// <summary>
        /// Refresh exception expression visualizer's arrow color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonArrowColor => Current.RefreshButtonArrowColor;

        /// <summary>
        /// Refresh exception expression visualizer's background color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonBackgroundColor => Current.RefreshButtonBackgroundColor;

        /// <summary>
        /// Refresh exception expression visualizer's border color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonBorderColor => Current.RefreshButtonBorderColor;

        /// <summary>
        /// Refresh exception expression visualizer's expression line color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonExpressionLineColor => Current.RefreshButtonExpressionLineColor;

        /// <summary>
        /// Active refresh exception expression visualizer's background color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonActiveBackgroundColor => Current.RefreshButtonActiveBackgroundColor;

        /// <summary>
        /// Active refresh exception expression visualizer's border color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonActiveBorderColor => Current.RefreshButtonActiveBorderColor;

        /// <summary>
        /// Active refresh exception expression visualizer's expression line color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonActiveExpressionLineColor => Current.RefreshButtonActiveExpressionLineColor;

        /// <summary>
        /// Parent code refresh exception expression visualizer's background color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonParentBackgroundColor => Current.RefreshButtonParentBackgroundColor;

        /// <summary>
        /// Parent code refresh exception expression visualizer's border color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonParentBorderColor => Current.RefreshButtonParentBorderColor;

        /// <summary>
        /// Parent code refresh exception expression visualizer's expression line color.
        /// </summary>
        /// <value>Color</value>
        public Brush RefreshButtonParentExpressionLineColor => Current.RefreshButtonParentExpressionLineColor;

        /// <summary>
        /// Unsuccessfully evaluated expression visualizer border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NotEvaluatedCodeBorderColor => Current.NotEvaluatedCodeBorderColor;

        /// <summary>
        /// Unsuccessfully evaluated expression visualizer background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NotEvaluatedCodeBackgroundColor => Current.NotEvaluatedCodeBackgroundColor;

        /// <summary>
        /// Side effect expression visualizer border color.
        /// </summary>
        /// <value>Color</value>
        public Brush SideEffectCallBorderColor => Current.SideEffectCallBorderColor;

        /// <summary>
        /// Node Map border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapBorder => Current.NodeMapBorder;

        /// <summary>
        /// Node Map background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapBackground => Current.NodeMapBackground;

        /// <summary>
        /// Node Map node border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapNodeBorder => Current.NodeMapNodeBorder;

        /// <summary>
        /// Node Map node background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapNodeBackground => Current.NodeMapNodeBackground;

        /// <summary>
        /// Node Map active node border.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapActiveNodeBorder => Current.NodeMapActiveNodeBorder;

        /// <summary>
        /// Node Map active node background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapActiveNodeBackground => Current.NodeMapActiveNodeBackground;

        /// <summary>
        /// Node Map parent code node border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapParentNodeBorder => Current.NodeMapParentNodeBorder;

        /// <summary>
        /// Node Map parent code node background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapParentNodeBackground => Current.NodeMapParentNodeBackground;

        /// <summary>
        /// Node Map conclusive node border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapConclusiveNodeBorder => Current.NodeMapConclusiveNodeBorder;

        /// <summary>
        /// Node Map conclusive node background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapConclusiveNodeBackground => Current.NodeMapConclusiveNodeBackground;

        /// <summary>
        /// Node Map active conclusive node border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapActiveConclusiveNodeBorder => Current.NodeMapActiveConclusiveNodeBorder;

        /// <summary>
        /// Node Map active conclusive node background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapActiveConclusiveNodeBackground => Current.NodeMapActiveConclusiveNodeBackground;

        /// <summary>
        /// Node Map parent code conclusive node border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapParentConclusiveNodeBorder => Current.NodeMapParentConclusiveNodeBorder;

        /// <summary>
        /// Node Map parent code conclusive node background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapParentConclusiveNodeBackground => Current.NodeMapParentConclusiveNodeBackground;

        /// <summary>
        /// Node Map hidden node border color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapHiddenNodeBorder => Current.NodeMapHiddenNodeBorder;

        /// <summary>
        /// Node Map hidden node background color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapHiddenNodeBackground => Current.NodeMapHiddenNodeBackground;

        /// <summary>
        /// Node Map connection line color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapLine => Current.NodeMapLine;

        /// <summary>
        /// Node Map parent code connection line color.
        /// </summary>
        /// <value>Color</value>
        public Brush NodeMapParentLine => Current.NodeMapParentLine;

        /// <summary>
        /// Resets all formatted strings in the options.
        /// </summary>
        /// <value>void</value>
        public void ResetFormattedStrings(double fontSize, string fontName)
        {
            // Only the palette for the current theme is rebuilt. After a switch to the other
            // theme, its arrow and question-mark strings stay as they were, or null, until this is
            // called again under that theme.
            Current.ResetFormattedStrings(fontSize, fontName);
        }

        /// <summary>
        /// Freezing makes the brush read-only and lets it be used from threads other than the one
        /// that made it. Any later change to a returned brush throws.
        /// </summary>
        private static Brush CreateBrush(Color color) {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Class for colors when the theme is dark.
        /// </summary>
        private class DarkColors : IColorOptions
        {
        
            /// <summary>
            /// Properties written with =&gt; build a new frozen brush on every read, so two reads
            /// return different instances with equal colours.
            /// </summary>
            public Brush ExceptionThrownBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 236, 0, 2));
            /// <summary>
            /// This property and the next are written with an initializer, so each is built once
            /// per palette and every read returns the same instance.
            /// </summary>
            public Brush ExceptionThrownGlyphColor { get; } = CreateBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            public Brush ExceptionThrownLineColor { get; } = CreateBrush(System.Windows.Media.Color.FromArgb(255, 236, 0, 2));
            public Color LoopCounterColor => System.Windows.Media.Color.FromArgb(255, 223, 78, 136);
            public Color ExpressionVisualizerCodeColor => System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
            /// <summary>
            /// Code text has no background of its own in this palette.
            /// </summary>
            public Color ExpressionVisualizerCodeBackgroundColor => System.Windows.Media.Colors.Transparent;
            /// <summary>
            /// An alpha of 88 gives about 35 percent opacity (88 / 255), so repeated code shows as
            /// dimmed white.
            /// </summary>
            public Brush ExpressionVisualizerRepeatedCodeColor => CreateBrush(System.Windows.Media.Color.FromArgb(88, 255, 255, 255));
            /// <summary>
            /// This stays null until ResetFormattedStrings runs on this palette, so
            /// ArrowFormattedString returns null before then.
            /// </summary>
            private FormattableString arrowFormattedString;
            public FormattableString ArrowFormattedString => arrowFormattedString;
            /// <summary>
            /// This stays null until ResetFormattedStrings runs on this palette.
            /// </summary>
            private FormattableString questionMarkFormattedString;
            public FormattableString QuestionMarkFormattedString => questionMarkFormattedString;
            public Color ExpressionValueValueTextColor => System.Windows.Media.Color.FromArgb(255, 227, 227, 227);
            public Color ExpressionValueChangedValueTextColor => System.Windows.Media.Color.FromArgb(255, 255, 105, 106);
            public Color ExpressionValueConclusiveValueTextColor => System.Windows.Media.Color.FromArgb(255, 77, 255, 185);
            /// <summary>
            /// FromRgb sets alpha to 255, so this is opaque.
            /// </summary>
            public Brush ExpressionValueBackgroundColor => CreateBrush(System.Windows.Media.Color.FromRgb(30, 30, 30));
            public Brush ExpressionValueBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 95, 106, 176));
            public Brush ExpressionValueExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 92, 109, 217));
            public Brush ExpressionValueActiveBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            /// <summary>
            /// An alpha of 212 lets a little of what lies beneath show through the active border.
            /// </summary>
            public Brush ExpressionValueActiveBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(212, 168, 111, 255));
            public Brush ExpressionValueActiveExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 168, 111, 255));
            public Brush ExpressionValueParentBackgroundColor => CreateBrush(System.Windows.Media.Color.FromRgb(30, 30, 30));
            public Brush ExpressionValueParentBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 95, 106, 176));
            public Brush ExpressionValueParentExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 80, 28, 185));
            /// <summary>
            /// An alpha of 222 makes the evaluated-code border slightly translucent.
            /// </summary>
            public Brush EvaluatedCodeBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(222, 176, 149, 255));
            public Brush EvaluatedCodeBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 52, 41, 64));
            public Brush RefreshButtonArrowColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 231, 231, 231));
            public Brush RefreshButtonBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 64, 64, 64));
            public Brush RefreshButtonBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 135, 135, 135));
            public Brush RefreshButtonExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 80, 80, 80));
            /// <summary>
            /// The active and parent refresh backgrounds match the plain one, so only the border
            /// and line change between these states.
            /// </summary>
            public Brush RefreshButtonActiveBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 64, 64, 64));
            public Brush RefreshButtonActiveBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 140, 1, 0));
            /// <summary>
            /// An alpha of 206 gives about 81 percent opacity for the active refresh line.
            /// </summary>
            public Brush RefreshButtonActiveExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(206, 224, 19, 24));
            public Brush RefreshButtonParentBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 64, 64, 64));
            /// <summary>
            /// An alpha of 111 gives about 44 percent opacity, which softens the parent border next
            /// to the active one.
            /// </summary>
            public Brush RefreshButtonParentBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(111, 196, 78, 77));
            public Brush RefreshButtonParentExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 89, 89, 89));
            /// <summary>
            /// An alpha of 129 gives about half opacity for the border of code that was not
            /// evaluated.
            /// </summary>
            public Brush NotEvaluatedCodeBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(129, 255, 119, 113));
            public Brush NotEvaluatedCodeBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 52, 41, 64));
            public Brush SideEffectCallBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 255, 19, 21));

            /// <summary>
            /// An alpha of 128 gives about half opacity for the map's outer border.
            /// </summary>
            public Brush NodeMapBorder => CreateBrush(System.Windows.Media.Color.FromArgb(128, 139, 139, 139));
            /// <summary>
            /// FromRgb gives an opaque background with the same RGB as the expression value
            /// background.
            /// </summary>
            public Brush NodeMapBackground => CreateBrush(System.Windows.Media.Color.FromRgb(30, 30, 30));
            public Brush NodeMapNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 18, 49, 83));
            public Brush NodeMapNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 56, 148, 243));
            public Brush NodeMapActiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 210, 193, 255));
            public Brush NodeMapActiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 64, 13, 193));
            public Brush NodeMapParentNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 124, 91, 208));
            public Brush NodeMapParentNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 196, 173, 255));
            /// <summary>
            /// Conclusive nodes use the same colours as ordinary nodes in this palette, so they
            /// differ only when active.
            /// </summary>
            public Brush NodeMapConclusiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 18, 49, 83));
            public Brush NodeMapConclusiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 56, 148, 243));
            public Brush NodeMapActiveConclusiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 210, 193, 255));
            public Brush NodeMapActiveConclusiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 69, 32, 175));
            public Brush NodeMapParentConclusiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 124, 91, 208));
            public Brush NodeMapParentConclusiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 196, 173, 255));
            /// <summary>
            /// An alpha of 0 makes the hidden node border fully transparent whatever its RGB
            /// values.
            /// </summary>
            public Brush NodeMapHiddenNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
            public Brush NodeMapHiddenNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 123, 123, 123));
            public Brush NodeMapLine => CreateBrush(System.Windows.Media.Color.FromArgb(255, 108, 108, 108));
            public Brush NodeMapParentLine => CreateBrush(System.Windows.Media.Color.FromArgb(255, 191, 149, 254));


            /// <summary>
            /// This rebuilds both labels in the given font and size, in normal style, weight and
            /// stretch. It only replaces fields and reads no other state, so calling it again is
            /// harmless.
            /// </summary>
            public void ResetFormattedStrings(double fontSize, string fontName)
            {
                // The value colour is read once, and both labels derive from it. Changing
                // ExpressionValueValueTextColor therefore recolours the arrow and the question
                // mark on the next reset.
                Color valueColor = ExpressionValueValueTextColor;
                // The spaces on both sides of the arrow separate it from the code and the value.
                // The arrow is drawn in the same font and colour as the value text.
                arrowFormattedString = new FormattableString(" → ", 
                                                             new FormattedStringFont(fontName, fontSize, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 
                                                             valueColor);
                // The question mark uses the value text colour at half its alpha, so it reads as a
                // faded value. Integer division rounds down, so an alpha of 255 gives 127. The
                // result is at most 127, so Convert.ToByte never overflows here.
                questionMarkFormattedString = new FormattableString("?", 
                                                                    new FormattedStringFont(fontName, fontSize, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 
                                                                    Color.FromArgb(Convert.ToByte(valueColor.A / 2), valueColor.R, valueColor.G, valueColor.B));
            }
        }
 
        /// <summary>
        /// Class for colors when the theme is light.
        /// </summary>
        private class LightColors : IColorOptions
        {

            public Brush ExceptionThrownBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 236, 0, 2));
            /// <summary>
            /// In the light palette this property is written with =&gt;, so every read builds a new
            /// brush.
            /// </summary>
            public Brush ExceptionThrownGlyphColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            public Brush ExceptionThrownLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 236, 0, 2));
            public Color LoopCounterColor => System.Windows.Media.Color.FromArgb(255, 141, 25, 71);
            public Color ExpressionVisualizerCodeColor => System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
            /// <summary>
            /// Code text has no background of its own in this palette.
            /// </summary>
            public Color ExpressionVisualizerCodeBackgroundColor => System.Windows.Media.Colors.Transparent;
            /// <summary>
            /// An alpha of 102 gives 40 percent opacity (102 / 255), so repeated code shows as
            /// dimmed black on the light theme.
            /// </summary>
            public Brush ExpressionVisualizerRepeatedCodeColor => CreateBrush(System.Windows.Media.Color.FromArgb(102, 0, 0, 0));
            /// <summary>
            /// This stays null until ResetFormattedStrings runs on this palette.
            /// </summary>
            private FormattableString arrowFormattedString;
            public FormattableString ArrowFormattedString => arrowFormattedString;
            /// <summary>
            /// This stays null until ResetFormattedStrings runs on this palette.
            /// </summary>
            private FormattableString questionMarkFormattedString;
            public FormattableString QuestionMarkFormattedString => questionMarkFormattedString;
            public Color ExpressionValueValueTextColor => System.Windows.Media.Color.FromArgb(255, 52, 52, 52);
            public Color ExpressionValueChangedValueTextColor => System.Windows.Media.Color.FromArgb(255, 166, 0, 1);
            public Color ExpressionValueConclusiveValueTextColor => System.Windows.Media.Color.FromArgb(255, 0, 172, 105);
            public Brush ExpressionValueBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 241, 245, 255));
            public Brush ExpressionValueBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 207, 207, 207));
            /// <summary>
            /// An alpha of 95 gives about 37 percent opacity, so the default expression line is
            /// faint on the light theme.
            /// </summary>
            public Brush ExpressionValueExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(95, 75, 95, 214));
            public Brush ExpressionValueActiveBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            /// <summary>
            /// An alpha of 180 gives about 71 percent opacity for the active border.
            /// </summary>
            public Brush ExpressionValueActiveBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(180, 36, 0, 141));
            /// <summary>
            /// An alpha of 220 gives about 86 percent opacity for the active expression line.
            /// </summary>
            public Brush ExpressionValueActiveExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(220, 112, 57, 255));
            public Brush ExpressionValueParentBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 246, 243, 252));
            public Brush ExpressionValueParentBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 207, 192, 240));
            public Brush ExpressionValueParentExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 171, 139, 236));
            /// <summary>
            /// An alpha of 214 makes the evaluated-code border slightly translucent.
            /// </summary>
            public Brush EvaluatedCodeBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(214, 87, 21, 255));
            public Brush EvaluatedCodeBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 255, 249, 201));
            public Brush RefreshButtonArrowColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 10, 10, 10));
            public Brush RefreshButtonBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 228, 228, 228));
            public Brush RefreshButtonBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 193, 193, 193));
            public Brush RefreshButtonExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 193, 193, 193));
            /// <summary>
            /// The active and parent refresh backgrounds match the plain one, so only the border
            /// and line change between these states.
            /// </summary>
            public Brush RefreshButtonActiveBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 228, 228, 228));
            public Brush RefreshButtonActiveBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 140, 1, 0));
            /// <summary>
            /// An alpha of 176 gives about 69 percent opacity for the active refresh line.
            /// </summary>
            public Brush RefreshButtonActiveExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(176, 143, 74, 74));
            public Brush RefreshButtonParentBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 228, 228, 228));
            /// <summary>
            /// An alpha of 111 gives about 44 percent opacity for the parent refresh border.
            /// </summary>
            public Brush RefreshButtonParentBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(111, 163, 55, 54));
            public Brush RefreshButtonParentExpressionLineColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 193, 193, 193));
            /// <summary>
            /// An alpha of 170 gives about two thirds opacity for the border of code that was not
            /// evaluated.
            /// </summary>
            public Brush NotEvaluatedCodeBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(170, 147, 50, 0));
            public Brush NotEvaluatedCodeBackgroundColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 255, 249, 201));
            public Brush SideEffectCallBorderColor => CreateBrush(System.Windows.Media.Color.FromArgb(255, 255, 70, 2));



            /// <summary>
            /// An alpha of 128 gives about half opacity for the map's outer border.
            /// </summary>
            public Brush NodeMapBorder => CreateBrush(System.Windows.Media.Color.FromArgb(128, 192, 192, 192));
            /// <summary>
            /// This returns the shared WPF brush, which is frozen, so every read gives the same
            /// instance. The other members here build a new one each time.
            /// </summary>
            public Brush NodeMapBackground => Brushes.White;
            public Brush NodeMapNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 121, 183, 247));
            public Brush NodeMapNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 213, 233, 255));
            public Brush NodeMapActiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 27, 0, 98));
            public Brush NodeMapActiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 217, 207, 255));
            public Brush NodeMapParentNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 160, 123, 255));
            public Brush NodeMapParentNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 225, 217, 255));
            /// <summary>
            /// Conclusive nodes use the same colours as ordinary nodes here. Only the active
            /// background differs from the ordinary active node in the dark palette, not in this
            /// one.
            /// </summary>
            public Brush NodeMapConclusiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 121, 183, 247));
            public Brush NodeMapConclusiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 213, 233, 255));
            public Brush NodeMapActiveConclusiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 27, 0, 98));
            public Brush NodeMapActiveConclusiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 217, 207, 255));
            public Brush NodeMapParentConclusiveNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(255, 160, 123, 255));
            public Brush NodeMapParentConclusiveNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 225, 217, 255));
            /// <summary>
            /// An alpha of 0 makes the hidden node border fully transparent.
            /// </summary>
            public Brush NodeMapHiddenNodeBorder => CreateBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
            public Brush NodeMapHiddenNodeBackground => CreateBrush(System.Windows.Media.Color.FromArgb(255, 226, 223, 234));
            public Brush NodeMapLine => CreateBrush(System.Windows.Media.Color.FromArgb(255, 215, 215, 215));
            /// <summary>
            /// An alpha of 190 gives about 75 percent opacity for parent connection lines.
            /// </summary>
            public Brush NodeMapParentLine => CreateBrush(System.Windows.Media.Color.FromArgb(190, 157, 93, 254));

            /// <summary>
            /// This rebuilds both labels in the given font and size. Calling it repeatedly only
            /// replaces the two fields.
            /// </summary>
            public void ResetFormattedStrings(double fontSize, string fontName)
            {
                // The value colour is read once and both labels derive from it, as in the dark
                // palette.
                Color valueColor = ExpressionValueValueTextColor;
                // The arrow keeps a space on each side and uses the light value colour.
                arrowFormattedString = new FormattableString(" → ", 
                                                             new FormattedStringFont(fontName, fontSize, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 
                                                             valueColor);
                // Same rule as the dark palette, half alpha by integer division. The light value
                // colour has an alpha of 255, so the question mark gets 127 over RGB 52, 52, 52.
                questionMarkFormattedString = new FormattableString("?", 
                                                                    new FormattedStringFont(fontName, fontSize, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 
                                                                    Color.FromArgb(Convert.ToByte(valueColor.A / 2), valueColor.R, valueColor.G, valueColor.B));
            }
        }
    }
}
