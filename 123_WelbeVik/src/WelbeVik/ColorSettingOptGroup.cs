/*
 * Holds the option items for one ColorSettingGroup, keyed by setting name, and builds them from
 * storage, from built-in defaults or from theme defaults gathered through CollectDefaultSettings.
 * Factory methods check the provider and its name before construction, then fill the group through
 * Add, which also sets each item's ParentGroup to this group. Apply, Sync, Save, RestoreDefaults
 * and Clone all walk the same dictionary and call the matching method on each item. The group
 * keeps no color state of its own beyond its items and its provider.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using System.Linq;

namespace WelbeVik {
    public class ColorSettingOptGroup : IEnumerable<ColorSettingOptItem>, ICloneable {
        /// <summary>
        /// Created lazily by ItemsByName; Count reads this field directly, so a group with no items
        /// reports 0 without allocating the dictionary.
        /// </summary>
        private Dictionary<string, ColorSettingOptItem> _ItemsByName;
        private ColorSettingGroup _Provider;
        public ColorSettingOptGroup(ColorSettingGroup provider) {
            _Provider = provider;
        }

        private Dictionary<string, ColorSettingOptItem> ItemsByName {
            get {
                if (_ItemsByName == null)
                    _ItemsByName = new Dictionary<string, ColorSettingOptItem>();
                return _ItemsByName;
            }
        }
        /// <summary>
        /// An explicit default color for the theme comes first, then a default binding to another
        /// group's setting. If the theme supplies neither, the partly built result is dropped and
        /// the setting's built-in default is returned instead.
        /// </summary>
        private static ColorSettingOptItem CollectDefault(CollectDefaultColorSettingsEventArgs ea, ColorSetting setting) {
            if (setting == null || string.IsNullOrEmpty(setting.Name))
                return null;
            System.Drawing.Color defaultColor;
            ColorSettingOptItem result = new ColorSettingOptItem(setting);
            if (ea.TryGetDefaultColor(setting.Name, out defaultColor))
                result.Color = defaultColor;
            else {
                string bindingColorGroup, bindingColorSetting;
                if (ea.TryGetDefaultBinding(setting.Name, out bindingColorGroup, out bindingColorSetting)) {
                    result.BindingColorGroup = bindingColorGroup;
                    result.BindingColorSetting = bindingColorSetting;
                }
                else
                    return ColorSettingOptItem.BuildDefault(setting);
            }
            return result;
        }
        /// <summary>
        /// A setting whose name is already present is skipped, so when the provider has duplicate
        /// names the first one read from storage wins.
        /// </summary>
        private void Load(DecoupledStorage storage, ColorSettingGroup provider) {
            if (provider == null || storage == null || string.IsNullOrEmpty(provider.Name))
                return;
            foreach (ColorSetting setting in provider) {
                if (setting == null || string.IsNullOrEmpty(setting.Name) || ItemsByName.ContainsKey(setting.Name))
                    continue;
                ColorSettingOptItem item = new ColorSettingOptItem(setting);
                item.Load(storage);
                Add(item);
            }
        }
        /// <summary>
        /// Items with a null or empty name are ignored. An item whose name already exists replaces
        /// the earlier one, unlike Load, which keeps the first.
        /// </summary>
        public void Add(ColorSettingOptItem item) {
            if (item != null && !string.IsNullOrEmpty(item.Name)) {
                ItemsByName[item.Name] = item;
                item.ParentGroup = this;
            }
        }
        /// <summary>
        /// Unlike Create with storage, null or unnamed settings go straight to
        /// ColorSettingOptItem.BuildDefault, and Add discards any result that has no name.
        /// </summary>
        public static ColorSettingOptGroup BuildDefault(ColorSettingGroup group) {
            if (group == null || string.IsNullOrEmpty(group.Name))
                return null;
            ColorSettingOptGroup result = new ColorSettingOptGroup(group);
            foreach (ColorSetting setting in group) {
                ColorSettingOptItem item = ColorSettingOptItem.BuildDefault(setting);
                result.Add(item);
            }
            return result;
        }

        public void RestoreDefaults(string themeName, IEnumerable<ColorSettingGroup> groups) {
            RestoreDefaults(themeName, groups, true);
        }
        public void RestoreDefaults(string themeName, IEnumerable<ColorSettingGroup> groups, bool applyAfterReset) {
            RestoreDefaults(themeName, groups, this, applyAfterReset);
        }

        /// <summary>
        /// Theme defaults are collected only when the theme name is reserved; for any other name
        /// each item receives null in place of collected defaults. The items parameter lets a
        /// caller reset a chosen subset while the provider's defaults are still gathered once.
        /// </summary>
        public void RestoreDefaults(string themeName, IEnumerable<ColorSettingGroup> groups, IEnumerable<ColorSettingOptItem> items, bool applyAfterReset) {
            if (groups == null || items == null)
                return;
            CollectDefaultColorSettingsEventArgs ea = null;
            if (ColorSchemes.IsReservedSchemeName(themeName)) {
                ea = new CollectDefaultColorSettingsEventArgs(_Provider, themeName);
                _Provider.CollectDefaultSettings(ea);
            }
            foreach (ColorSettingOptItem item in items)
                item.RestoreDefaults(ea, groups, applyAfterReset);
        }
        public void Apply(IEnumerable<ColorSettingGroup> groups) {
            foreach (ColorSettingOptItem item in this)
                item.Apply(groups);
        }
        /// <summary>
        /// Returns null rather than an empty group when storage or provider is missing, which
        /// repeats the guard in Load.
        /// </summary>
        public static ColorSettingOptGroup Create(DecoupledStorage storage, ColorSettingGroup provider) {
            if (provider == null || storage == null || string.IsNullOrEmpty(provider.Name))
                return null;
            ColorSettingOptGroup result = new ColorSettingOptGroup(provider);
            result.Load(storage, provider);
            return result;
        }
        /// <summary>
        /// Builds items from the provider's current settings through ColorSettingOptItem.Create and
        /// does not touch storage.
        /// </summary>
        public static ColorSettingOptGroup Create(ColorSettingGroup provider) {
            if (provider == null || string.IsNullOrEmpty(provider.Name))
                return null;
            ColorSettingOptGroup result = new ColorSettingOptGroup(provider);
            foreach (ColorSetting setting in provider) {
                ColorSettingOptItem item = ColorSettingOptItem.Create(setting);
                result.Add(item);
            }
            return result;
        }
        /// <summary>
        /// The storage is supplied and owned by the caller; each item writes its own entries into
        /// it.
        /// </summary>
        public void Save(DecoupledStorage storage) {
            if (storage == null)
                return;
            foreach (ColorSettingOptItem item in ItemsByName.Values)
                item.Save(storage);
        }
        #region IEnumerable members
        public IEnumerator<ColorSettingOptItem> GetEnumerator() {
            return ItemsByName.Values.GetEnumerator();
        }
        #endregion
        /// <summary>
        /// A null, empty or unknown name returns null instead of throwing. Lookup is case-sensitive
        /// because the dictionary uses the default string comparer.
        /// </summary>
        public ColorSettingOptItem this[string name] {
            get {
                if (string.IsNullOrEmpty(name))
                    return null;
                ColorSettingOptItem item;
                if (ItemsByName.TryGetValue(name, out item))
                    return item;
                return null;
            }
        }

        public string Name { get { return _Provider.Name; } }
        public ColorSettingGroup Provider {
            get { return _Provider; }
        }
        public int Count {
            get {
                if (_ItemsByName == null)
                    return 0;
                return _ItemsByName.Count;
            }
        }
        /// <summary>
        /// Each call copies the values into a new array, so looping by index costs one copy per
        /// access. Positions follow the dictionary's enumeration order.
        /// </summary>
        public ColorSettingOptItem this[int index] {
            get {
                ColorSettingOptItem[] items = GetItems();
                if (items == null || index < 0 || index >= items.Length)
                    return null;
                return items[index];
            }
        }
        #region IEnumerable members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return ItemsByName.Values.GetEnumerator();
        }
        #endregion
        public ColorSettingOptItem[] GetItems() {
            return ItemsByName.Values.ToArray();
        }
        /// <summary>
        /// The group fills the event args once for the theme, and each named setting is then
        /// resolved against them. Null or unnamed settings are skipped before CollectDefault, which
        /// would return null for them anyway.
        /// </summary>
        public static ColorSettingOptGroup CollectDefault(string themeName, ColorSettingGroup group) {
            if (group == null || string.IsNullOrEmpty(group.Name))
                return null;
            CollectDefaultColorSettingsEventArgs ea = new CollectDefaultColorSettingsEventArgs(group, themeName);
            group.CollectDefaultSettings(ea);
            ColorSettingOptGroup result = new ColorSettingOptGroup(group);
            foreach (ColorSetting setting in group)
                if (setting == null || string.IsNullOrEmpty(setting.Name))
                    continue;
                else {
                    ColorSettingOptItem item = CollectDefault(ea, setting);
                    result.Add(item);
                }
            return result;
        }
        public void Sync() {
            foreach (ColorSettingOptItem item in this)
                item.Sync();
        }
        /// <summary>
        /// The copy shares the same provider and receives a clone of each item; Add sets each
        /// clone's ParentGroup to the new group. Items whose Clone does not yield a
        /// ColorSettingOptItem are left out.
        /// </summary>
        public object Clone() {
            ColorSettingOptGroup group = new ColorSettingOptGroup(_Provider);
            foreach (ColorSettingOptItem item in this) {
                if (item == null)
                    continue;
                ColorSettingOptItem clonedItem = item.Clone() as ColorSettingOptItem;
                if (clonedItem != null)
                    group.Add(clonedItem);
            }
            return group;
        }
    }
}
