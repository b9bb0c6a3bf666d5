/*
 * A color setting whose default is either a fixed color or a binding to another color setting. The
 * constructor records the built-in defaults. CollectDefaults then reads overrides from storage, in
 * a section named "DefaultColors" followed by the scheme or theme name, using the setting's name
 * for the color and that name plus " UseVsColor" for the choice between binding and fixed color.
 * RestoreDefaults follows that choice: the base restore for a binding, otherwise the stored
 * default color.
 */
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

namespace DevExpress.CodeRush.Core
{
    [System.Diagnostics.DebuggerDisplay("{Name}")]
    public class ColorSettingWithXmlDefaults : ColorSetting
    {
        #region Constants
        private const string STR_DefaultColors = "DefaultColors";
        private const string STR_TextEditor = "Text Editor";
        #endregion

        bool _DefaultUseVsColor = true;
        public ColorSettingWithXmlDefaults(string description, string name, Color defaultValue, string defaultBindingGroup, string defaultBinding, bool defaultUseVsColor)
        {
            _DefaultUseVsColor = defaultUseVsColor;
            Name = name;
            Description = description;
            DefaultColor = defaultValue;
            // The binding group and bound setting are assigned only when a binding name is given;
            // otherwise the base class values stay as they are.
            if (!string.IsNullOrEmpty(defaultBinding))
            {
                DefaultBindingGroup = defaultBindingGroup;
                DefaultBindingColorSetting = defaultBinding;
            }
        }
        /// <summary>
        /// This overload binds into the "Text Editor" group.
        /// </summary>
        public ColorSettingWithXmlDefaults(string description, string name, Color defaultValue, string defaultBinding, bool defaultUseVsColor)
            : this(description, name, defaultValue, STR_TextEditor, defaultBinding, defaultUseVsColor) { }

        #region CollectDefaults
        public void CollectDefaults(DecoupledStorage storage, CollectDefaultColorSettingsEventArgs ea)
        {
            string name = Name;
            // Both reads fall back to the built-in values. For example, a scheme named "Dark"
            // reads section "DefaultColorsDark", key "Name UseVsColor" for the flag and key "Name"
            // for the color.
            bool defaultUseVsColor = storage.ReadBoolean(STR_DefaultColors + ea.SchemeName, name + " UseVsColor", _DefaultUseVsColor);
            Color defaultColor = storage.ReadColor(STR_DefaultColors + ea.SchemeName, name, DefaultColor);
            // The color is read in both cases but is reported only when the flag is false.
            if (defaultUseVsColor)
                ea.SetDefaultBinding(this, DefaultBindingGroup, DefaultBindingColorSetting);
            else
                ea.SetDefaultColor(this, defaultColor);
        }
        /// <summary>
        /// Unlike the overload above, this one changes the instance's own defaults, using the
        /// active theme name as the section suffix, so it alters what a later RestoreDefaults
        /// applies.
        /// </summary>
        public void CollectDefaults(DecoupledStorage storage)
        {
            string name = Name;
            string vsColorKey = CodeRush.Color.ActiveThemeName;
            _DefaultUseVsColor = storage.ReadBoolean(STR_DefaultColors + vsColorKey, name + " UseVsColor", _DefaultUseVsColor);
            DefaultColor = storage.ReadColor(STR_DefaultColors + vsColorKey, name, DefaultColor);
        }
        #endregion

        public override void RestoreDefaults()
        {
            if (_DefaultUseVsColor)
                base.RestoreDefaults();
            else
                Color = DefaultColor;
        }

        /// <summary>
        /// Shows the description, not the internal name, where the setting is listed as text.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
