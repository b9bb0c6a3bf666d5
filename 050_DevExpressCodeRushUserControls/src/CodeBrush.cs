/*
 * Wraps one color and lazily builds GDI+ solid brushes for it: an opaque brush made once, and a
 * single transparent brush that is rebuilt whenever a different opacity is requested. It also
 * derives child CodeBrush objects for decreased and increased emphasis. Each child is cached
 * together with a snapshot of the text layer and the CodeEmphasisSettings.Instance values used to
 * build it, and is rebuilt only when that snapshot stops matching. Dispose releases the opaque and
 * transparent brushes.
 */
using System;
using System.Drawing;

namespace DevExpress.CodeRush.UserControls
{
    public class CodeBrush : IDisposable
    {
        /// <summary>
        /// Opacity the current _TransparentBrush was built with. Each call compares against it to
        /// decide whether to rebuild.
        /// </summary>
        int _LastBrushOpacity;
        private Brush _TransparentBrush;
        private Brush _OpaqueBrush;
        private Color _Color;
        /// <summary>
        /// Highlight colors read when the increased-emphasis brush was last built. They start as
        /// Color.Empty.
        /// </summary>
        private Color _LastIncreaseBackColor = Color.Empty;
        private Color _LastIncreaseTextColor = Color.Empty;
        private TextLayer _LastDecreaseTextLayer;
        private TextLayer _LastIncreaseTextLayer;
        private EmphasisStyle _LastDecreaseEmphasisStyle;
        private EmphasisStyle _LastIncreaseEmphasisStyle;
        private byte _LastDecreaseLowContrastBlendPercent;
        private CodeBrush _DecreaseEmphasisBrush;
        private CodeBrush _IncreaseEmphasisBrush;

        public CodeBrush(Color color)
        {
            _Color = color;
        }

        /// <summary>
        /// True when the layer, style or blend percent differ from the values recorded when
        /// _DecreaseEmphasisBrush was last built.
        /// </summary>
        private bool EmphasisSettingsChangedSinceLastDecrease(TextLayer textLayer)
        {
            return _LastDecreaseTextLayer != textLayer
                || _LastDecreaseEmphasisStyle != CodeEmphasisSettings.Instance.Style
                || _LastDecreaseLowContrastBlendPercent != CodeEmphasisSettings.Instance.LowContrastBlendPercent;
        }

        /// <summary>
        /// Same test for the increased brush, but it compares the two highlight colors instead of
        /// the blend percent, because those colors are what GetIncreasedEmphasisBrush reads.
        /// </summary>
        private bool EmphasisSettingsChangedSinceLastIncrease(TextLayer textLayer)
        {
            return _LastIncreaseTextLayer != textLayer
                || _LastIncreaseEmphasisStyle != CodeEmphasisSettings.Instance.Style
                || _LastIncreaseBackColor != CodeEmphasisSettings.Instance.BackgroundHighlightColor
                || _LastIncreaseTextColor != CodeEmphasisSettings.Instance.ForegroundHighlightColor;
        }

        public Brush GetOpaqueBrush()
        {
            // Created on the first call and reused for the life of this object.
            if (_OpaqueBrush == null)
                _OpaqueBrush = new SolidBrush(_Color);
            return _OpaqueBrush;
        }

        public Brush GetTransparentBrush(int opacity)
        {
            // Only one transparent brush is kept. Alternating requests, for example 128 then 64
            // then 128, dispose and recreate it every time.
            if (_TransparentBrush == null
              || _LastBrushOpacity != opacity)
            {
                // The previous brush is disposed here, so a brush returned for an earlier opacity
                // must not be used after asking for a different one.
                DisposeBrush(ref _TransparentBrush);
                _LastBrushOpacity = opacity;
                _TransparentBrush = new SolidBrush(Color.FromArgb(opacity, _Color));
            }
            return _TransparentBrush;
        }

        /// <summary>
        /// Under UseContrast the child's color is Contrast.Lower of this color. Under any other
        /// style the child keeps this color unchanged.
        /// </summary>
        public CodeBrush GetDecreasedEmphasisBrush(TextLayer textLayer)
        {
            if (_DecreaseEmphasisBrush == null || EmphasisSettingsChangedSinceLastDecrease(textLayer))
            {
                _LastDecreaseTextLayer = textLayer;
                _LastDecreaseEmphasisStyle = CodeEmphasisSettings.Instance.Style;
                // Recording the blend percent means a change to that setting rebuilds the child on
                // the next call.
                _LastDecreaseLowContrastBlendPercent = CodeEmphasisSettings.Instance.LowContrastBlendPercent;
                Color newBrushColor;
                if (CodeEmphasisSettings.Instance.Style == EmphasisStyle.UseContrast)
                    newBrushColor = Contrast.Lower(_Color);
                else
                    newBrushColor = _Color;
                _DecreaseEmphasisBrush = new CodeBrush(newBrushColor);
            }
            return _DecreaseEmphasisBrush;
        }

        public CodeBrush GetIncreasedEmphasisBrush(TextLayer textLayer)
        {
            if (_IncreaseEmphasisBrush == null || EmphasisSettingsChangedSinceLastIncrease(textLayer))
            {
                _LastIncreaseTextLayer = textLayer;
                _LastIncreaseEmphasisStyle = CodeEmphasisSettings.Instance.Style;
                _LastIncreaseBackColor = CodeEmphasisSettings.Instance.BackgroundHighlightColor;
                _LastIncreaseTextColor = CodeEmphasisSettings.Instance.ForegroundHighlightColor;
                // Starts as this brush's own color. Only the Highlight style replaces it.
                Color newBrushColor = _Color;
                if (CodeEmphasisSettings.Instance.Style == EmphasisStyle.Highlight)
                {
                    if (textLayer == TextLayer.Background)
                        newBrushColor = CodeEmphasisSettings.Instance.BackgroundHighlightColor;
                    else
                        newBrushColor = CodeEmphasisSettings.Instance.ForegroundHighlightColor;
                    // An empty highlight setting falls back to this brush's color. The default
                    // text highlight is Color.Empty, so foreground text keeps its own color unless
                    // a text highlight color is configured.
                    if (newBrushColor == Color.Empty)
                        newBrushColor = _Color;
                }
                _IncreaseEmphasisBrush = new CodeBrush(newBrushColor);
            }
            return _IncreaseEmphasisBrush;
        }

        /// <summary>
        /// Takes the field by ref so it is set to null, which lets the lazy getters create a new
        /// brush later.
        /// </summary>
        private static void DisposeBrush(ref Brush brush)
        {
            if (brush == null)
                return;
            brush.Dispose();
            brush = null;
        }

        /// <summary>
        /// Child emphasis brushes are not touched here. Only the two brushes this instance created
        /// are released.
        /// </summary>
        public void Dispose()
        {
            DisposeBrush(ref _TransparentBrush);
            DisposeBrush(ref _OpaqueBrush);
        }

        public Color Color
        {
            get { return _Color; }
            set { _Color = value; }
        }
    }
}
