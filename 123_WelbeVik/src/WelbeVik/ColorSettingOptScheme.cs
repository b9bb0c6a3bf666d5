/*
 * Represents one named color theme as a list of ColorSettingOptGroup objects, at most one per
 * ColorSettingGroup. The theme is stored in a CodeRush options storage page whose name joins the
 * schemes page name and the theme name. Save writes the theme name under a General section and
 * then every group. Load clears the groups, opens the same page and reads groups back only when
 * that stored name matches. Defaults come either from each group's built-in values (BuildDefault)
 * or from values collected for a theme (CollectDefault), while Apply, Sync and RestoreDefaults
 * pass straight through to each group.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Common;

namespace WelbeVik {
    public class ColorSettingOptScheme : IEnumerable<ColorSettingOptGroup>, ICloneable {
        /// <summary>
        /// Section and key of the marker that Load compares with the scheme name to confirm a page
        /// belongs to this theme.
        /// </summary>
        const string STR_General = "General";
        const string STR_ThemeName = "Theme Name";

        string _Name;
        List<ColorSettingOptGroup> _Groups;
        public ColorSettingOptScheme(string name) {
            _Name = name;
        }
        public DecoupledStorage GetDecoupledStorage() {
            return GetDecoupledStorage(_Name);
        }
        /// <summary>
        /// Error dialogs are suppressed on the returned storage. The caller owns it, and the
        /// callers here dispose it in using blocks.
        /// </summary>
        static DecoupledStorage GetDecoupledStorage(string name) {
            string category = ColorSchemes.GetCategory();
            string page = GetDecoupledStoragePageName(name);
            DecoupledStorage storage = CodeRush.Options.GetStorage(category, page);
            storage.SuppressErrorDialog = true;
            return storage;
        }
        /// <summary>
        /// Group names match case-insensitively and the first matching group is used. The setting
        /// itself is then looked up through that group's indexer.
        /// </summary>
        private ColorSetting GetBinding(IEnumerable<ColorSettingGroup> groups, string bindingGroup, string bindingSetting) {
            if (groups == null || string.IsNullOrEmpty(bindingGroup) || string.IsNullOrEmpty(bindingSetting))
                return null;
            foreach (ColorSettingGroup group in groups)
                if (string.Compare(group.Name, bindingGroup, true) == 0)
                    return group[bindingSetting];
            return null;
        }
        private string GetSettingFileName() {
            return GetSettingFileName(_Name);
        }
        /// <summary>
        /// The path is built from the storage's display name: the settings write path for that
        /// name, made absolute, with the storage's file extension appended. The storage is opened
        /// only to read these two values and is disposed before returning.
        /// </summary>
        private static string GetSettingFileName(string name) {
            string result = string.Empty;
            using (DecoupledStorage storage = GetDecoupledStorage(name)) {
                ZenmeRixPaths paths = new ZenmeRixPaths();
                string app = storage.DisplayName;
                result = paths.GetSettingsWritePath(app);
                result = Path.GetFullPath(result);
                result += storage.FileExtension;
            }
            return result;
        }
        List<ColorSettingOptGroup> Groups {
            get {
                if (_Groups == null)
                    _Groups = new List<ColorSettingOptGroup>();
                return _Groups;
            }
        }
        /// <summary>
        /// If GetPageName returns "Colors" and the scheme is "Dark", the page name is
        /// "Colors_Dark".
        /// </summary>
        public static string GetDecoupledStoragePageName(string shemeName) {
            return string.Format("{0}_{1}", ColorSchemes.GetPageName(), shemeName);
        }
        public void Apply(IEnumerable<ColorSettingGroup> groups) {
            if (groups == null)
                return;
            foreach (ColorSettingOptGroup group in this)
                if (group != null)
                    group.Apply(groups);
        }
        public void RestoreDefaults(IEnumerable<ColorSettingGroup> groups) {
            RestoreDefaults(groups, true);
        }
        /// <summary>
        /// Each group receives this scheme's Name as the theme name, so reserved theme names pull
        /// collected defaults and other names do not.
        /// </summary>
        public void RestoreDefaults(IEnumerable<ColorSettingGroup> groups, bool applyAfterReset) {
            foreach (ColorSettingOptGroup group in this)
                group.RestoreDefaults(Name, groups, applyAfterReset);
        }
        /// <summary>
        /// Replaces any groups already in result. A null or unnamed group produces no entry.
        /// </summary>
        public static void BuildDefault(ColorSettingOptScheme result, IEnumerable<ColorSettingGroup> groups) {
            if (result == null || groups == null)
                return;
            result.Groups.Clear();
            foreach (ColorSettingGroup group in groups) {
                ColorSettingOptGroup item = ColorSettingOptGroup.BuildDefault(group);
                if (item != null)
                    result.Groups.Add(item);
            }
        }
        public static ColorSettingOptScheme BuildDefault(IEnumerable<ColorSettingGroup> groups) {
            if (groups == null)
                return null;
            ColorSettingOptScheme result = new ColorSettingOptScheme(ColorSchemes.DefaultThemeName);
            ColorSettingOptScheme.BuildDefault(result, groups);
            return result;
        }
        /// <summary>
        /// Unlike BuildDefault, the scheme takes the given theme name, so a later Save writes to
        /// that theme's page.
        /// </summary>
        public static ColorSettingOptScheme CollectDefault(string themeName, IEnumerable<ColorSettingGroup> groups) {
            if (groups == null)
                return null;
            ColorSettingOptScheme result = new ColorSettingOptScheme(themeName);
            foreach (ColorSettingGroup group in groups) {
                ColorSettingOptGroup item = ColorSettingOptGroup.CollectDefault(themeName, group);
                if (item != null)
                    result.Groups.Add(item);
            }
            return result;
        }
        /// <summary>
        /// The groups are cleared before the stored marker is checked. A page written for another
        /// name, or never written, therefore leaves the scheme with no groups rather than its
        /// previous ones.
        /// </summary>
        public void Load(IEnumerable<ColorSettingGroup> providers) {
            if (string.IsNullOrEmpty(_Name) || providers == null)
                return;
            Groups.Clear();
            using (DecoupledStorage storage = GetDecoupledStorage(_Name)) {
                if (storage.ReadString(STR_General, STR_ThemeName, null) != _Name)
                    return;
                foreach (ColorSettingGroup provider in providers) {
                    ColorSettingOptGroup item = ColorSettingOptGroup.Create(storage, provider);
                    if (item != null)
                        Groups.Add(item);
                }
            }
        }
        /// <summary>
        /// Load checks the theme-name marker written here; a page saved without it would be
        /// rejected.
        /// </summary>
        public void Save() {
            if (string.IsNullOrEmpty(_Name))
                return;

            using (DecoupledStorage storage = GetDecoupledStorage(_Name)) {
                storage.WriteString(STR_General, STR_ThemeName, _Name);
                foreach (ColorSettingOptGroup group in Groups)
                    group.Save(storage);
            }
        }
        public void Sync() {
            foreach (ColorSettingOptGroup group in this)
                group.Sync();
        }
        #region IEnumerable members
        public IEnumerator<ColorSettingOptGroup> GetEnumerator() {
            return Groups.GetEnumerator();
        }
        #endregion
        #region IEnumerable members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return Groups.GetEnumerator();
        }
        #endregion
        public ColorSettingOptItem GetColorSetting(string group, string name) {
            if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(name))
                return null;
            ColorSettingOptGroup foundGroup = this[group];
            if (foundGroup == null)
                return null;
            return foundGroup[name];
        }
        /// <summary>
        /// Removes only the settings file on disk; the groups held in memory are kept.
        /// </summary>
        public void Delete() {
            string fileName = GetSettingFileName();
            if (File.Exists(fileName))
                File.Delete(fileName);
        }
        public static bool ExsistsOnDisk(string name) {
            string fileName = GetSettingFileName(name);
            if (string.IsNullOrEmpty(fileName))
                return false;
            return File.Exists(fileName);
        }
        /// <summary>
        /// The default theme can never be deleted, even when a file for it exists.
        /// </summary>
        public bool CanBeDeleted() {
            return !IsDefaultTheme && ExsistsOnDisk(_Name);
        }
        /// <summary>
        /// The copy keeps the scheme name and holds a clone of each group, so saving it writes to
        /// the same storage page as the original.
        /// </summary>
        public object Clone() {
            ColorSettingOptScheme scheme = new ColorSettingOptScheme(Name);
            foreach (ColorSettingOptGroup group in this) {
                ColorSettingOptGroup clonedGroup = group.Clone() as ColorSettingOptGroup;
                if (clonedGroup != null)
                    scheme.Groups.Add(clonedGroup);
            }
            return scheme;
        }
        public IEnumerable<string> GroupNames {
            get {
                foreach (ColorSettingOptGroup group in Groups)
                    yield return group.Name;
            }
        }
        public string Name {
            get { return _Name; }
            set { _Name = value; }
        }
        public bool IsDefaultTheme {
            get {
                return _Name == ColorSchemes.DefaultThemeName;
            }
        }
        public IEnumerable<ColorSettingOptGroup> Items {
            get { return Groups; }
        }
        /// <summary>
        /// Names are compared case-sensitively, unlike GetBinding. The indexer reads _Groups
        /// directly, so a lookup does not create the list.
        /// </summary>
        public ColorSettingOptGroup this[string name] {
            get {
                if (_Groups == null)
                    return null;
                foreach (ColorSettingOptGroup group in _Groups)
                    if (group.Name == name)
                        return group;
                return null;
            }
        }
    }
}
