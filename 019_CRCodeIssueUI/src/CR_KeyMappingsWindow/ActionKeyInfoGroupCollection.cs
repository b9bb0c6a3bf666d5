/*
 * Holds an ordered list of action key groups together with the window's shared look (opacity,
 * background and caption colors, header and item fonts, font scale) and persists all of it through
 * a DecoupledStorage. Load reads the look settings first, using a built-in default for each
 * missing value, and then appends groups read from numbered sections; Save writes the same keys
 * back in the same layout. LoadDefaults briefly copies the installed settings file over the user's
 * one, loads from it and then puts the user's file back. Groups point back here through Parent,
 * and Infos flattens every group's items.
 */
using System;
using System.Collections.Generic;

using Media = System.Windows.Media;
using System.Drawing;
using DevExpress.CodeRush.Core;
using System.IO;
using System.Collections;
using DevExpress.CodeRush.Common;

namespace CR_KeyMappingsWindow
{
    public class ActionKeyInfoGroupCollection : System.Collections.Generic.IEnumerable<ActionKeyInfoGroup>, IEnumerable
    {
        /// <summary>
        /// Section and key names used in storage; renaming any of them stops previously saved
        /// values from being found, so reads fall back to their defaults.
        /// </summary>
        const string STR_GroupCollection = "Group Collection";
        const string STR_GroupsCount = "Groups Count";
        const string STR_NewGroupBaseName = "New Action Group";
        const string STR_General = "General";
        const string STR_Opacity = "Opacity";
        const string STR_BackGroundColor = "BackGroundColor";
        const string STR_CaptionColor = "CaptionColor";
        /// <summary>
        /// Key prefixes for the two fonts; the trailing space is part of the key, giving names such
        /// as "Item Font size".
        /// </summary>
        const string STR_ItemFontKey = "Item ";
        const string STR_HeaderFontKey = "Header ";
        const string STR_Fonts = "Fonts";
        /// <summary>
        /// Opacity used by Load when storage has no saved value.
        /// </summary>
        const double DBL_Opacity = 0.85;
        /// <summary>
        /// Multiplier applied to both font sizes; it starts at 1.0 and ScaleFont compounds it
        /// rather than replacing it.
        /// </summary>
        double _ScaleFactor = 1.0;
        Media.Color _BackGroundColor;
        Media.Color _CaptionColor;
        double _Opacity;
        System.Drawing.Font _ItemFont;
        System.Drawing.Font _HeaderFont;
        /// <summary>
        /// Order in this list is the enumeration order and the order in which groups are saved.
        /// </summary>
        private List<ActionKeyInfoGroup> _ActionKeyInfoGroups;
        public ActionKeyInfoGroupCollection()
        {
            _ActionKeyInfoGroups = new List<ActionKeyInfoGroup>();
        }

        /// <summary>
        /// Ignores null and skips a group already in the list (same instance), but sets Parent in
        /// every non-null case, so re-adding an existing group only refreshes its back reference.
        /// </summary>
        public void Add(ActionKeyInfoGroup group)
        {
            if (group == null)
                return;
            if (!_ActionKeyInfoGroups.Contains(group))
                _ActionKeyInfoGroups.Add(group);
            group.Parent = this;
        }

        /// <summary>
        /// Compounds the scale: calling ScaleFont(2) twice from 1.0 gives 4.0, so a 10 pt item font
        /// then reports an ItemFontSize of 40.
        /// </summary>
        public void ScaleFont(double scaleFactor)
        {
            ScaleFactor *= scaleFactor;
        }

        /// <summary>
        /// Section names are zero-based, e.g. index 2 gives "Group.2"; loading and saving both go
        /// through this method so they agree.
        /// </summary>
        string GetGroupSectionName(int index)
        {
            return string.Format("Group.{0}", index);
        }

        /// <summary>
        /// Copies the file into a fresh temp file and returns its path, or null when no path is
        /// given or the copy fails, including when the source does not exist. On failure the empty
        /// temp file made by GetTempFileName is deleted, and any error while deleting is ignored.
        /// </summary>
        private string CreateBackUp(string backUpPath)
        {
            if (backUpPath == null || backUpPath.Length < 1)
                return null;
            string tempPath = Path.GetTempFileName();
            try
            {
                File.Copy(backUpPath, tempPath, true);
                return tempPath;
            }
            catch
            {
                try
                {
                    File.Delete(tempPath);
                }
                catch
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Builds one relative path, category folder plus page name plus the storage's file
        /// extension, and resolves it twice: to the user's writable settings location and to the
        /// installed defaults. The storage is only needed for its extension and is disposed right
        /// after.
        /// </summary>
        static void GetPaths(out string restoreToPath, out string restoreFromPath)
        {
            restoreToPath = string.Empty;
            restoreFromPath = string.Empty;
            ZenmeRixPaths paths = new ZenmeRixPaths();
            using (DecoupledStorage storage = OptKeyMappingWindow.Storage)
            {
                string fileName = OptKeyMappingWindow.GetPageName() + storage.FileExtension;
                string relativePath = Path.Combine(OptKeyMappingWindow.GetCategory(), fileName);
                restoreToPath = paths.GetSettingsWritePath(relativePath);
                restoreFromPath = paths.GetInstalledFilePath(relativePath);
            }
        }

        /// <summary>
        /// Resets each group in place; no group is removed from the list.
        /// </summary>
        public void Reset()
        {
            foreach (var item in this)
            {
                item.Reset();
            }
        }

        /// <summary>
        /// Creates a new group even if one with this name exists; AddShortcutInfo looks the name up
        /// first to reuse an existing group.
        /// </summary>
        public ActionKeyInfoGroup Add(string name)
        {
            ActionKeyInfoGroup group = new ActionKeyInfoGroup(name);
            Add(group);
            return group;
        }

        /// <summary>
        /// Clears all groups, then loads from the installed defaults by copying them over the
        /// user's settings file. The finally block puts the user's file back from the backup, or
        /// deletes the copy when there was no user file, so the defaults reach memory without
        /// replacing the saved settings. Failures of the copy or load are swallowed, which can
        /// leave the collection empty.
        /// </summary>
        public void LoadDefaults()
        {
            Clear();
            string restoreToPath, restoreFromPath;
            GetPaths(out restoreToPath, out restoreFromPath);
            // Must be captured before the copy below creates or overwrites the file, because
            // RestoreBackUp uses it to choose between deleting and restoring.
            bool exist = !String.IsNullOrEmpty(restoreToPath) && File.Exists(restoreToPath);
            string backUpFile = CreateBackUp(restoreToPath);
            try
            {
                File.Copy(restoreFromPath, restoreToPath, true);
                Load();
            }
            catch
            {
            }
            finally
            {
                RestoreBackUp(restoreToPath, backUpFile, exist);
            }
        }

        /// <summary>
        /// With no user file beforehand, restoreToExist is false, the copied defaults file is
        /// deleted and, as no backup was made, the method returns. With a user file, the backup is
        /// copied back over it and the temp backup is deleted. All errors are ignored.
        /// </summary>
        private void RestoreBackUp(string lRestoreToPath, string backUpFile, bool restoreToExist)
        {
            try
            {
                if (!restoreToExist)
                    File.Delete(lRestoreToPath);
                if (String.IsNullOrEmpty(backUpFile) || !File.Exists(backUpFile))
                    return;
                if (restoreToExist)
                    File.Copy(backUpFile, lRestoreToPath, true);
                File.Delete(backUpFile);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Each group's own Clear runs before the list itself is emptied.
        /// </summary>
        private void Clear()
        {
            
            if (_ActionKeyInfoGroups != null)
            {
                foreach (ActionKeyInfoGroup group in _ActionKeyInfoGroups)
                {
                    group.Clear();
                }
                _ActionKeyInfoGroups.Clear();
            }
        }

        /// <summary>
        /// Reads a stored count, then one section per index from "Group.0" up. A group whose Load
        /// returns null is skipped, so the list can end up shorter than the count and the next save
        /// numbers the rest without gaps. Groups are appended to whatever the list already holds.
        /// </summary>
        private void LoadActionGroups(DecoupledStorage storage)
        {
            int groupCount = storage.ReadInt32(STR_GroupCollection, STR_GroupsCount, 0);
            if (groupCount == 0) return;
            for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
            {
                ActionKeyInfoGroup group = ActionKeyInfoGroup.Load(storage, GetGroupSectionName(groupIndex));
                if (group != null)
                    Add(group);
            }
        }

        private void SaveActionGroups(DecoupledStorage storage)
        {
            // The count is always written, so with no groups a count of zero is stored and old
            // group sections are not read back.
            storage.WriteInt32(STR_GroupCollection, STR_GroupsCount, Count);
            if (Count == 0)
                return;
            // Groups are written in list order, so reordering with MoveUp or MoveDown carries
            // through a save and reload.
            for (int index = 0; index < Count; index++)
            {
                this[index].Save(storage, GetGroupSectionName(index));
            }
        }
        /// <summary>
        /// Fallback colors for Load when storage has no saved value.
        /// </summary>
        private static Color CLR_BackGroundColor = System.Drawing.Color.FromArgb(255, 24, 61, 129);
        private static Color CLR_CaptionColor = System.Drawing.Color.FromArgb(255, 137, 228, 69);
        /// <summary>
        /// Writes four keys under Fonts with the prefix in front, e.g. "Header Font family",
        /// "Header Font size", "Header Font style" and "Header Font unit"; LoadFont reads the same
        /// names.
        /// </summary>
        private void SaveFont(DecoupledStorage storage, string key, Font font)
        {
            storage.WriteString(STR_Fonts, key + "Font family", font.FontFamily.Name);
            storage.WriteDouble(STR_Fonts, key + "Font size", font.Size);
            storage.WriteEnum(STR_Fonts, key + "Font style", font.Style);
            storage.WriteEnum(STR_Fonts, key + "Font unit", font.Unit);
        }

        /// <summary>
        /// Returns defaultFont when no family name is stored or when reading or building the font
        /// throws; otherwise size defaults to 9, style to Regular and unit to Point. The size is
        /// stored as a double and narrowed to float for the Font constructor.
        /// </summary>
        private System.Drawing.Font LoadFont(DecoupledStorage storage, string key, Font defaultFont)
        {
            try
            {
                string fontFamily = storage.ReadString(STR_Fonts, key + "Font family", "");

                double fontSize = storage.ReadDouble(STR_Fonts, key + "Font size", 9);
                System.Drawing.FontStyle fontStyle = storage.ReadEnum<System.Drawing.FontStyle>(STR_Fonts, key + "Font style", FontStyle.Regular);
                if (string.IsNullOrEmpty(fontFamily))
                    return defaultFont;
                System.Drawing.GraphicsUnit unit = storage.ReadEnum<System.Drawing.GraphicsUnit>(STR_Fonts, key + "Font unit", GraphicsUnit.Point);
                return new System.Drawing.Font(fontFamily, (float)fontSize, fontStyle, unit);
            }
            catch
            {
                return defaultFont;
            }
        }

        /// <summary>
        /// Built anew on each call and used only when storage holds no header font family.
        /// </summary>
        private static Font GetDefaultHeaderFont()
        {
            return new System.Drawing.Font("Arial", 15.75f, FontStyle.Bold, GraphicsUnit.Point);
        }

        private static System.Drawing.Font GetDefaultFont()
        {
            return new Font("Calibri", 14, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 204);
        }

        /// <summary>
        /// Opens storage keyed by the OptKeyMappingWindow type and disposes it once loading ends.
        /// </summary>
        public void Load()
        {
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptKeyMappingWindow)))
            {
                Load(storage);
            }
        }

        /// <summary>
        /// Does nothing for null storage. Look settings are read before groups, and existing groups
        /// are not cleared here, so loading into a populated collection appends to it; LoadDefaults
        /// clears first.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            _Opacity = storage.ReadDouble(STR_General, STR_Opacity, DBL_Opacity);
            Color val = storage.ReadColor(STR_General, STR_BackGroundColor, CLR_BackGroundColor);
            _BackGroundColor = Converter.ToMediaColor(val);
            val = storage.ReadColor(STR_General, STR_CaptionColor, CLR_CaptionColor);
            _CaptionColor = Converter.ToMediaColor(val);
            _HeaderFont = LoadFont(storage, STR_HeaderFontKey, GetDefaultHeaderFont());
            _ItemFont = LoadFont(storage, STR_ItemFontKey, GetDefaultFont());
            LoadActionGroups(storage);
        }

        public void Save()
        {
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptKeyMappingWindow)))
            {
                Save(storage);
            }
        }

        /// <summary>
        /// Mirrors Load key for key, ending with the group count and group sections; null storage
        /// is ignored.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteDouble(STR_General, STR_Opacity, _Opacity);
            // Colors are kept as WPF colors in memory and converted to System.Drawing colors for
            // storage, the reverse of Load.
            storage.WriteColor(STR_General, STR_BackGroundColor, Converter.ToGdiColor(_BackGroundColor));
            storage.WriteColor(STR_General, STR_CaptionColor, Converter.ToGdiColor(_CaptionColor));
            SaveFont(storage, STR_HeaderFontKey, HeaderFont);
            SaveFont(storage, STR_ItemFontKey, ItemFont);
            SaveActionGroups(storage);
        }

        public Media.Color BackGroundColor
        {
            get { return _BackGroundColor; }
            set { _BackGroundColor = value; }
        }
        public Media.Color CaptionColor
        {
            get { return _CaptionColor; }
            set { _CaptionColor = value; }
        }

        public double Opacity
        {
            get { return _Opacity; }
            set { _Opacity = value; }
        }

        public System.Drawing.Font HeaderFont
        {
            get { return _HeaderFont; }
            set { _HeaderFont = value; }
        }

        public System.Drawing.Font ItemFont
        {
            get { return _ItemFont; }
            set { _ItemFont = value; }
        }

        public double ScaleFactor
        {
            get { return _ScaleFactor; }
            set { _ScaleFactor = value; }
        }

        /// <summary>
        /// Scaled size in the font's own unit, e.g. the default 15.75 header with ScaleFactor 2
        /// gives 31.5.
        /// </summary>
        public double HeaderFontSize
        {
            get { return HeaderFont.Size * ScaleFactor; }
        }

        public double ItemFontSize
        {
            get { return ItemFont.Size * ScaleFactor; }
        }
        /// <summary>
        /// Both enumerators walk the live list, so adding or removing groups inside a foreach over
        /// this collection makes List&lt;T&gt; throw.
        /// </summary>
        public IEnumerator<ActionKeyInfoGroup> GetEnumerator()
        {
            if (_ActionKeyInfoGroups == null)
                yield break;
            foreach (ActionKeyInfoGroup group in _ActionKeyInfoGroups)
            {
                yield return group;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_ActionKeyInfoGroups == null)
                yield break;
            foreach (ActionKeyInfoGroup group in _ActionKeyInfoGroups)
            {
                yield return group;
            }
        }


        /// <summary>
        /// Swaps the group with its successor: for [A, B, C], MoveDown(A) removes A to get [B, C]
        /// and inserts it at index 1, giving [B, A, C]. A group not found or already last stays in
        /// place.
        /// </summary>
        public void MoveDown(ActionKeyInfoGroup group)
        {
            if (group == null || _ActionKeyInfoGroups == null)
                return;
            int index = _ActionKeyInfoGroups.IndexOf(group);
            if (index < 0 || (index + 1) >= _ActionKeyInfoGroups.Count)
                return;
            _ActionKeyInfoGroups.Remove(group);
            index++;
            _ActionKeyInfoGroups.Insert(index, group);
        }

        /// <summary>
        /// Mirror of MoveDown: a group not found (index -1) or already first (index 0) stays put;
        /// otherwise it is reinserted one slot earlier.
        /// </summary>
        public void MoveUp(ActionKeyInfoGroup group)
        {
            if (group == null || _ActionKeyInfoGroups == null)
                return;
            int index = _ActionKeyInfoGroups.IndexOf(group);
            if (index <= 0)
                return;
            _ActionKeyInfoGroups.Remove(group);
            index--;
            _ActionKeyInfoGroups.Insert(index, group);
        }

        /// <summary>
        /// Ignores null and groups not in the list; the removed group's Parent is left unchanged.
        /// </summary>
        public void Remove(ActionKeyInfoGroup group)
        {
            if (group == null || _ActionKeyInfoGroups == null || !_ActionKeyInfoGroups.Contains(group))
                return;
            _ActionKeyInfoGroups.Remove(group);
        }

        public int Count
        {
            get
            {
                if (_ActionKeyInfoGroups != null)
                    return _ActionKeyInfoGroups.Count;
                return 0;
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; with duplicate names the first in list
        /// order wins, and an unknown name gives null.
        /// </summary>
        public ActionKeyInfoGroup this[string name]
        {
            get
            {
                foreach (ActionKeyInfoGroup group in _ActionKeyInfoGroups)
                {
                    if(group.Name == name)
                        return group;
                }
                return null;
            }
        }
        /// <summary>
        /// Out-of-range indices give null instead of throwing.
        /// </summary>
        public ActionKeyInfoGroup this[int index]
        {
            get
            {
                if (_ActionKeyInfoGroups == null || index >= _ActionKeyInfoGroups.Count || index < 0)
                    return null;
                return _ActionKeyInfoGroups[index];
            }
        }

        /// <summary>
        /// Files the new item under the named group, creating that group when no group has the
        /// name; an empty group name means "Misc". Returns null and adds nothing when command is
        /// null or empty.
        /// </summary>
        public ActionKeyInfo AddShortcutInfo(string command, string parentGroup, string descritpion)
        {
            if (string.IsNullOrEmpty(command))
                return null;
            if (string.IsNullOrEmpty(parentGroup))
                parentGroup = "Misc";
            ActionKeyInfoGroup group = this[parentGroup];
            if (group == null)
                group = Add(parentGroup);

            ActionKeyInfo item = new ActionKeyInfo(command, descritpion);
            group.Add(item);
            return item;
        }


        /// <summary>
        /// Nameless groups are left out, so the array can be shorter than Count.
        /// </summary>
        public string[] GetGroupNames()
        {
            List<string> list = new List<string>();
            foreach (ActionKeyInfoGroup group in this)
            {
                if(!string.IsNullOrEmpty(group.Name))
                    list.Add(group.Name);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Visits every item of every group, in group order.
        /// </summary>
        public void CalcAvailability()
        {
            foreach (ActionKeyInfo item in Infos)
            {
                item.CalcAvailability();
            }
        }

        /// <summary>
        /// Lazy: nothing is visited until enumerated, and each enumeration walks the current groups
        /// afresh.
        /// </summary>
        public IEnumerable<ActionKeyInfo> Infos
        {
            get
            {
                foreach (ActionKeyInfoGroup group in this)
                {
                    foreach (ActionKeyInfo item in group)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// True only when the installed defaults path resolves to an existing file; any exception
        /// while resolving paths yields false instead of propagating.
        /// </summary>
        public static bool DefaultsExist
        {
            get
            {
                try
                {
                    string restoreToPath, restoreFromPath;
                    GetPaths(out restoreToPath, out restoreFromPath);
                    return !string.IsNullOrEmpty(restoreFromPath) && File.Exists(restoreFromPath);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Tries the bare base name first, then appends 1, 2, ... with no space, so with "New
        /// Action Group" and "New Action Group1" taken the result is "New Action Group2".
        /// </summary>
        public string GetUniqueGroupName()
        {
            string name = STR_NewGroupBaseName;
            int index = 1;
            while (this[name] != null)
            {
                name = STR_NewGroupBaseName + index;
                index++;
            }
            return name;
        }
    }
}
