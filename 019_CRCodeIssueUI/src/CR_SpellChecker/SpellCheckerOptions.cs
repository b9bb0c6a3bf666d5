using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.IO.Ports;
using System.Globalization;
using System.Web;
using System.Reflection;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpress.CodeRush.Core;
using CR_SpellChecker;

namespace CR_SpellChecker
{
    public class SpellCheckerOptions
    {
        #region Constants
        const string KEY_General = "General";
        const string KEY_Enabled = "Enabled";
        const string KEY_CheckDesigner = "CheckDesigner";
        const string KEY_CheckResource = "CheckResource";
        const string KEY_Contexts = "Contexts";
        const string KEY_IgnoreEmails = "IgnoreEmails";
        const string KEY_IgnoreMixedCaseWords = "IgnoreMixedCaseWords";
        const string KEY_IgnoreRepeatedWords = "IgnoreRepeatedWords";
        const string KEY_IgnoreUpperCaseWords = "IgnoreUpperCaseWords";
        const string KEY_IgnoreUrls = "IgnoreUrls";
        const string KEY_IgnoreWordsWithNumbers = "IgnoreWordsWithNumbers";
        const string KEY_Culture = "Culture";

        const bool BOOL_Enabled_Default = false;
        const bool BOOL_CheckDesigner_Default = false;
        const bool BOOL_CheckResource_Default = false;
        const SpellCheckContexts ENUM_SpellcheckContext_Default = SpellCheckContexts.Comments | 
            SpellCheckContexts.Strings | SpellCheckContexts.XMLDocComments | SpellCheckContexts.HtmlAttribute | 
            SpellCheckContexts.HtmlText | SpellCheckContexts.MemberName;
        const DefaultBoolean ENUM_BoolDefault = DefaultBoolean.Default;
        const int INT_Culture_Default = 1033;
        const int INT_Encoding_Default = 437;

        public const string STR_KeywordsDictionary = "keywords.dic";
        const string STR_DictionariesFile = "Dictionaries.ini";
        const string STR_DictionariesFolder = "Dictionaries";
        #endregion

        #region Fields
        bool _Enabled;
        bool _CheckDesigner;
        bool _CheckResource;
        SpellCheckContexts _SpellCheckContext;
        SpellDictionaryCollection _Dictionaries;
        OptionsSpelling _SpellingOptions;
        CultureInfo _Culture;
        #endregion

        /// <summary>
        /// Builds a new instance and fills it from storage; with null storage, Load returns early
        /// and every field keeps its type default.
        /// </summary>
        public static SpellCheckerOptions LoadFrom(DecoupledStorage storage)
        {
            SpellCheckerOptions options = new SpellCheckerOptions();
            options.Load(storage);
            return options;
        }

        #region set default values of the dictionary
        /// <summary>
        /// Settings shared by all default dictionaries: case-insensitive, encoding 437, culture
        /// 1033; a null dictionary is ignored.
        /// </summary>
        public void SetDefaultCommon(SpellDictionary dict)
        {
            if (dict == null)
                return;
            dict.CaseSensitive = false;
            dict.Encoding = Encoding.GetEncoding(INT_Encoding_Default);
            dict.Culture = CultureInfo.GetCultureInfo(INT_Culture_Default);
        }

        /// <summary>
        /// Returns the Dictionaries folder beside this assembly, or beside the ZenmeRix plug-ins
        /// folder when the assembly location is empty.
        /// </summary>
        string GetDefaultDictionariesPath()
        {
            string myPath = string.Empty;
            string myBasePath = Assembly.GetExecutingAssembly().Location;
            if (!string.IsNullOrEmpty(myBasePath))
                myPath = Path.GetDirectoryName(myBasePath);
#if PRODUCT_MODULE_PLUGINS // the product modules' plug-in lookup is in no part yet: see README (019)
            else
            {
                ProductModulePlugIn plugIn = ProductManager.GetPlugIn("CR_SpellChecker.dll");
                if (plugIn != null)
                {
                    ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
                    // A product with no install path falls back to the general plug-ins folder.
                    if (string.IsNullOrEmpty(paths.GetInstallPath(plugIn.Product.Name)))
                        myPath = paths.PlugInsPath;
                    else
                        myPath = paths.GetPlugInsPath(plugIn.Product.Name);
                }
            }
#endif
            return Path.Combine(myPath, STR_DictionariesFolder);
        }

        /// <summary>
        /// The custom list lives under the user folder so that it can be written; when ZenmeRix paths
        /// are unavailable, the plug-in Dictionaries folder is used instead.
        /// </summary>
        string GetDefaultCustomDictionaryPath()
        {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            if (paths == null)
                return GetDefaultDictionariesPath();
            return Path.Combine(paths.UserPath, STR_DictionariesFolder);
        }

        /// <summary>
        /// Returns null unless the folder and all three files (.aff grammar, .txt alphabet, .xlg
        /// words) exist; this one is never created.
        /// </summary>
        SpellDictionary GetDefaultStandardDictionary()
        {
            SpellDictionary dict = new SpellDictionary("En-Us", SpellDictionaryType.Standard);
            string pluginsPath = GetDefaultDictionariesPath();
            if (!Directory.Exists(pluginsPath))
                return null;
            string grammarPath = Path.Combine(pluginsPath, "us-en.aff");
            if (!File.Exists(grammarPath))
                return null;
            dict.GrammarPath = grammarPath;
            string alphabetPath = Path.Combine(pluginsPath, "us-en.txt");
            if (!File.Exists(alphabetPath))
                return null;
            dict.AlphabetPath = alphabetPath;
            string dictionaryPath = Path.Combine(pluginsPath, "us-en.xlg");
            if (!File.Exists(dictionaryPath))
                return null;
            dict.DictionaryPath = dictionaryPath;
            SetDefaultCommon(dict);
            return dict;
        }

        /// <summary>
        /// Creates the folder and an empty custom.dic when missing, so this method always returns a
        /// dictionary.
        /// </summary>
        SpellDictionary GetDefaultCustomDictionary()
        {
            SpellDictionary dict = new SpellDictionary("Custom", SpellDictionaryType.Custom);
            string pluginsPath = GetDefaultCustomDictionaryPath();
            if (!Directory.Exists(pluginsPath))
                Directory.CreateDirectory(pluginsPath);
            string dictionaryPath = Path.Combine(pluginsPath, "custom.dic");
            if (!File.Exists(dictionaryPath))
            {
                // The using block closes the new empty file at once, so the checker can open it
                // later.
                using (File.CreateText(dictionaryPath)) { }
            }
            dict.DictionaryPath = dictionaryPath;
            SetDefaultCommon(dict);
            return dict;
        }

        /// <summary>
        /// Like the custom list, except that the file sits in the plug-in Dictionaries folder under
        /// the shared keywords.dic name.
        /// </summary>
        SpellDictionary GetDefaultKeywordsDictionary()
        {
            SpellDictionary dict = new SpellDictionary("Keywords", SpellDictionaryType.Custom);
            string pluginsPath = GetDefaultDictionariesPath();
            if (!Directory.Exists(pluginsPath))
                Directory.CreateDirectory(pluginsPath);
            string dictionaryPath = Path.Combine(pluginsPath, STR_KeywordsDictionary);
            if (!File.Exists(dictionaryPath))
            {
                using (File.CreateText(dictionaryPath)) { }
            }

            dict.DictionaryPath = dictionaryPath;
            SetDefaultCommon(dict);
            return dict;
        }

        /// <summary>
        /// Order is standard, custom, keywords; a missing standard dictionary is simply left out.
        /// </summary>
        SpellDictionaryCollection GetDefaultDictionaries()
        {
            SpellDictionaryCollection dictionaries = new SpellDictionaryCollection();
            SpellDictionary dict = GetDefaultStandardDictionary();
            if (dict != null)
                dictionaries.Add(dict);
            dict = GetDefaultCustomDictionary();
            if (dict != null)
                dictionaries.Add(dict);
            dict = GetDefaultKeywordsDictionary();
            if (dict != null)
                dictionaries.Add(dict);
            return dictionaries;
        }
        #endregion
        #region load / save options
        /// <summary>
        /// Sets defaults without touching the storage.
        /// </summary>
        public void ResetToDefaults()
        {
            _Enabled = BOOL_Enabled_Default;
            _CheckDesigner = BOOL_CheckDesigner_Default;
            _CheckResource = BOOL_CheckResource_Default;
            _SpellCheckContext = ENUM_SpellcheckContext_Default;
            _Culture = CultureInfo.GetCultureInfo(INT_Culture_Default);
            _Dictionaries = GetDefaultDictionaries();
            _SpellingOptions = new OptionsSpelling();
        }
        internal void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            // The storage is disposed at the end of this block, so a caller cannot reuse the same
            // instance after Load.
            using (storage)
            {
                _Enabled = storage.ReadBoolean(KEY_General, KEY_Enabled, BOOL_Enabled_Default);
                _CheckDesigner = storage.ReadBoolean(KEY_General, KEY_CheckDesigner, BOOL_CheckDesigner_Default);
                _CheckResource = storage.ReadBoolean(KEY_General, KEY_CheckResource, BOOL_CheckResource_Default);
                _SpellCheckContext = storage.ReadEnum<SpellCheckContexts>(KEY_General, KEY_Contexts, ENUM_SpellcheckContext_Default);
                // The culture is stored as an LCID integer and read back with GetCultureInfo; with
                // nothing stored this gives 1033.
                _Culture = CultureInfo.GetCultureInfo(storage.ReadInt32(KEY_General, KEY_Culture, INT_Culture_Default));
                // These ignore flags are three-state DefaultBoolean values, and Default leaves the
                // decision to the spell checker's own setting.
                SpellingOptions.IgnoreEmails = storage.ReadEnum<DefaultBoolean>(KEY_General, KEY_IgnoreEmails, ENUM_BoolDefault);
                SpellingOptions.IgnoreMixedCaseWords = storage.ReadEnum<DefaultBoolean>(KEY_General, KEY_IgnoreMixedCaseWords, ENUM_BoolDefault);
                SpellingOptions.IgnoreRepeatedWords = storage.ReadEnum<DefaultBoolean>(KEY_General, KEY_IgnoreRepeatedWords, ENUM_BoolDefault);
                SpellingOptions.IgnoreUpperCaseWords = storage.ReadEnum<DefaultBoolean>(KEY_General, KEY_IgnoreUpperCaseWords, ENUM_BoolDefault);
                SpellingOptions.IgnoreUrls = storage.ReadEnum<DefaultBoolean>(KEY_General, KEY_IgnoreUrls, ENUM_BoolDefault);
                SpellingOptions.IgnoreWordsWithNumbers = storage.ReadEnum<DefaultBoolean>(KEY_General, KEY_IgnoreWordsWithNumbers, ENUM_BoolDefault);

                _Dictionaries = storage.LoadSerialized(STR_DictionariesFile, new SpellDictionarySerializationBinder()) as SpellDictionaryCollection;
                // Null covers both a missing Dictionaries.ini and content that does not
                // deserialize to a SpellDictionaryCollection; either way the default standard,
                // custom and keyword lists are rebuilt.
                if (_Dictionaries == null)
                    _Dictionaries = GetDefaultDictionaries();
                else
                    foreach (SpellDictionary dict in _Dictionaries)
                        if ((dict.Type == SpellDictionaryType.Standard) && (!string.IsNullOrEmpty(dict.AlphabetPath)))
                            if (dict.AlphabetPath.StartsWith("../../CodeRush/Bin/PlugIns", StringComparison.InvariantCultureIgnoreCase))
                            {
                                _Dictionaries.Remove(dict);
                                // GetDefaultStandardDictionary returns null when the folder or any
                                // of its three files is missing, and then nothing is added.
                                SpellDictionary standardDict = GetDefaultStandardDictionary();
                                if (standardDict != null)
                                    _Dictionaries.Add(standardDict);
                                break;
                            }
            }
        }
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            // As in Load, the storage is disposed when saving finishes.
            using (storage)
            {
                storage.WriteBoolean(KEY_General, KEY_Enabled, _Enabled);
                storage.WriteBoolean(KEY_General, KEY_CheckDesigner, _CheckDesigner);
                storage.WriteBoolean(KEY_General, KEY_CheckResource, _CheckResource);
                storage.WriteEnum(KEY_General, KEY_Contexts, _SpellCheckContext);
                // Culture is read through the property rather than the field so that a null
                // culture is written as 1033 instead of failing.
                storage.WriteInt32(KEY_General, KEY_Culture, Culture.LCID);

                storage.WriteEnum(KEY_General, KEY_IgnoreEmails, SpellingOptions.IgnoreEmails);
                storage.WriteEnum(KEY_General, KEY_IgnoreMixedCaseWords, SpellingOptions.IgnoreMixedCaseWords);
                storage.WriteEnum(KEY_General, KEY_IgnoreRepeatedWords, SpellingOptions.IgnoreRepeatedWords);
                storage.WriteEnum(KEY_General, KEY_IgnoreUpperCaseWords, SpellingOptions.IgnoreUpperCaseWords);
                storage.WriteEnum(KEY_General, KEY_IgnoreUrls, SpellingOptions.IgnoreUrls);
                storage.WriteEnum(KEY_General, KEY_IgnoreWordsWithNumbers, SpellingOptions.IgnoreWordsWithNumbers);

                // The dictionary list is written to its own serialized file rather than as keys
                // under General; Load reads it back from the same file name.
                storage.SaveSerialized(_Dictionaries, STR_DictionariesFile);
            }
        }
        #endregion

        #region options
        /// <summary>
        /// Each access returns a fresh instance whose fields are unset, not one with
        /// ResetToDefaults applied.
        /// </summary>
        public static SpellCheckerOptions Default
        {
            get { return new SpellCheckerOptions(); }
        }
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }
        public bool CheckDesigner
        {
            get { return _CheckDesigner; }
            set { _CheckDesigner = value; }
        }
        public bool CheckResource
        {
            get { return _CheckResource; }
            set { _CheckResource = value; }
        }
        public SpellCheckContexts SpellcheckContext
        {
            get { return _SpellCheckContext; }
            set { _SpellCheckContext = value; }
        }
        /// <summary>
        /// Never returns null: an empty collection is created on first access.
        /// </summary>
        public SpellDictionaryCollection Dictionaries
        {
            get 
            {
                if (_Dictionaries == null)
                    _Dictionaries = new SpellDictionaryCollection();
                return _Dictionaries; 
            }
            set { _Dictionaries = value; }
        }
        public OptionsSpelling SpellingOptions
        {
            get
            {
                if (_SpellingOptions == null)
                    _SpellingOptions = new OptionsSpelling();
                return _SpellingOptions;
            }
            set { _SpellingOptions = value; }
        }
        /// <summary>
        /// Falls back to culture 1033 when no culture was set.
        /// </summary>
        public CultureInfo Culture
        {
            get 
            {
                if (_Culture == null)
                    _Culture = CultureInfo.GetCultureInfo(INT_Culture_Default);
                return _Culture; 
            }
            set { _Culture= value; }
        }
        #endregion
        #region static method
        /// <summary>
        /// Makes fullPath relative to the base folder for its dictionary type, with escape
        /// sequences such as %20 turned back into characters; an empty input gives an empty string.
        /// </summary>
        public static string GetRelativePath(string fullPath, SpellDictionaryType dictType)
        {
            if (string.IsNullOrEmpty(fullPath))
                return string.Empty;
            // An empty base path from GetBasePath cannot form a Uri and throws here.
            Uri basePath = new Uri(SpellCheckerOptions.GetBasePath(dictType));
            return Uri.UnescapeDataString(basePath.MakeRelativeUri(new Uri(fullPath)).OriginalString);
        }
        public static string GetRealPath(string relativePath, SpellDictionaryType dictType)
        {
            if (string.IsNullOrEmpty(relativePath))
                return string.Empty;
            ZenmeRixPaths paths = new ZenmeRixPaths();
            // Resolves relativePath against the type's base folder; AbsolutePath has the URI's
            // forward slashes.
            Uri realPath = new Uri(new Uri(SpellCheckerOptions.GetBasePath(dictType)), relativePath);
            return Uri.UnescapeDataString(realPath.AbsolutePath);
        }
        /// <summary>
        /// Standard and OpenOffice lists are relative to the plug-ins folder, custom lists to the
        /// user folder; any other type, or missing ZenmeRix paths, gives an empty string.
        /// </summary>
        public static string GetBasePath(SpellDictionaryType dictType)
        {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            if (paths == null)
                return string.Empty;
            switch (dictType)
            {
                case SpellDictionaryType.Standard:
                case SpellDictionaryType.OpenOffice:
                    return paths.PlugInsPath;
                case SpellDictionaryType.Custom:
                    return paths.UserPath;
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
