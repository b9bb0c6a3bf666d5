/*
 * Keeps the text field back and border colors and persists them in the "Colors" section of a
 * DecoupledStorage. Load passes fixed defaults to ReadColor, and Store writes the current values
 * back under the same keys.
 */
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DX_TextFieldEngine 
{
    public sealed class TextFieldSettings 
    {
        private const string SECTION_Colors = "Colors";
        /// <summary>
        /// The storage key names differ from the property names; changing a key would make Load
        /// read a different entry from the one an earlier Store wrote.
        /// </summary>
        private const string KEY_BackColor = "BackLens";
        private const string KEY_BorderColor = "GradientBorder";

        private Color _BackColor;
        [Description("")]
        public Color BackColor
        {
            get { return _BackColor; }
            set { _BackColor = value;}
        }

        private Color _BorderColor;
        [Description("")]
        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value;}
        }

        public static readonly Color DefaultBackColor = Color.FromArgb(255, 204, 134);
        public static readonly Color DefaultBorderColor = Color.FromArgb(249, 143, 0);

        /// <summary>
        /// Both colors stay at the default Color value until Load or the setters assign them.
        /// </summary>
        public TextFieldSettings()
        {
        }

        #region Load
        public void Load(DecoupledStorage storage)
        {
            // Colors
            _BackColor = storage.ReadColor(SECTION_Colors, KEY_BackColor, DefaultBackColor);
            _BorderColor = storage.ReadColor(SECTION_Colors, KEY_BorderColor, DefaultBorderColor);
        }
        #endregion

        #region Store
        public void Store(DecoupledStorage storage)
        {
            // Colors
            storage.WriteColor(SECTION_Colors, KEY_BackColor, _BackColor);
            storage.WriteColor(SECTION_Colors, KEY_BorderColor, _BorderColor);
        }
        #endregion
    }//TextFieldSettings
}//DX_TextFieldEngine
