/*
 * Exposes Visual Studio's own font and color entries as CodeRush color settings in two groups, one
 * for the text editor and one for the Autos window. InitializePlugIn builds both groups from the
 * two name arrays, making one setting per name, and then subscribes to font-and-color preference
 * changes. Each setting stores no color. It reads the color, and a localized display name, from
 * CodeRush.VSSettings each time, under the category its subclass supplies. When Visual Studio
 * preferences change, the handler calls RaiseChanged on every setting in each group, wrapped in
 * BeginChange/EndChange. FinalizePlugIn removes that handler again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace GalneDor.ColorsAndThemes
{
    public class SystemColorProviders : StandardPlugIn
    {
        /// <summary>
        /// Assigned in BuildSystemColorGroups and null until InitializePlugIn runs; SignalChange
        /// returns early on null.
        /// </summary>
        private ColorSettingGroup _TextEditorColorGroup;
        private ColorSettingGroup _AutosWindowColorGroup;
        private IContainer components;
        /// <summary>
        /// Each entry becomes one TextEditorColorSetting and is looked up under the "Text Editor"
        /// category. "Background" and "Foreground" are special-cased in SystemColorSetting and skip
        /// that lookup.
        /// </summary>
        private string[] TextEditorNames = new string[]
            {
            "Background", "Foreground", "Text", "Error Message", "Warning", "urlformat", // Plain and surface
            "Plain Text", "Selected Text", "Inactive Selected Text", 
            "Indicator Margin", "Line Numbers", "Visible White Space", "Brace Matching", "Bookmark", // Visible items
            "Breakpoint Disabled", "Breakpoint Enabled", "Breakpoint Error", "Breakpoint Warning", "Call Return", "Collapsible Text", 
            "Comment", "Compiler Error", "CSS Property Name", "CSS Property Value", "CSS Selector", "CSS String Value", "CSS Comment", "CSS Keyword", 
            "Current list location", "Current Statement", "Debugger Data Changed", "Disassembly File Name", "Disassembly Source", "Disassembly Symbol", 
            "Disassembly Text", "Excluded Code", "Function Block Start", 
            "HTML Attribute", "HTML Attribute Value", "HTML Comment", "HTML Element Name", "HTML Entity", "HTML Operator", "HTML Server-Side Script", "HTML String", 
            "HTML Tag Delimiter", "HTML Tag Text", "Identifier", "Keyword", 
            "Memory Address", "Memory Changed", "Memory Data", "Memory Unreadable", "Number", "Operator", "Other Error", 
            "Preprocessor Keyword", "Read-Only Region", "Register Data", "Register NA", "Shortcut", 
            "Smart Editor Error", "Stale Code", "String", "Use Keyword", 
            "User Types", "User Types (Delegates)", "User Types (Enums)", "User Types (Interfaces)", "User Types (Value types)", 
            "Wizard Code", "XML Doc Comment", "XML Doc Tag"
            };

        /// <summary>
        /// Each entry becomes one AutosWindowColorSetting, looked up under the "Autos" category.
        /// </summary>
        private string[] AutosWindowNames = new string[]
            {
             "Plain Text", "SelectedText", "ChangedText"
            };

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // The groups are built before the handler is attached, so the first change
            // notification finds them populated.
            BuildSystemColorGroups();
            EventNexus.AfterFontAndColorPrefsChanged += ehAfterFontAndColorPrefsChanged;
        }

        public override void FinalizePlugIn()
        {
            // Detaches the handler attached in InitializePlugIn, so the two calls stay paired.
            EventNexus.AfterFontAndColorPrefsChanged -= ehAfterFontAndColorPrefsChanged;
            base.FinalizePlugIn();
        }


        private void BuildSystemColorGroups()
        {
            // The group names equal the Category constants of the matching setting classes ("Text
            // Editor" and "Autos").
            _TextEditorColorGroup = BuildGroup<TextEditorColorSetting>("Text Editor", TextEditorNames);
            _AutosWindowColorGroup = BuildGroup<AutosWindowColorSetting>("Autos", AutosWindowNames);
        }

        /// <summary>
        /// T decides which Visual Studio category every item reads from, and the new() constraint
        /// lets the loop create the items. An empty names array still produces and registers an
        /// empty group.
        /// </summary>
        private ColorSettingGroup BuildGroup<T>(string groupName, string[] names) where T : SystemColorSetting, new()
        {
            ColorSettingGroup result = new ColorSettingGroup(groupName);
            foreach (string setting in names)
            {
                T item = new T();
                item.Name = setting;
                result.Items.Add(item);
            }
            // Registration happens only after all items are added, so the group is registered
            // complete.
            result.RegisterExtension();
            return result;
        }

        private void ehAfterFontAndColorPrefsChanged(EventArgs ea)
        {
            SignalChange(_TextEditorColorGroup);
            SignalChange(_AutosWindowColorGroup);
        }
        private void SignalChange(ColorSettingGroup colorGroup)
        {
            if (colorGroup == null)
                return;
            // The finally block makes EndChange run even if a RaiseChanged call throws partway
            // through the loop.
            try
            {
                colorGroup.BeginChange();
                foreach (SystemColorSetting setting in colorGroup)
                    setting.RaiseChanged();
            }
            finally { colorGroup.EndChange(); }
        }

        public SystemColorProviders()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((ISupportInitialize)(this)).BeginInit();
            ((ISupportInitialize)(this)).EndInit();
        }
    }
    /// <summary>
    /// Base class for settings whose color is fetched live from Visual Studio instead of being
    /// stored. The category comes from each subclass's Category.
    /// </summary>
    abstract class SystemColorSetting : ColorSetting
    {
        protected SystemColorSetting()
            : base()
        {
            // Set in the constructor so that every subclass instance gets it without repeating the
            // line.
            HasFixedValue = true;
        }

        /// <summary>
        /// Returns only the foreground color of the looked-up entry. For example, a
        /// TextEditorColorSetting named "Keyword" returns GetFontAndColorSetting("Text Editor",
        /// "Keyword").ForegroundColor. A null, empty or "Background" name returns BackgroundColor,
        /// and "Foreground" returns the PlainText foreground.
        /// </summary>
        protected override Color GetColor()
        {
            string name = base.Name;
            if (string.IsNullOrEmpty(name) || name == "Background")
                return CodeRush.VSSettings.BackgroundColor;
            else if (name == "Foreground")
                return CodeRush.VSSettings.PlainText.ForegroundColor;

            return CodeRush.VSSettings.GetFontAndColorSetting(Category, name).ForegroundColor;
        }

        /// <summary>
        /// Prefers the non-empty LocalName that Visual Studio reports and otherwise falls back to
        /// the raw name. Empty, "Background" and "Foreground" names are returned as they are,
        /// without any lookup.
        /// </summary>
        protected override string GetDisplayName()
        {
            string name = base.Name;
            if (string.IsNullOrEmpty(name) || name == "Background" || name == "Foreground")
                return name;
            DevExpress.CodeRush.Core.FontAndColorSetting fSetting = CodeRush.VSSettings.GetFontAndColorSetting(Category, name);
            if (!String.IsNullOrEmpty(fSetting.LocalName))
                return fSetting.LocalName;
            return name;
        }

        /// <summary>
        /// Returning null leaves the setting unbound to any other ColorSetting.
        /// </summary>
        protected override ColorSetting GetBinding()
        {
            return null;
        }

        /// <summary>
        /// Used as the category argument of both GetFontAndColorSetting lookups.
        /// </summary>
        public abstract string Category { get; }

        /// <summary>
        /// Gives the plug-in public access to the protected OnChanged, which SignalChange needs.
        /// </summary>
        public void RaiseChanged()
        {
            OnChanged();
        }
    }

    /// <summary>
    /// Reads its colors from the "Text Editor" category.
    /// </summary>
    class TextEditorColorSetting : SystemColorSetting
    {
        internal const string STR_TextEditor = "Text Editor";
        public override string Category { get { return STR_TextEditor; } }
    }

    /// <summary>
    /// Reads its colors from the "Autos" category.
    /// </summary>
    class AutosWindowColorSetting : SystemColorSetting
    {
        internal const string STR_AutosWindow = "Autos";
        public override string Category { get { return STR_AutosWindow; } }
    }
}
