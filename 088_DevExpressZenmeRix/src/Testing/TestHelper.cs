/*
 * Abstract test base class that changes CodeRush options and Visual Studio editor settings for a
 * language and can put them back later. Every GetStorage call first snapshots the named option
 * storage into _UpdatedStorageContents, one snapshot per path and language, and only then returns
 * the live storage. UpdateCodeStyle writes parameter, local and field naming styles through that
 * path, so the values from before the change are always captured first. RestoreOptions writes each
 * snapshot back and ReloadOptions reloads every touched path. UpdateVSSettings and
 * RestoreVSSettings are a separate pair linked through _SettingsModifier. The active document and
 * view are plain state set from outside.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using EnvDTE;

using DevExpress.CodeRush.Core;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace DevExpress.ZenmeRix.Testing {
    public abstract class TestHelper {
        /// <summary>
        /// Storage sections for field, parameter and local styles; UpdateCodeStyle writes the
        /// Style, Prefix and Suffix keys into each one.
        /// </summary>
        private const string SECTION_Fields = "Record0";
        private const string SECTION_Params = "Record1";
        private const string SECTION_Locals = "Record2";
        private const string KEY_Style = "STR_Style";
        private const string KEY_Prefex = "STR_Prefix";
        private const string KEY_Suffix = "STR_Suffix";
        /// <summary>
        /// Default styles returned by GetFieldStyle, GetLocalStyle and GetParamStyle. For example,
        /// a C# field is Pascal case with a "_" prefix and no suffix, and a Basic local is Pascal
        /// case with an "l" prefix.
        /// </summary>
        private static readonly IdentifierStyle DEFAULT_CSharpFieldStyle = new IdentifierStyle(IdentifierCase.Pascal, "_", string.Empty);
        private static readonly IdentifierStyle DEFAULT_CSharpLocalStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_CSharpParamStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_BasicFieldStyle = new IdentifierStyle(IdentifierCase.Camel, "_", string.Empty);
        private static readonly IdentifierStyle DEFAULT_BasicLocalStyle = new IdentifierStyle(IdentifierCase.Pascal, "l", string.Empty);
        private static readonly IdentifierStyle DEFAULT_BasicParamStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_CPlusPlusFieldStyle = new IdentifierStyle(IdentifierCase.Pascal, "_", string.Empty);
        private static readonly IdentifierStyle DEFAULT_CPlusPlusLocalStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_CPlusPlusParamStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_ASPFieldStyle = new IdentifierStyle(IdentifierCase.Pascal, "_", string.Empty);
        private static readonly IdentifierStyle DEFAULT_ASPLocalStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_ASPParamStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_JSFieldStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_JSLocalStyle = new IdentifierStyle(IdentifierCase.Camel);
        private static readonly IdentifierStyle DEFAULT_JSParamStyle = new IdentifierStyle(IdentifierCase.Camel);

        /// <summary>
        /// In-memory copy of one option storage, optionally for a single language, that can be
        /// written back. SectionNames and Sections are parallel lists: entry i of each describes
        /// the same section.
        /// </summary>
        class DecoupledStorageContents {
            private string _StoragePath;
            private string _LanguageID;
            private ArrayList _SectionNames;
            private ArrayList _Sections;
            /// <summary>
            /// languageID may be null, in which case GetStorage leaves the storage's language
            /// unchanged.
            /// </summary>
            public DecoupledStorageContents(string storagePath, string languageID) {
                Assert.IsNotNull(storagePath, "storagePath is null");
                _StoragePath = storagePath;
                _LanguageID = languageID;
            }
            /// <summary>
            /// Opens a new storage on each call. When a language was given, it is set so that reads
            /// and writes target that language's values.
            /// </summary>
            private DecoupledStorage GetStorage() {
                DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(_StoragePath);
                if (_LanguageID != null)
                    storage.LanguageID = _LanguageID;
                return storage;
            }
            private ArrayList SectionNames {
                get {
                    if (_SectionNames == null)
                        _SectionNames = new ArrayList();
                    return _SectionNames;
                }
            }
            private ArrayList Sections {
                get {
                    if (_Sections == null)
                        _Sections = new ArrayList();
                    return _Sections;
                }
            }
            /// <summary>
            /// Appends every key of every section, read as a string. Calling it twice would append
            /// the sections again, so CollectDecoupledStorageContents calls it only once per
            /// snapshot.
            /// </summary>
            public void Collect() {
                using (DecoupledStorage storage = GetStorage()) {
                    foreach (string section in storage.Sections) {
                        NameValueCollection record = new NameValueCollection();
                        foreach (string key in storage.GetKeys(section))
                            record.Add(key, storage.ReadString(section, key));
                        SectionNames.Add(section);
                        Sections.Add(record);
                    }
                }
            }
            /// <summary>
            /// Clears the storage and then writes each saved key back as a string. Keys added after
            /// Collect disappear, and changed values return to their saved text.
            /// </summary>
            public void Recall() {
                using (DecoupledStorage storage = GetStorage()) {
                    storage.Clear();
                    for (int i = 0; i < SectionNames.Count; i++) {
                        string section = (string)SectionNames[i];
                        NameValueCollection record = (NameValueCollection)Sections[i];
                        for (int j = 0; j < record.Count; j++)
                            storage.WriteString(section, record.GetKey(j), record[j]);
                    }
                }
            }
        }
        /// <summary>
        /// Maps a key built by GetDecoupledStorageContentsKey to its DecoupledStorageContents. It
        /// stays null until the first GetStorage call.
        /// </summary>
        private Hashtable _UpdatedStorageContents;
        /// <summary>
        /// Set by UpdateVSSettings and read by RestoreVSSettings.
        /// </summary>
        private SettingsModifier _SettingsModifier;
        /// <summary>
        /// Only the first call for a key takes a snapshot. A later call, made after options were
        /// edited, returns early so the original values are not overwritten. A newly created table
        /// cannot contain the key, so no lookup is needed in that case.
        /// </summary>
        private void CollectDecoupledStorageContents(string storagePath, string languageID) {
            Assert.IsNotNull(storagePath, "storagePath is null");
            if (_UpdatedStorageContents == null)
                _UpdatedStorageContents = new Hashtable();
            else if (_UpdatedStorageContents.ContainsKey(GetDecoupledStorageContentsKey(storagePath, languageID)))
                return;
            DecoupledStorageContents contents = new DecoupledStorageContents(storagePath, languageID);
            contents.Collect();
            _UpdatedStorageContents.Add(GetDecoupledStorageContentsKey(storagePath, languageID), contents);
        }
        /// <summary>
        /// Example: "Editor\Code Style\Identifiers" with "CSharp" gives "Editor\Code
        /// Style\Identifiers.CSharp"; a null language gives the path alone.
        /// </summary>
        private string GetDecoupledStorageContentsKey(string storagePath, string languageID) {
            if (languageID == null)
                return storagePath;
            return string.Format("{0}.{1}", storagePath, languageID);
        }
        /// <summary>
        /// Reverses the key format by splitting at the last dot. For example, "A\B.CSharp" gives
        /// "A\B" and "CSharp"; a key with no dot gives the whole key and a null language.
        /// </summary>
        public void SplitDecoupledStorageContentsKey(string key, out string storagePath, out string languageID) {
            int index = key.LastIndexOf('.');
            if (index < 0) {
                storagePath = key;
                languageID = null;
            }
            else {
                storagePath = key.Substring(0, index);
                languageID = key.Substring(index + 1);
            }
        }
        /// <summary>
        /// C++ and managed C++ share "C/C++", and XAML maps to "HTML". Unspecified and unknown
        /// values return an empty string, not null, so the storage language is still set.
        /// </summary>
        private string GetLanguageID(Language language) {
            switch (language) {
                case Language.CSharp:
                    return "CSharp";
                case Language.Basic:
                    return "Basic";
                case Language.CPlusPlus:
                case Language.ManagedCPlusPlus:
                    return "C/C++";
                case Language.ASP:
                    return "HTML/XML";
                case Language.XAML:
                    return "HTML";
                case Language.JavaScript:
                    return "JavaScript";
                case Language.Unspecified:
                default:
                    return "";
            }
        }
        /// <summary>
        /// Takes the snapshot before returning the live storage. The caller disposes the returned
        /// storage, as UpdateCodeStyle does with using.
        /// </summary>
        protected DecoupledStorage GetStorage(string storagePath) {
            Assert.IsNotNull(storagePath, "storagePath is null");
            CollectDecoupledStorageContents(storagePath, null);
            return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(storagePath);
        }
        /// <summary>
        /// Sets LanguageID even when it is null, whereas DecoupledStorageContents.GetStorage skips
        /// a null language.
        /// </summary>
        protected DecoupledStorage GetStorage(string storagePath, string languageID) {
            Assert.IsNotNull(storagePath, "storagePath is null");
            CollectDecoupledStorageContents(storagePath, languageID);
            DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(storagePath);
            storage.LanguageID = languageID;
            return storage;
        }
        #region Text Services
        /// <summary>
        /// Set only by SetActiveDocument and SetActiveView. ActiveCaret and ActiveSelection read
        /// through ActiveView, so they need SetActiveView to have been called first, otherwise they
        /// throw NullReferenceException.
        /// </summary>
        private TextDocument _ActiveDocument;
        private TextView _ActiveView;
        protected TextDocument ActiveDocument { get { return _ActiveDocument; } }
        protected TextView ActiveView { get { return _ActiveView; } }
        protected TextViewCaret ActiveCaret { get { return ActiveView.Caret; } }
        protected TextViewSelection ActiveSelection { get { return ActiveView.Selection; } }
        #endregion
        #region Options
        /// <summary>
        /// Virtual so that subclasses can supply other field styles. XAML reuses the ASP style, and
        /// Unspecified throws ArgumentException.
        /// </summary>
        protected virtual IdentifierStyle GetFieldStyle(Language language) {
            switch (language) {
                case Language.CSharp:
                    return DEFAULT_CSharpFieldStyle;
                case Language.Basic:
                    return DEFAULT_BasicFieldStyle;
                case Language.CPlusPlus:
                case Language.ManagedCPlusPlus:
                    return DEFAULT_CPlusPlusFieldStyle;
                case Language.ASP:
                    return DEFAULT_ASPFieldStyle;
                case Language.XAML:
                    return DEFAULT_ASPFieldStyle;
                case Language.JavaScript:
                    return DEFAULT_JSFieldStyle;
                default:
                    throw new ArgumentException("Unknown language value", "language");
            }
        }
        /// <summary>
        /// Same mapping pattern as GetFieldStyle, applied to locals; Unspecified throws.
        /// </summary>
        protected virtual IdentifierStyle GetLocalStyle(Language language) {
            switch (language) {
                case Language.CSharp:
                    return DEFAULT_CSharpLocalStyle;
                case Language.Basic:
                    return DEFAULT_BasicLocalStyle;
                case Language.CPlusPlus:
                case Language.ManagedCPlusPlus:
                    return DEFAULT_CPlusPlusLocalStyle;
                case Language.ASP:
                    return DEFAULT_ASPLocalStyle;
                case Language.XAML:
                    return DEFAULT_ASPLocalStyle;
                case Language.JavaScript:
                    return DEFAULT_JSLocalStyle;
                default:
                    throw new ArgumentException("Unknown language value", "language");
            }
        }
        /// <summary>
        /// Same mapping pattern as GetFieldStyle, applied to parameters; Unspecified throws.
        /// </summary>
        protected virtual IdentifierStyle GetParamStyle(Language language) {
            switch (language) {
                case Language.CSharp:
                    return DEFAULT_CSharpParamStyle;
                case Language.Basic:
                    return DEFAULT_BasicParamStyle;
                case Language.CPlusPlus:
                case Language.ManagedCPlusPlus:
                    return DEFAULT_CPlusPlusParamStyle;
                case Language.ASP:
                    return DEFAULT_ASPParamStyle;
                case Language.XAML:
                    return DEFAULT_ASPParamStyle;
                case Language.JavaScript:
                    return DEFAULT_JSParamStyle;
                default:
                    throw new ArgumentException("Unknown language value", "language");
            }
        }
        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        protected internal virtual void UpdateOptions() {
        }
        protected internal virtual void AfterExecute() {
        }
        /// <summary>
        /// Public entry point that runs the AfterExecute hook.
        /// </summary>
        public void AfterExecution() {
            AfterExecute();
        }
        /// <summary>
        /// Reloads each recorded storage path. The language part of the key is dropped, so a path
        /// recorded for several languages is reloaded once per key. Nothing happens if no storage
        /// was ever requested.
        /// </summary>
        internal void ReloadOptions() {
            if (_UpdatedStorageContents == null)
                return;
            foreach (string key in _UpdatedStorageContents.Keys) {
                string storagePath;
                string languageID;
                SplitDecoupledStorageContentsKey(key, out storagePath, out languageID);
                DevExpress.CodeRush.Core.CodeRush.Options.Reload(storagePath);
            }
        }
        /// <summary>
        /// Writes every snapshot back, in Hashtable order. The snapshots are kept, so calling this
        /// again rewrites the same values.
        /// </summary>
        internal void RestoreOptions() {
            if (_UpdatedStorageContents == null)
                return;
            foreach (object v in _UpdatedStorageContents.Values) {
                DecoupledStorageContents contents = (DecoupledStorageContents)v;
                contents.Recall();
            }
        }
        /// <summary>
        /// GetStorage snapshots the identifier storage before anything is written. Case is stored
        /// as the enum's integer (Camel 0, Pascal 1). For C#, Params gets 0, "" and "", while
        /// Fields gets 1, "_" and "". For Unspecified, GetParamStyle throws after the snapshot is
        /// taken, and using still disposes the storage.
        /// </summary>
        internal void UpdateCodeStyle(Language language) {
            string languageID = GetLanguageID(language);
            using (DecoupledStorage decoupledStorage = GetStorage(@"Editor\Code Style\Identifiers", languageID)) {
                IdentifierStyle style = GetParamStyle(language);
                decoupledStorage.WriteInt32(SECTION_Params, KEY_Style, (int)style.Case);
                decoupledStorage.WriteString(SECTION_Params, KEY_Prefex, style.Prefix);
                decoupledStorage.WriteString(SECTION_Params, KEY_Suffix, style.Suffix);
                style = GetLocalStyle(language);
                decoupledStorage.WriteInt32(SECTION_Locals, KEY_Style, (int)style.Case);
                decoupledStorage.WriteString(SECTION_Locals, KEY_Prefex, style.Prefix);
                decoupledStorage.WriteString(SECTION_Locals, KEY_Suffix, style.Suffix);
                style = GetFieldStyle(language);
                decoupledStorage.WriteInt32(SECTION_Fields, KEY_Style, (int)style.Case);
                decoupledStorage.WriteString(SECTION_Fields, KEY_Prefex, style.Prefix);
                decoupledStorage.WriteString(SECTION_Fields, KEY_Suffix, style.Suffix);
            }
        }
        /// <summary>
        /// XAML uses the HTML editor settings. ASP, JavaScript and Unspecified get null, so
        /// UpdateVSSettings leaves the editor unchanged for them.
        /// </summary>
        private TextEditorLanguageSettings GetEditorSettings(Language language) {
            switch (language) {
                case Language.CSharp:
                    return DevExpress.CodeRush.Core.CodeRush.VSSettings.TextEditor.CSharp;
                case Language.Basic:
                    return DevExpress.CodeRush.Core.CodeRush.VSSettings.TextEditor.Basic;
                case Language.CPlusPlus:
                case Language.ManagedCPlusPlus:
                    return DevExpress.CodeRush.Core.CodeRush.VSSettings.TextEditor.CPlusPlus;
                case Language.XAML:
                    return DevExpress.CodeRush.Core.CodeRush.VSSettings.TextEditor.HTML;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Clearing _SettingsModifier first means that, after a language with no editor settings,
        /// RestoreVSSettings does nothing instead of restoring an earlier modifier. Otherwise it
        /// applies smart indent, a tab and indent size of 2, and spaces instead of tabs.
        /// </summary>
        internal void UpdateVSSettings(Language language) {
            _SettingsModifier = null;
            TextEditorLanguageSettings settings = GetEditorSettings(language);
            if (settings == null)
                return;
            _SettingsModifier = new SettingsModifier(settings);
            _SettingsModifier.IndentStyle = vsIndentStyle.vsIndentStyleSmart;
            _SettingsModifier.TabSize = 2;
            _SettingsModifier.IndentSize = 2;
            _SettingsModifier.InsertTabs = false;
        }
        /// <summary>
        /// Does nothing until UpdateVSSettings has created a modifier.
        /// </summary>
        internal void RestoreVSSettings() {
            if (_SettingsModifier == null)
                return;
            _SettingsModifier.Restore();
        }
        #endregion
        public void SetActiveDocument(TextDocument document) {
            _ActiveDocument = document;
        }
        public void SetActiveView(TextView view) {
            _ActiveView = view;
        }
    }
}
