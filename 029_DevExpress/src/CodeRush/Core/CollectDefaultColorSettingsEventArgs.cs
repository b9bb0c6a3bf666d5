using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Collects, for one colour scheme, the default colour or default binding of each setting of a
    /// group: the group's CollectDefaults handlers set them by setting or by name, and the colour
    /// schemes engine reads them back with TryGetDefaultColor and TryGetDefaultBinding.
    /// </summary>
    public class CollectDefaultColorSettingsEventArgs : EventArgs
    {
        readonly ColorSettingGroup _Group;
        readonly string _SchemeName;
        readonly Dictionary<string, Color> _Colors = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, KeyValuePair<string, string>> _Bindings = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.OrdinalIgnoreCase);

        public CollectDefaultColorSettingsEventArgs(ColorSettingGroup group, string schemeName)
        {
            _Group = group;
            _SchemeName = schemeName;
        }

        /// <summary>
        /// A default colour replaces any default binding set before for the same setting.
        /// </summary>
        public void SetDefaultColor(string settingName, Color color)
        {
            if (string.IsNullOrEmpty(settingName))
                return;
            _Bindings.Remove(settingName);
            _Colors[settingName] = color;
        }
        public void SetDefaultColor(ColorSetting setting, Color color)
        {
            if (setting != null)
                SetDefaultColor(setting.Name, color);
        }

        /// <summary>
        /// A default binding replaces any default colour set before for the same setting; an empty
        /// group or binding name sets nothing.
        /// </summary>
        public void SetDefaultBinding(string settingName, string bindingGroup, string bindingSetting)
        {
            if (string.IsNullOrEmpty(settingName) || string.IsNullOrEmpty(bindingGroup) || string.IsNullOrEmpty(bindingSetting))
                return;
            _Colors.Remove(settingName);
            _Bindings[settingName] = new KeyValuePair<string, string>(bindingGroup, bindingSetting);
        }
        public void SetDefaultBinding(ColorSetting setting, string bindingGroup, string bindingSetting)
        {
            if (setting != null)
                SetDefaultBinding(setting.Name, bindingGroup, bindingSetting);
        }

        public bool TryGetDefaultColor(string settingName, out Color color)
        {
            color = Color.Empty;
            return !string.IsNullOrEmpty(settingName) && _Colors.TryGetValue(settingName, out color);
        }

        public bool TryGetDefaultBinding(string settingName, out string bindingGroup, out string bindingSetting)
        {
            bindingGroup = null;
            bindingSetting = null;
            KeyValuePair<string, string> binding;
            if (string.IsNullOrEmpty(settingName) || !_Bindings.TryGetValue(settingName, out binding))
                return false;
            bindingGroup = binding.Key;
            bindingSetting = binding.Value;
            return true;
        }

        public ColorSettingGroup Group { get { return _Group; } }
        public string SchemeName { get { return _SchemeName; } }
        public bool IsDefaultScheme { get { return ColorSchemeNames.IsDefaultScheme(_SchemeName); } }
        public bool IsLightScheme { get { return ColorSchemeNames.IsLightScheme(_SchemeName); } }
        public bool IsDarkScheme { get { return ColorSchemeNames.IsDarkScheme(_SchemeName); } }
    }
}
