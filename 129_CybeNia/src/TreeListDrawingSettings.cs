/*
 * Adds a smaller gray font for position text to the drawing settings. The font is created on first
 * use at 0.8 of the scaled font size and dropped when temporary data is cleared.
 */
using DevExpress.CodeRush.UserControls;
using System.Drawing;

namespace CybeNia {
    internal class TreeListDrawingSettings : DrawingSettings {
        const float FLOAT_PositionFontScale = 0.8f;

        Font _PositionFont;
        Color _PositionColor = Color.DarkGray;

        public TreeListDrawingSettings(IFontSettingsProvider _FontSettings) : base(_FontSettings) { }

        protected override void ClearTempData() {
            base.ClearTempData();
            // The fallback font is the shared FontSettings.Font, so only a font this class created
            // is disposed.
            if (_PositionFont != null && _PositionFont != FontSettings.Font)
                _PositionFont.Dispose();
            _PositionFont = null;
        }

        public float ScaledPositionFontSize {
            get { return ScaledFontSize * FLOAT_PositionFontScale; }
        }

        public Font PositionFont {
            get {
                // For example, a scaled size of 10 gives an 8-point font; if creation throws, the
                // shared settings font is used instead.
                if(_PositionFont == null)
                    try { _PositionFont = CreateFont(CategoryFontFamilyName, ScaledPositionFontSize, FontStyle.Regular); } catch { _PositionFont = FontSettings.Font; }
                return _PositionFont;
            }
        }

        public Color PositionColor {
            get { return _PositionColor; }
        }
    }
}
