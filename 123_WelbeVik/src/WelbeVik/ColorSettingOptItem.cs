/*
 * An editable copy of one ColorSetting that holds either a binding to another setting, named by
 * group and setting, or a plain color. Create and Sync read this state from the live setting. Load
 * and Save move it to and from a DecoupledStorage section named after the setting's parent group.
 * Apply writes it back onto the setting and resolves the binding by name among the given groups.
 * Settings with a fixed value are skipped by Save, Apply and Sync, and their Color always reports
 * the provider's own color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace WelbeVik {
  public class ColorSettingOptItem : ICloneable {
    /// <summary>
    /// These suffixes are appended to the setting name to form storage keys, so a setting named
    /// Keyword stores "Keyword.Binding Color Group", "Keyword.Binding Color Setting" and
    /// "Keyword.Color".
    /// </summary>
    const string STR_BindingColorSetting = "Binding Color Setting";
    const string STR_BindingColorGroup = "Binding Color Group";
    const string STR_Color = "Color";
    string _BindingColorSetting;
    string _BindingColorGroup;
    ColorSetting _Provider;
    Color _Color;

    public ColorSettingOptItem(ColorSetting provider) {
      _Provider = provider;
    }

    public static ColorSettingOptItem BuildDefault(ColorSetting setting) {
      if ((setting == null) || String.IsNullOrEmpty(setting.Name))
        return null;
      // Unlike Create, both the default binding and the default color are filled in, so a default
      // binding still carries a fallback color.
      return new ColorSettingOptItem(setting) {
        BindingColorGroup = setting.DefaultBindingGroup, 
        BindingColorSetting = setting.DefaultBindingColorSetting,
        Color = setting.DefaultColor
      };
    }

    public void RestoreDefaults(String themeName, List<ColorSettingGroup> groups) {
      // ParentGroup must be set before calling this; the group resets just this one item and
      // applies it afterwards.
      ParentGroup.RestoreDefaults(themeName, groups, new ColorSettingOptItem[] { this }, true);
    }

    public void RestoreDefaults(CollectDefaultColorSettingsEventArgs ea, IEnumerable<ColorSettingGroup> groups) {
      RestoreDefaults(ea, groups, true);
    }

    /// <summary>
    /// Fixed settings are left untouched. The defaults are tried in order: a default color from ea
    /// (which also clears any binding), then a default binding from ea (which leaves the stored
    /// color as it is), and finally the provider's own reset.
    /// </summary>
    public void RestoreDefaults(CollectDefaultColorSettingsEventArgs ea, IEnumerable<ColorSettingGroup> groups, bool applyAfterReset) {
      if (_Provider.HasFixedValue)
        return;
      Color defaultColor;
      String group, setting;
      if ((ea != null) && ea.TryGetDefaultColor(Name, out defaultColor)) {
        Color = defaultColor;
        BindingColorGroup = null;
        BindingColorSetting = null;
        if (applyAfterReset)
          Apply(groups);
        return;
      }
      
      if ((ea != null) && ea.TryGetDefaultBinding(Name, out group, out setting)) {
        BindingColorGroup = group;
        BindingColorSetting = setting;
        if (applyAfterReset)
          Apply(groups);
        return;
      }
      // On this path the provider is reset directly and Sync copies its new state back, so Apply
      // is not needed whatever applyAfterReset says. A null ea always leads here.
      _Provider.RestoreDefaults();
      Sync();
    }

    public static ColorSettingOptItem Create(ColorSetting setting) {
      if ((setting == null) || String.IsNullOrEmpty(setting.Name))
        return null;
      ColorSettingOptItem item = new ColorSettingOptItem(setting);
      // When the setting is bound, _Color keeps the default value of Color rather than the
      // setting's current color.
      if ((setting.Binding != null) && (setting.Binding.ParentGroup != null)) {
        item.BindingColorGroup = setting.Binding.ParentGroup.Name;
        item.BindingColorSetting = setting.Binding.Name;
      } else {
        item.BindingColorGroup = null;
        item.BindingColorSetting = null;
        item.Color = setting.Color;
      }
      return item;
    }

    string GetSectionName() {
      if ((_Provider == null) || (_Provider.ParentGroup == null))
        return null;
      return _Provider.ParentGroup.Name;
    }

    string GetOptionName(string suffix) {
      if (String.IsNullOrEmpty(suffix))
        return Name;
      // For example, Name "Keyword" with suffix "Color" gives "Keyword.Color"; an empty suffix
      // gives just "Keyword".
      return String.Format("{0}.{1}", Name, suffix);
    }

    public void Load(DecoupledStorage storage) {
      if ((storage == null) || (_Provider == null))
        return;
      string section = GetSectionName();
      if (String.IsNullOrEmpty(section) || String.IsNullOrEmpty(Name))
        return;
      string group = storage.ReadString(section, GetOptionName(STR_BindingColorGroup));
      string setting = storage.ReadString(section, GetOptionName(STR_BindingColorSetting));
      // The binding is taken only when both names were stored; otherwise the item keeps whatever
      // binding it already held. The color is always read, falling back to the provider's
      // DefaultColor.
      if (!String.IsNullOrEmpty(group) && !String.IsNullOrEmpty(setting)) {
        _BindingColorSetting = setting;
        _BindingColorGroup = group;
      }
      _Color = storage.ReadColor(section, GetOptionName(STR_Color), _Provider.DefaultColor);
    }

    public void Save(DecoupledStorage storage) {
      if ((storage == null) || (_Provider == null) || _Provider.HasFixedValue)
        return;
      string section = GetSectionName();
      if (String.IsNullOrEmpty(section))
        return;
      // An item with either name empty counts as unbound, so both binding keys are deleted, not
      // only the empty one. The color is written either way.
      if (String.IsNullOrEmpty(_BindingColorGroup) || String.IsNullOrEmpty(_BindingColorSetting)) {
        storage.DeleteKey(section, GetOptionName(STR_BindingColorGroup));
        storage.DeleteKey(section, GetOptionName(STR_BindingColorSetting));
      } else {
        storage.WriteString(section, GetOptionName(STR_BindingColorGroup), _BindingColorGroup);
        storage.WriteString(section, GetOptionName(STR_BindingColorSetting), _BindingColorSetting);
      }
      storage.WriteColor(section, GetOptionName(STR_Color), _Color);
    }

    ColorSetting GetBinding(IEnumerable<ColorSettingGroup> groups, string bindingGroup, string bindingSetting) {
      if ((groups == null) || String.IsNullOrEmpty(bindingGroup) || String.IsNullOrEmpty(bindingSetting))
        return null;
      foreach (ColorSettingGroup group in groups) {
        // Group names are compared case-insensitively. The first matching group decides the
        // result, even if its indexer finds no such setting.
        if (String.Compare(group.Name, bindingGroup, true) == 0)
          return group[bindingSetting];
      }
      return null;
    }

    public override String ToString() {
      return DisplayName;
    }

    public void Apply(IEnumerable<ColorSettingGroup> groups) {
      if ((_Provider == null) || _Provider.HasFixedValue)
        return;
      // If a binding is named but can't be resolved, or would form a loop, neither the binding nor
      // the stored color is applied and the provider stays as it was.
      if (!String.IsNullOrEmpty(_BindingColorGroup) && !String.IsNullOrEmpty(_BindingColorSetting)) {
        ColorSetting binding = GetBinding(groups, _BindingColorGroup, _BindingColorSetting);
        if ((binding != null) && !_Provider.IsClosedLoopBinding(binding)) {
          _Provider.Binding = binding;
          return;
        }
      } else
        _Provider.Color = _Color;
    }

    public void Sync() {
      if ((_Provider == null) || _Provider.HasFixedValue)
        return;
      if ((_Provider.Binding != null) && (_Provider.Binding.ParentGroup != null)) {
        // A binding without a parent group cannot be stored by name, so the provider's own colour is stored instead.
        BindingColorGroup = _Provider.Binding.ParentGroup.Name;
        BindingColorSetting = _Provider.Binding.Name;
      } else {
        BindingColorGroup = null;
        BindingColorSetting = null;
        Color = _Provider.Color;
      }
    }

    public String GetBindingPath() {
      if (!IsBinded)
        return null;
      // For example, group "Editor" and setting "Keyword" give "Editor.Keyword"; an unbound item
      // gives null.
      return BindingColorGroup + "." + BindingColorSetting;
    }

    #region ICloneable Members

    public object Clone() {
      // The copy shares the same provider. ParentGroup is not copied and stays null on the clone.
      return new ColorSettingOptItem(_Provider) {
        BindingColorGroup = BindingColorGroup,
        BindingColorSetting = BindingColorSetting,
        Color = Color
      };
    }

    #endregion

    #region Public properiies
    public String BindingColorSetting {
      get { return _BindingColorSetting; }
      set { _BindingColorSetting = value; }
    }

    public String BindingColorGroup {
      get { return _BindingColorGroup; }
      set { _BindingColorGroup = value; }
    }
    
    public String Name { get { return _Provider.Name; } }
    public String DisplayName { get { return _Provider.DisplayName; } }

    public Color Color {
      // For a fixed setting, the provider's color always wins and the stored _Color is ignored.
      get { return _Provider.HasFixedValue ? _Provider.Color : _Color; }
      set { _Color = value; }
    }

    public ColorSetting Provider { get { return _Provider; } }
    #endregion

    #region  Public properties
    /// <summary>
    /// Assigned from outside this class; RestoreDefaults(String, List) dereferences it.
    /// </summary>
    public ColorSettingOptGroup ParentGroup { get; set; }

    public bool IsBinded { get { 
        // Both names must be non-empty; this is the same test Save and Apply use to tell a binding
        // from a plain color.
        return !String.IsNullOrEmpty(_BindingColorGroup) && !String.IsNullOrEmpty(_BindingColorSetting);
        } }

    #endregion
  }
}
