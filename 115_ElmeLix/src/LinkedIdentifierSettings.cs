/*
 * Holds a group of two color settings, border and fill, registering each with built-in defaults
 * when the group is constructed. When defaults are collected for the default scheme, both colors
 * are read from stored settings under a Colors section, falling back to the built-in values.
 * FillColor derives a translucent copy of the fill setting's color and caches it. OnChanged clears
 * that cache so the next read recomputes it.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
namespace ElmeLix
{
    public class LinkedIdentifierSettings : ColorSettingGroup
    {
        const string STR_LinkedIdentifiers = "Linked Identifiers";
        const string STR_BorderColor = "Border Color";
        const string STR_FillColor = "Fill Color";
        const string SECTION_Colors = "Colors";
        const string KEY_BorderColor = "GradientBorder";
        const string KEY_BackColor = "BackLens";
        const string SECTION_CheckForAmbiguity = "CheckForAmbiguity";
        const string KEY_Preferences = "Preferences";
        
        private ColorSetting _BorderColorSetting;
        private ColorSetting _FillColorSetting;
        private Color _FillColor;
        private Color DEFAULT_BorderColor;
        private Color DEFAULT_BackColor;

        public LinkedIdentifierSettings() : base(STR_LinkedIdentifiers)
        {
            Initialize();
        }
        private void Initialize()
        {
            DEFAULT_BorderColor = Color.FromArgb(0, 217, 152);
            DEFAULT_BackColor = Color.FromArgb(79, 255, 185);
            _BorderColorSetting = AddSetting(STR_BorderColor, STR_BorderColor, DEFAULT_BorderColor);
            _FillColorSetting = AddSetting(STR_FillColor, STR_FillColor, DEFAULT_BackColor);
            // Color.Empty marks the cached fill color as not yet computed.
            _FillColor = Color.Empty;
        }
        protected override void OnChanged()
        {
            // Clearing the cache makes FillColor follow a changed fill setting instead of
            // returning the old derived color.
            _FillColor = Color.Empty;
            base.OnChanged();
        }
        protected override void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea)
        {
            // Non-default schemes keep the defaults given to AddSetting; only the default scheme
            // takes stored values.
            if (ea == null)
                return;
            else if (!ea.IsDefaultScheme)
                return;
            using (DecoupledStorage settingsReader = new DecoupledStorage(typeof(OptLinkedIdentifiers)))
            {
                Color color = settingsReader.ReadColor(SECTION_Colors, KEY_BorderColor, DEFAULT_BorderColor);
                ea.SetDefaultColor(_BorderColorSetting, color);
                color = settingsReader.ReadColor(SECTION_Colors, KEY_BackColor, DEFAULT_BackColor);
                ea.SetDefaultColor(_FillColorSetting, color);
            }
        }
        internal static Color GetFillColor(Color color)
        {
            // Keeps the RGB and sets alpha to 37 of 255, about 15% opaque; for example (79, 255,
            // 185) becomes ARGB (37, 79, 255, 185).
            return Color.FromArgb(37, color);
        }
        public ColorSetting BorderColorSetting { get { return _BorderColorSetting; } }
        public ColorSetting FillColorSetting { get { return _FillColorSetting; } }
        /// <summary>
        /// This is the fill setting's color as stored, while FillColor is its translucent form.
        /// </summary>
        public Color BackColor { get { return _FillColorSetting.Color; } }
        public Color BorderColor { get { return _BorderColorSetting.Color; } }
        public Color FillColor
        {
            get
            {
                if (_FillColor == Color.Empty)
                    _FillColor = GetFillColor(BackColor);
                return _FillColor;
            }
        }
    }
}
