/*
 * Keeps three settings: the selector color, the checked selector color and the fill opacity. The
 * constructor starts them at their defaults, and the settings can be saved to or loaded from
 * DecoupledStorage under the "Options" section. LoadFrom and SaveTo ignore a null storage, which
 * leaves the current values in place. Each read passes in the matching default, so a load can fall
 * back to that value.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.PlugInCore {
    public class ReorderSelectorAppearance {
        /// <summary>
        /// This matches the default border color of the drawn selector, RGB 73,161,235.
        /// </summary>
        static Color COLOR_SelectorColorDefault = Color.FromArgb(73, 161, 235);
        static Color COLOR_CheckedSelectorColorDefault = Color.Tomato;

        const string STR_Options = "Options";
        const string STR_SelectorColor = "SelectorColor";
        const string STR_CheckedSelectorColor = "CheckedSelectorColor";
        const string STR_FillOpacity = "FillOpacity";
        /// <summary>
        /// This is the default fill opacity. The FillOpacity setter has no range check, so any int
        /// can be stored and saved.
        /// </summary>
        const int INT_FillOpacityDefault = 20;

        Color _SelectorColor;
        Color _CheckedSelectorColor;
        int _FillOpacity;

        public ReorderSelectorAppearance() {
            ResetToDefaults();
        }

        public void LoadFrom(DecoupledStorage storage) {
            if (storage == null)
                return;
            // All three fields are overwritten, so values set before the load are replaced.
            _SelectorColor = storage.ReadColor(STR_Options, STR_SelectorColor, COLOR_SelectorColorDefault);
            _CheckedSelectorColor = storage.ReadColor(STR_Options, STR_CheckedSelectorColor, COLOR_CheckedSelectorColorDefault);
            _FillOpacity = storage.ReadInt32(STR_Options, STR_FillOpacity, INT_FillOpacityDefault);
        }
        public void SaveTo(DecoupledStorage storage) {
            if (storage == null)
                return;
            storage.WriteColor(STR_Options, STR_SelectorColor, _SelectorColor);
            storage.WriteColor(STR_Options, STR_CheckedSelectorColor, _CheckedSelectorColor);
            storage.WriteInt32(STR_Options, STR_FillOpacity, _FillOpacity);

        }
        /// <summary>
        /// The constructor calls this to set the starting state, and it can be called again to
        /// discard user changes.
        /// </summary>
        public void ResetToDefaults() {
            _SelectorColor = COLOR_SelectorColorDefault;
            _CheckedSelectorColor = COLOR_CheckedSelectorColorDefault;
            _FillOpacity = INT_FillOpacityDefault;
        }

        public Color SelectorColor {
            get { return _SelectorColor; }
            set { _SelectorColor = value; }
        }
        public Color CheckedSelectorColor {
            get { return _CheckedSelectorColor; }
            set { _CheckedSelectorColor = value; }
        }
        public int FillOpacity {
            get { return _FillOpacity; }
            set { _FillOpacity = value; }
        }
    }
}
