using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics;
using EnvDTE;
using DevExpress.CodeRush.Common;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.StructuralParser;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using System.CodeDom.Compiler;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System.Collections.Specialized;
using Log = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class LanguageServices : Service, DevExpress.CodeRush.StructuralParser.ILanguageService, IIncrementalParserEngine
    {
        #region Private vars
        #region STR_...
        private const string STR_Core = "Core";
        private const string STR_CSS = "CSS";
        private const string STR_KnownLanguages = "KnownLanguages";
        private const string STR_KnownLanguagesSection = "Known Languages";
        private const string STR_Count = "Count";
        private const string STR_Item = "Item";
        private const string STR_JavaScriptFileExtension = ".js";
        private const string STR_XAMLFileExtension = ".xaml";
        internal const string STR_HTML = "HTML";
        internal const string STR_HTMLX = "HTMLX";
        private const string STR_HtmlFileExtension = ".html";
        private const string STR_XML = "XML";
        private const string STR_JScript = "JScript";
        private const string STR_JavaScript = "JavaScript";
        private const string STR_PlainText = "Plain Text";
        private const string STR_IDLFileExtension = ".idl";
        #endregion
        /// <summary>
        /// Language IDs seen so far, kept sorted and persisted to options storage so that
        /// project-language detection can iterate them in a stable order.
        /// </summary>
        private ArrayList _AllKnownLanguages;
        private enum PostponedParseOption { Undefined, Enabled, Disabled };
        private ElementBuilder _OverrideElementBuilder = null;
        private string _Active = string.Empty;
        private LanguageExtensionBase _ActiveExtension = null;
        private List<string> _DisabledLanguages = new List<string>();
        private ParserBase[] _RegisteredParsers = null;
        private Hashtable _Extensions = null;
        private Hashtable _ExtensionsByFileExt = null;
        private string _DocumentLanguageID = string.Empty;
        /// <summary>
        /// Static locks, so every instance of this service in the process shares them.
        /// </summary>
        private static object GetParserLock = new object();
        private static object GetExtensionLock = new object();
        /// <summary>
        /// Sentinel stored in the extension caches to remember a failed lookup, so a key with no
        /// extension is not searched for again. It is distinct from null, which means "not looked
        /// up yet".
        /// </summary>
        private static object NullExtension = new object();
        private StringCollection _BadLanguages = null;
        /// <summary>
        /// Built on first use, because reading the registry is deferred until a language service
        /// GUID is actually requested.
        /// </summary>
        private Lazy<Dictionary<string, Guid>> _LanguageServiceTable;
        private BraceSettings _BraceSettings = null;

        /// <summary>
        /// One-entry cache of the last file-extension lookup. It is read outside the lock, so the
        /// pair can be briefly inconsistent across threads; only non-null results are served from
        /// it.
        /// </summary>
        private string _LastFileExt = null;
        private LanguageExtensionBase _LastLanguageExtensionFromFileExt = null;

        /// <summary>
        /// One-entry cache of the last language-ID lookup, with the same rules as the
        /// file-extension cache.
        /// </summary>
        private string _LastLanguageID = null;
        private LanguageExtensionBase _LastLanguageExtension = null;

        /// <summary>
        /// A single args instance is reused for every DocumentLanguageChanged raise, so handlers
        /// must not keep it past the call.
        /// </summary>
        DocumentLanguageChangedEventArgs _DocumentLanguageChangedArgs = new DocumentLanguageChangedEventArgs();
        #endregion

        internal LanguageServices() { }

        /// <summary>
        /// Registers with the parser layer and loads the known languages before subscribing to
        /// events. Handlers call StoreNewLanguage, which needs _AllKnownLanguages to exist.
        /// </summary>
        protected internal override void InitializeService(InitializeCause cause)
        {
            DevExpress.CodeRush.StructuralParser.ParserServices.RegisterLanguageService(this);
            LoadAllKnownLanguages();
            _LanguageServiceTable = new Lazy<Dictionary<string, Guid>>(CreateLanguageServiceTable);
            // Re-sorts the list because the stored order may not be sorted. IndexOf and the
            // project-language scan both depend on the order being deterministic.
            _AllKnownLanguages.Sort();

            EventNexus.DocumentOpened += new DocumentEventHandler(ehDocumentOpened);
            EventNexus.DocumentLanguageChanged += new DocumentLanguageChangedHandler(ehDocumentLanguageChangeHandler);
            EventNexus.CaretMoved += new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);
        }

        /// <summary>
        /// Unsubscribes first so no handler runs against the cleared tables. Removing a delegate
        /// works here because delegate equality compares the target and the method, not the
        /// instance.
        /// </summary>
        protected internal override void FinalizeService(FinalizeCause cause)
        {
            EventNexus.DocumentLanguageChanged -= new DocumentLanguageChangedHandler(this.ehDocumentLanguageChangeHandler);
            EventNexus.DocumentOpened -= new DocumentEventHandler(ehDocumentOpened);
            EventNexus.CaretMoved -= new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);
            _AllKnownLanguages.Clear();
            _AllKnownLanguages = null;
            if (_Extensions != null)
            {
                _Extensions.Clear();
                _Extensions = null;
            }
            if (_ExtensionsByFileExt != null)
            {
                _ExtensionsByFileExt.Clear();
                _ExtensionsByFileExt = null;
            }
            // Clears the one-entry caches too; otherwise they would keep returning extensions from
            // the torn-down plug-in set.
            DevExpress.CodeRush.StructuralParser.ParserServices.UnregisterLanguageService();
            _LanguageServiceTable = null;
            _BraceSettings = null;

            _LastLanguageExtension = null;
            _LastLanguageExtensionFromFileExt = null;
            _ActiveExtension = null;
        }

        protected internal override string Name
        {
            get { return "Language"; }
        }

        #region Private methods

        private void ehDocumentLanguageChangeHandler(DocumentLanguageChangedEventArgs ea)
        {
            ChangeServiceLanguage(ea.NewLanguage, true);
        }

        private void ehDocumentOpened(DocumentEventArgs ea)
        {
            ChangeServiceLanguage(ea.Document.Language, ea.Document.Name, true);
        }

        /// <summary>
        /// Caret-driven switching runs only when the document's language hosts nested languages,
        /// for example script blocks inside markup.
        /// </summary>
        private void ehCaretMoved(CaretMovedEventArgs ea)
        {
            if (ea.NewPosition == null)
                return;
            if (!SupportsNestedLanguages())
                return;
            ChangeServiceLanguage(ea.NewPosition.SourcePoint);
        }

        private void ehCommandExecuted(CommandExecutedEventArgs ea)
        {
            if (ea == null || string.IsNullOrEmpty(ea.CommandName))
                return;

            // Reloads brace settings after the Options dialog closes, since the user may have
            // changed them there. The comparison is case-sensitive and ordinal-like, so the
            // command name must match exactly.
            if (string.Compare(ea.CommandName, "Tools.Options", false) == 0)
                _BraceSettings = GetBraceSettingsFromVS();
        }

        #region Language editor services
        /// <summary>
        /// Maps each subkey name under the application's Languages\Language Services registry key
        /// to the GUID in its default value. Subkeys with an empty default, or a value that is not
        /// a valid GUID, are skipped silently. If the root key is missing, OpenSubKey returns null
        /// and the loop throws.
        /// </summary>
        private static Dictionary<string, Guid> CreateLanguageServiceTable()
        {
            Dictionary<string, Guid> result = new Dictionary<string, Guid>();

            string registryRoot = CodeRush.ApplicationObject.RegistryRoot;
            string languageServicesKey = System.IO.Path.Combine(registryRoot, "Languages\\Language Services");
            using (Microsoft.Win32.RegistryKey languageServiceRootKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(languageServicesKey, false))
            {
                foreach (string subKeyName in languageServiceRootKey.GetSubKeyNames())
                {
                    using (Microsoft.Win32.RegistryKey languageSubKey = languageServiceRootKey.OpenSubKey(subKeyName, false))
                    {
                        string languageKey = (string)languageSubKey.GetValue(string.Empty, string.Empty);
                        if (!string.IsNullOrEmpty(languageKey))
                        {
                            try
                            {
                                // Add throws on a duplicate key as well as on a bad GUID; either
                                // way the catch drops that entry and keeps the first one.
                                result.Add(subKeyName, new Guid(languageKey));
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Reads Count and then Item0..Item{Count-1}. The default for Count is the list's count,
        /// which is 0 because the list was just created, so a missing section yields an empty list.
        /// </summary>
        private void LoadAllKnownLanguages()
        {
            _AllKnownLanguages = new ArrayList();
            using (DecoupledStorage decoupledStorage = CodeRush.Options.GetStorage(STR_Core, STR_KnownLanguages))
            {
                int count = decoupledStorage.ReadInt32(STR_KnownLanguagesSection, STR_Count, _AllKnownLanguages.Count);
                for (int index = 0; index < count; index++)
                {
                    string name = decoupledStorage.ReadString(STR_KnownLanguagesSection, STR_Item + index.ToString());
                    if (name != string.Empty) //? Should always be non-empty, but better safe than sorry.
                        _AllKnownLanguages.Add(name);
                }
            }
        }

        /// <summary>
        /// Rewrites the whole list. Count is written first, so fewer items than before leaves stale
        /// ItemN entries past Count, which the reader ignores.
        /// </summary>
        private void SaveAllKnownLanguages()
        {
            using (DecoupledStorage decoupledStorage = CodeRush.Options.GetStorage(STR_Core, STR_KnownLanguages))
            {
                decoupledStorage.WriteInt32(STR_KnownLanguagesSection, STR_Count, _AllKnownLanguages.Count);
                for (int index = 0; index < _AllKnownLanguages.Count; index++)
                    decoupledStorage.WriteString(STR_KnownLanguagesSection, STR_Item + index.ToString(), (string)_AllKnownLanguages[index]);
            }
        }

        /// <summary>
        /// Adds the ID only if it is new, then re-sorts and saves the list at once. This means a
        /// save happens at most once per distinct language ID.
        /// </summary>
        private void StoreNewLanguage(string languageID)
        {
            if (_AllKnownLanguages.IndexOf(languageID) < 0)
            {
                _AllKnownLanguages.Add(languageID);
                _AllKnownLanguages.Sort();
                SaveAllKnownLanguages();
            }
        }

        /// <summary>
        /// Returns the parser's Language value for every ParserLanguageID name that resolves to a
        /// parser. Enum names are used as language IDs, so names that match no extension are simply
        /// skipped.
        /// </summary>
        public string[] GetSupportedLanguages()
        {
            List<string> result = new List<string>();
            Array ids = Enum.GetValues(typeof(ParserLanguageID));
            foreach (ParserLanguageID id in ids)
            {
                ParserBase parser = GetParserFromLanguageID(id.ToString());
                if (parser != null)
                    result.Add(parser.Language);
            }
            return result.ToArray();

        }

        /// <summary>
        /// Returns true only the first time a document language is seen, so each unsupported
        /// language produces a single warning per session. The bad-language set is never cleared.
        /// </summary>
        private bool NeedToLogBadParserMessage(TextDocument doc)
        {
            if (doc == null)
                return false;

            if (_BadLanguages == null)
                _BadLanguages = new StringCollection();
            if (_BadLanguages.Contains(doc.Language))
                return false;

            _BadLanguages.Add(doc.Language);
            return true;
        }

        private void LogBadParserMessage(TextDocument doc)
        {
            if (!NeedToLogBadParserMessage(doc))
                return;
            Log.SendWarning("Can't parse {0} because there is no parser for {1}", System.IO.Path.GetFileName(doc.FullName), doc.Language);
        }

        private void LogBadParserMessage(TextDocument doc, SourceRange range)
        {
            if (!NeedToLogBadParserMessage(doc))
                return;
            Log.SendWarning("Can't parse {0} range of {1} because there is no parser for {2}", 
                range.ToString(), System.IO.Path.GetFileName(doc.FullName), doc.Language);
        }

        private ProjectElement LoadMiscProject(EnvDTE.Project project)
        {
            if (project == null)
                return null;

            ProjectLoaderBase projectLoader = new ProjectLoaderBase();
            return projectLoader.LoadProject(project);
        }

        /// <summary>
        /// Extensions hand out their parser through a ref parameter; if the extension supplies
        /// none, the result stays null.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.ParserBase GetParserFromExtension(LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            DevExpress.CodeRush.StructuralParser.ParserBase parser = null;
            extension.OnGetParser(ref parser);

            return parser;
        }

        private BraceSettings GetBraceSettingsFromVS()
        {
            DTE applicationObject = CodeRush.ApplicationObject;
            VSSettingsServices vsSettingsService = CodeRush.VSSettings;
            if (applicationObject == null || vsSettingsService == null)
                return null;

            return new BraceSettings(vsSettingsService.VisualStudioVersion, applicationObject);
        }

        #endregion

        /// <summary>
        /// The order matters here: the active extension must be set by the caller before this runs,
        /// because ActiveParser is derived from it. The change event fires last, after the language
        /// has been stored.
        /// </summary>
        internal void SetActiveLanguage(String languageID, bool changeDocumentLanguage)
        {
            bool activeLanguageChanged = false;

            // The change flag is computed before _Active is overwritten; setting the same ID again
            // updates state but raises no event.
            if (_Active != languageID)
                activeLanguageChanged = true;

            _Active = languageID;
            if (changeDocumentLanguage)
                _DocumentLanguageID = _Active;

            if (_ActiveExtension != null)
                Log.SendMsg(ImageTypeClass.Note, "Active language extension changed to {0}", _ActiveExtension.LanguageID);

            if (_ActiveExtension != null)
                DevExpress.CodeRush.StructuralParser.Parser.ActiveParser = GetParserFromLanguageID(_ActiveExtension.LanguageID);

            StoreNewLanguage(languageID);

            if (activeLanguageChanged == true)
                EventNexus.OnActiveLanguageChanged();
        }

        #region Language checks

        /// <summary>
        /// The ".js" test uses Contains, not EndsWith, so a name like "a.json" also matches.
        /// </summary>
        internal bool IsJavaScriptDocument(string languageID, string documentName)
        {
            if (string.IsNullOrEmpty(languageID) || string.IsNullOrEmpty(documentName))
                return false;
            return languageID == STR_HTML && documentName.Contains(STR_JavaScriptFileExtension);
        }

        /// <summary>
        /// documentName is only null-checked here; any JScript document qualifies whatever its name
        /// is.
        /// </summary>
        internal bool IsJScriptDocument(string languageID, string documentName)
        {
            if (string.IsNullOrEmpty(languageID) || string.IsNullOrEmpty(documentName))
                return false;
            return languageID == STR_JScript;
        }

        internal LanguageExtensionBase GetJavaScriptLanguageExtension()
        {
            return GetLanguageExtensionFromFileExt(STR_JavaScriptFileExtension);
        }

		/// <summary>
		/// Static so it can be called without a service instance. The ".dxview" suffix is tested
		/// before the language, so such files count as HTML even when languageID is empty.
		/// </summary>
		internal static bool IsHtmlDocument(string languageID, string documentName)
		{
			if(string.IsNullOrEmpty(documentName))
				return false;
			if (documentName.EndsWith(".dxview"))
				return true;
			if (string.IsNullOrEmpty(languageID))
				return false;
			if (languageID == STR_HTMLX)
				return true;
			// A JavaScript-language document whose name contains "localhost" and ends in ".txt" is
			// also treated as HTML.
			return languageID == STR_JavaScript && documentName.Contains("localhost") && documentName.EndsWith(".txt");
		}

        /// <summary>
        /// Returns true only for VS2005 and earlier, and only for Plain Text or XML documents with
        /// a ".xaml" suffix. EndsWith is case-sensitive here.
        /// </summary>
        internal bool IsXAMLDocument(string languageID, string documentName)
        {
            if (string.IsNullOrEmpty(languageID) || string.IsNullOrEmpty(documentName))
                return false;
            if (CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2005))
                return false;
            return (languageID == STR_PlainText || languageID == STR_XML) && documentName.EndsWith(STR_XAMLFileExtension);
        }

        internal LanguageExtensionBase GetXAMLLanguageExtension()
        {
            return GetLanguageExtensionFromFileExt(STR_XAMLFileExtension);
        }

        internal bool IsIDLDocument(string languageID, string documentName)
        {
            if (string.IsNullOrEmpty(languageID) || string.IsNullOrEmpty(documentName))
                return false;

            // Lower-cases the name so ".IDL" matches as well. The language ID comparison stays
            // case-sensitive.
            documentName = documentName.ToLower();
            return languageID == "C/C++" && documentName.EndsWith(STR_IDLFileExtension);
        }
        #endregion

        #region Active language change

        internal void ChangeServiceLanguage(string languageID, string documentName, bool changeDocumentLanguage)
        {
            if (string.IsNullOrEmpty(languageID))
                return;
            languageID = MapDocumentLanguage(languageID, documentName);
            ChangeServiceLanguage(languageID, changeDocumentLanguage);
        }

        /// <summary>
        /// When the extension reports that no nested-language switch is needed, the service falls
        /// back to the document's own language, so leaving an embedded block restores it.
        /// CodeRush.Documents.Active is assumed to be non-null here.
        /// </summary>
        internal void ChangeServiceLanguage(SourcePoint caret)
        {
            LanguageElement activeElement = CodeRush.Source.Active;
            if (NeedChangeLanguage(activeElement, caret) == false)
            {
                string documentLanguage = CodeRush.Documents.Active.Language;
                if (documentLanguage != this.Active)
                    ChangeServiceLanguage(documentLanguage, false);
                return;
            }
            string activeLanguageID = GetActiveLanguageID(activeElement, caret);
            if (!CodeRush.StrUtil.IsNullOrEmpty(activeLanguageID) && activeLanguageID != this.Active)
                ChangeServiceLanguage(activeLanguageID, false);
        }

        /// <summary>
        /// Null or empty IDs are ignored, which leaves the current language untouched rather than
        /// clearing it.
        /// </summary>
        internal void ChangeServiceLanguage(string languageID, bool changeDocumentLanguage)
        {
            if (languageID == null || languageID.Length == 0)
            {
                return;
            }

            // The extension is resolved before SetActiveLanguage because that method reads
            // _ActiveExtension to pick the parser.
            _ActiveExtension = GetLanguageExtension(languageID);
            SetActiveLanguage(languageID, changeDocumentLanguage);
        }

        /// <summary>
        /// Checks run in priority order: JavaScript/JScript, then HTML, then XAML, then IDL; the
        /// first match wins. XAML falls through unchanged when no ".xaml" extension is registered.
        /// </summary>
        internal string MapDocumentLanguage(string languageID, string documentName)
        {
			if(IsJavaScriptDocument(languageID, documentName) || IsJScriptDocument(languageID, documentName))
            {
				var extension = GetJavaScriptLanguageExtension();
				if(extension != null)
					return extension.LanguageID;
				return STR_JavaScript;
            }
            if (IsHtmlDocument(languageID, documentName))
                return STR_HTML;
            if (IsXAMLDocument(languageID, documentName))
            {
                LanguageExtensionBase extension = GetXAMLLanguageExtension();
                if (extension != null)
                    return extension.LanguageID;
            }
            if (IsIDLDocument(languageID, documentName))
                return "IDL";
            return languageID;
        }

        /// <summary>
        /// Redirects an extension lookup to the JavaScript extension while the document's language
        /// is HTML or JScript and the active document qualifies as JavaScript, whatever languageID
        /// is passed. Returns null when no redirect applies.
        /// </summary>
        internal LanguageExtensionBase MapLanguageExtension(string languageID)
        {
            if (_DocumentLanguageID == STR_HTML)
            {
                Document document = CodeRush.Documents.Active;
                if (document != null && IsJavaScriptDocument(document.Language, document.Name))
                    return GetJavaScriptLanguageExtension();
            }
            if (_DocumentLanguageID == STR_JScript)
            {
                Document document = CodeRush.Documents.Active;
                if (document != null && IsJScriptDocument(document.Language, document.Name))
                    return GetJavaScriptLanguageExtension();
            }
            return null;
        }
        #endregion

        #region Language extensions
        /// <summary>
        /// Builds a new array on every call. Plug-ins registered under "Language" that do not
        /// derive from LanguageExtensionBase are logged and left out.
        /// </summary>
        internal LanguageExtensionBase[] Extensions
        {
            get
            {
                PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions["Language"];
                if (plugInExtensions == null)
                    return new LanguageExtensionBase[0];
                ArrayList languageExtensions = new ArrayList();
                for (int i = 0; i < plugInExtensions.Length; i++)
                {
                    PlugInExtension extension = plugInExtensions[i];
                    if (extension == null)
                        continue;
                    if (!(extension is LanguageExtensionBase))
                        Log.Send("PlugInExtension {0} is not derived from LanguageExtensionBase.", extension.DisplayName);
                    else
                        languageExtensions.Add(extension);
                }
                return (LanguageExtensionBase[])languageExtensions.ToArray(typeof(LanguageExtensionBase));
            }
        }
        #endregion

        #region GetLanguageServiceId
        internal Guid GetLanguageServiceId(string languageName)
        {
            Guid result;
            // Reading Value builds the registry table on first use. Calling this after
            // FinalizeService throws, because the Lazy field is null then.
            if (_LanguageServiceTable.Value.TryGetValue(languageName, out result))
                return result;
            return Guid.Empty;
        }
        #endregion

        /// <summary>
        /// Provides hints about current caret position. 
        /// </summary>
        /// <returns>
        /// One of values of <see cref="CaretLocation"/> enumeration which may have:
        /// <see cref="CaretLocation.Unknown"/> - if it is impossible to get detailed information about current caret position;
        /// <see cref="CaretLocation.InDocComment"/> - positioned inside document comment;
        /// <see cref="CaretLocation.InSingleLineComment"/> - positioned inside single line comment;
        /// <see cref="CaretLocation.InEmbeddedComment1"/> - positioned inside multiline comments '/* ... */';
        /// <see cref="CaretLocation.InEmbeddedComment2"/> - positioned inside embedded comments '(* ... *)' ;
        /// <see cref="CaretLocation.InStringQuotes"/> - positioned inside string in double quotes '"...."';
        /// <see cref="CaretLocation.InCharQuotes"/> - positioned inside string in single quotes '....';
        /// <see cref="CaretLocation.InMethod"/> - positioned inside method code;
        /// <see cref="CaretLocation.InClass"/> - positioned inside code and not inside method code.
        /// </returns>
        public CaretLocation GetCaretLocation()
        {
            // The extension's answer takes priority; the source-tree checks are used only when the
            // extension is missing or reports Unknown.
            CaretLocation location = CaretLocation.Unknown;
            if (this.ActiveExtension != null)
            {
                string beforeString;
                string afterString;
                CodeRush.Caret.GetSurroundingText(out beforeString, out afterString);
                location = this.ActiveExtension.OnGetCaretLocation(beforeString, afterString, CodeRush.Source.Active);
            }
            if (location == CaretLocation.Unknown) // get default data
            {
                if (CodeRush.Source.InsideMethodOrPropertyAccessor)
                    location = CaretLocation.InMethod;
                else if (CodeRush.Source.InsideClassInterfaceOrStruct)
                    location = CaretLocation.InClass;
            }
            return location;
        }
        /// <summary>
        /// Checks if current caret location is in some kind of comments.
        /// </summary>
        public bool IsComment(CaretLocation location)
        {
            // A region declaration counts as a comment here.
            return location == CaretLocation.InDocComment ||
                location == CaretLocation.InSingleLineComment ||
                location == CaretLocation.InEmbeddedComment1 ||
                location == CaretLocation.InEmbeddedComment2 ||
                location == CaretLocation.InRegionDeclaration;
        }
        /// <summary>
        /// Checks if current caret location is in some kind of strings.
        /// </summary>
        public bool IsString(CaretLocation location)
        {
            return location == CaretLocation.InCharQuotes ||
                location == CaretLocation.InStringQuotes;
        }
        /// <summary>
        /// Checks if current caret location is in code section.
        /// </summary>
        public bool IsCode(CaretLocation location)
        {
            return location == CaretLocation.InClass ||
                location == CaretLocation.InMethod;
        }

        /// <summary>
        /// Provides the hooks into links - for details see the CodeRush SDK for 2006 Service Provider Guide
        /// </summary>
        /// <returns>ITypeLinkClient object - for details see the CodeRush SDK for 2006 Service Provider Guide</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ITypeLinkClient GetTypeLinkClient()
        {            
            var extension = ActiveExtension;
            if (null == extension)
                return new DefaultTypeLinkClient();
            return extension.GetTypeLinkClient();
        }

        public ITagLinkClient GetTagLinkClient()
        {
            var extension = ActiveExtension;
            if (null == extension)
                return new DefaultTagLinkClient();
            return extension.GetTagLinkClient();
        }

        /// <summary>
        /// Provides the hooks into links - for details see the CodeRush SDK for 2006 Service Provider Guide
        /// </summary>
        /// <returns>ITextLinkClient object - for details see the CodeRush SDK for 2006 Service Provider Guide</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ITextLinkClient GetTextLinkClient()
        {
            var extension = ActiveExtension;
            if (null == extension)
                return new DefaultTextLinkClient();
            return extension.GetTextLinkClient();
        }

        /// <summary>
        /// Provides the hooks into links - for details see the CodeRush SDK for 2006 Service Provider Guide
        /// </summary>
        /// <returns>ILinkClient object - for details see the CodeRush SDK for 2006 Service Provider Guide</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ILinkClient GetLinkClient()
        {
            var extension = ActiveExtension;
            if (null == extension)
                return new DefaultLinkClient();
            return extension.GetLinkClient();
        }

        #region Trailing identifier checks
        /// <summary>
        /// Returns true if testChar is valid for use as a trailing character in an identifier.
        /// </summary>
        /// <param name="testChar">The character to test.</param>
        /// <returns>true if testChar is valid for use as a trailing character in an identifier.</returns>
        public bool IsTrailingIdentifierChar(char testChar)
        {
            return IsLeadingIdentifierChar(testChar) || char.IsDigit(testChar);
        }

        /// <summary>
        /// Returns true if testChar is valid for use as a leading character in an identifier.
        /// </summary>
        /// <param name="testChar">The character to test.</param>
        /// <returns>true if testChar is valid for use as a leading character in an identifier.</returns>
        public bool IsLeadingIdentifierChar(char testChar)
        {
            // Letters and underscore only; digits are allowed only in trailing position, so "2a"
            // is rejected and "a2" accepted.
            return char.IsLetter(testChar) || (testChar == '_');
        }

        /// <summary>
        /// Returns true if the characters of testIdentifier allow it to be used as an identifier in this language
        /// Does not check for presence of keywords or preprocessor logic masquerading as identifiers: use with caution.
        /// </summary>
        /// <param name="testIdentifier">The identifier to test.</param>
        /// <returns>true if the characters of testIdentifier allow it to be used as an identifier in this language
        /// Does not check for presence of keywords or preprocessor logic masquerading as identifiers: use with caution.
        /// </returns>
        public bool IsSimpleIdentifier(string testIdentifier)
        {
            if (testIdentifier == null)
                return false;
            testIdentifier = testIdentifier.Trim();
            if (testIdentifier.Length == 0)
                return false;

            // Read once, because the property re-queries the active extension on every access.
            string memberAccessOperator = MemberAccessOperator;
            bool firstTime = true;
            for (int i = 0; i < testIdentifier.Length; i++)
            {
                if (firstTime)
                {
                    if (!IsLeadingIdentifierChar(testIdentifier[i]))
                        return false;
                    firstTime = false;
                }
                else if (IsTrailingIdentifierChar(testIdentifier[i]))
                    continue;
                if (!IsLeadingIdentifierChar(testIdentifier[i])) // If it's not a leading or trailing character...
                {
                    if ((memberAccessOperator.Length > 0) && (testIdentifier[i] == memberAccessOperator[0]))
                        firstTime = true; // This is the member access operator - next char must be a  leading character.
                    else
                        return false;
                }
            }

            // Ending while a new segment is still expected means the name ended on the operator.
            if (firstTime)
                return false; // Were done with the string and expecting to continue...
            return true;
        }
        #endregion

        #region Keyword checks

        /// <summary>
        /// Determines if the specified word is a keyword in the active language.
        /// </summary>
        /// <param name="s">The string to check for keyword.</param>
        /// <returns>true if s is a keyword, false if not</returns>
        public bool IsKeyword(string s)
        {
            bool isKeyword = false;
            if (_ActiveExtension != null)
                if (_ActiveExtension.SupportsCheckKeyword)
                    _ActiveExtension.OnCheckKeyword(s, ref isKeyword);
            return isKeyword;
        }

        public bool IsKeywordElement(IElement element)
        {
            bool isKeyword = false;
            if (_ActiveExtension != null)
                if (_ActiveExtension.SupportsCheckKeywordElement)
                    _ActiveExtension.OnCheckKeywordElement(element, ref isKeyword);
            return isKeyword;
        }

        private string EscapeIdentifier(string s)
        {
            if (_ActiveExtension != null)
                _ActiveExtension.OnEscapeIdentifier(ref s);
            return s;
        }
        #endregion

        #region Number checks

        /// <summary>
        /// Determines if the specified string represents a number in the active language.
        /// </summary>
        /// <param name="s">The string to check for.</param>
        /// <returns>true if s represents an number</returns>
        public bool IsNumber(string s)
        {
            bool isNumber = false;
            if (_ActiveExtension != null)
                if (_ActiveExtension.SupportsCheckNumber)
                    _ActiveExtension.OnCheckNumber(s, ref isNumber);
            return isNumber;
        }
        #endregion

        #region Base/Super/Parent Instance checks
        /// <summary>
        /// These overloads pass the active language ID through GetLanguageExtension, so JavaScript
        /// mapping applies. The comparison ignores case when the language is not case-sensitive; an
        /// empty keyword never matches.
        /// </summary>
        public bool IsBaseInstanceKeyword(string str)
        {
            return IsBaseInstanceKeyword(this.Active, str);
        }

        public bool IsBaseInstanceKeyword(string language, string str)
        {
            LanguageExtensionBase extensionBase = GetLanguageExtension(language);
            return IsBaseInstanceKeyword(extensionBase, str);
        }

        public bool IsBaseInstanceKeyword(LanguageExtensionBase language, string str)
        {
            if (str == null || str.Length == 0)
                return false;
            if (language == null)
                return false;
            string val = language.BaseInstanceKeyword;
            if (val == null || val.Length == 0)
                return false;
            return (string.Compare(val, str, !language.IsCaseSensitive) == 0);
        }
        #endregion

        #region Class instance checks
        public bool IsClassInstanceKeyword(string str)
        {
            return IsClassInstanceKeyword(this.Active, str);
        }

        public bool IsClassInstanceKeyword(string language, string str)
        {
            LanguageExtensionBase extensionBase = GetLanguageExtension(language);
            return IsClassInstanceKeyword(extensionBase, str);
        }

        public bool IsClassInstanceKeyword(LanguageExtensionBase language, string str)
        {
            if (str == null || str.Length == 0)
                return false;
            if (language == null)
                return false;
            string val = language.ClassInstanceKeyword;
            if (val == null || val.Length == 0)
                return false;
            return (string.Compare(val, str, !language.IsCaseSensitive) == 0);
        }
        #endregion

        #region Active language
        /// <summary>
        /// Returns name of the current language. Depending on project viem, returns "CSharp" or "Basic"
        /// </summary>
        public string Active
        {
            get { return _Active; }
        }

        /// <summary>
        /// Returns true if the active language is CSharp.
        /// </summary>
        public bool IsCSharp
        {
            get { return IsCSharpLanguage(_Active); }
        }

        /// <summary>
        /// Returns true if the active language is Basic.
        /// </summary>
        public bool IsBasic
        {
            get { return IsBasicLanguage(_Active); }
        }
        /// <summary>
        /// Returns true if the active language is JavaScript.
        /// </summary>
        public bool IsJavaScript
        {
            get { return IsJavaScriptLanguage(_Active); }
        }

        /// <summary>
        /// Returns true if the active language is C / C++.
        /// </summary>
        public bool IsCPlusPlus
        {
            get { return IsCPlusPlusLanguage(_Active); }
        }

        /// <summary>
        /// Returns true if the active language is Css
        /// </summary>
        public bool IsCSS
        {
            get { return IsCssLanguage(_Active); }
        }

        public bool IsNativeCPlusPlus
        {
            get { return IsNativeCPlusPlusProject(); }
        }

        /// <summary>
        /// Returns true if the active language is HTML/XML, HTML or XML.
        /// </summary>
        public bool IsHTML_XML
        {
            // Before VS2005 only the exact "HTML/XML" ID counts; later versions also accept "HTML"
            // and "XML".
            get
            {
                if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2005))
                    return IsHTML_XMLLanguage(_Active);
                else
                    return IsHtmlOrXml;
            }
        }

        /// <summary>
        /// Returns true if the active language is XML
        /// </summary>
        public bool IsXML
        {
            get { return IsXMLLanguage(_Active); }
        }

        /// <summary>
        /// Returns true if the active language is XAML
        /// </summary>
        public bool IsXAML
        {
            get { return IsXAMLLanguage(_Active); }
        }

        /// <summary>
        /// Returns true if the active language is HTML.
        /// </summary>
        public bool IsHtml
        {
            get { return IsHtmlLanguage(_Active); }
        }

        /// <summary>
        /// Returns true if the active language is HTML/XML, HTML or XML.
        /// </summary>
        public bool IsHtmlOrXml
        {
            get { return IsHtmlOrXmlLanguage(_Active); }
        }

        /// <summary>
        /// Returns true if the active document is a Razor view
        /// </summary>
        public bool IsRazorView
        {
            get
            {
                var file = CodeRush.Source.ActiveFileNodeWithoutParse as SourceFile;
                return file != null && SourceModelUtils.IsRazorFile(file);
            }

        }

        /// <summary>
        /// Returns true if the active language is Plain Text and false for other languages.
        /// </summary>
        public bool IsPlainText
        {
            get { return IsPlainTextLanguage(_Active); }
        }

        public bool IsVisualJSharp
        {
            get { return IsVisualJSharpLanguage(_Active); }
        }

        public ArrayList AllKnownLanguages
        {
            get { return _AllKnownLanguages; }
        }

        public string ClassInstanceKeyword
        {
            get
            {
                if (_ActiveExtension != null)
                    return _ActiveExtension.ClassInstanceKeyword;
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Returns early when the language is unchanged, so no event fires. The old language is
        /// captured before the set so the event carries the real transition.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ActivateLanguage(string aLanguage)
        {
            if (aLanguage == CodeRush.Documents.ActiveLanguage)
                return;
            string oldLanguage = CodeRush.Documents.ActiveLanguage;
            CodeRush.Documents.SetActiveLanguage(aLanguage);

            _DocumentLanguageChangedArgs.SetValues(oldLanguage, aLanguage);
            EventNexus.OnDocumentLanguageChanged(_DocumentLanguageChangedArgs);
        }

        /// <summary>
        /// Returns the member access operator for the active language.
        /// </summary>
        public string MemberAccessOperator
        {
            get
            {
                if (_ActiveExtension == null || _ActiveExtension.MemberAccessOperator == null)
                    return string.Empty;

                return _ActiveExtension.MemberAccessOperator;
            }
        }
        /// <summary>
        /// Returns the new line operator for the active language.
        /// </summary>
        public string LineContinuationCharacter
        {
            get
            {
                if (_ActiveExtension == null || _ActiveExtension.LineContinuationCharacter == null)
                    return string.Empty;

                return _ActiveExtension.LineContinuationCharacter;
            }
        }

        /// <summary>
        /// Returns the pointer access operator for the active language.
        /// </summary>
        public string PointerAccessOperator
        {
            get
            {
                if (_ActiveExtension == null || _ActiveExtension.PointerAccessOperator == null)
                    return string.Empty;

                return _ActiveExtension.PointerAccessOperator;
            }
        }

        /// <summary>
        /// Determines if the language interleaves member visibility sections.
        /// </summary>
        public bool SupportsVisibilitySections
        {
            // Both accessors test TypeAccessOperator, not the visibility flag: an extension
            // without a type access operator always reports false, and the setter forces its flag
            // off.
            get
            {
                if (_ActiveExtension == null || _ActiveExtension.TypeAccessOperator == null)
                    return false;

                return _ActiveExtension.SupportsVisibilitySections;
            }
            set
            {
                if (_ActiveExtension == null || _ActiveExtension.TypeAccessOperator == null)
                {
                    if (_ActiveExtension != null)
                        _ActiveExtension.SupportsVisibilitySections = false;
                    return;
                }
                _ActiveExtension.SupportsVisibilitySections = value;
            }
        }


        /// <summary>
        /// Returns the Type operator (such as "." or "::") for the active language.
        /// </summary>
        public string TypeAccessOperator
        {
            get
            {
                return GetTypeAccessOperator(_ActiveExtension);
            }
        }

        /// <summary>
        /// Returns a list of file extensions for the active language.
        /// </summary>
        public string SupportedFileExtensions
        {
            get
            {
                if (_ActiveExtension == null)
                    return string.Empty;

                return _ActiveExtension.SupportedFileExtensions;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the language supports &lt;condition> ? &lt;true-expr> : &lt;false-expr> statements.
        /// </summary>
        /// <value>
        /// <c>true</c> if language supports ">condition> ? &lt;true-expr> : &lt;false-expr>" statements; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsTernaryExpressions
        {
            get
            {
                if (_ActiveExtension == null)
                    return false;

                return _ActiveExtension.SupportsTernaryExpressions;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the language supports With ... End With style block statements.
        /// </summary>
        /// <value>
        /// <c>true</c> if language supports With ... End With style block statements; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsWithStatement
        {
            get
            {
                if (_ActiveExtension == null)
                    return false;

                return _ActiveExtension.SupportsWithStatement;
            }
        }
        /// <summary>
        /// Gets a value indicating whether the language supports constant declarations.
        /// </summary>
        /// <value>
        /// <c>true</c> if language supports constant declarations; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsConstantDeclarations
        {
            get
            {
                if (_ActiveExtension == null)
                    return false;

                return _ActiveExtension.SupportsConstantDeclarations;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the language supports CLR settings.
        /// </summary>
        /// <value>
        /// <c>true</c> if language supports CLR settings; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsCLRSettings
        {
            get
            {
                if (_ActiveExtension == null)
                    return false;

                return _ActiveExtension.SupportsCLRSettings;
            }
        }

        /// <summary>
        /// The file extension of the element's file takes priority over the given language ID, so a
        /// file's own language wins. The ID is used only when the file has no SourceFile or its
        /// extension is unknown.
        /// </summary>
        private LanguageExtensionBase GetLanguageExtension(IElement element, string language)
        {
            LanguageExtensionBase extension = null;
            if (element == null)
                return null;

            SourceFile sourceFileNode = element.FirstFile as SourceFile;
            if (sourceFileNode != null)
                extension = GetLanguageExtensionFromFileExt(System.IO.Path.GetExtension(sourceFileNode.Name));

            if (extension == null)
                extension = GetLanguageExtension(language);

            return extension;
        }

        public LanguageExtensionBase GetLanguageExtension(SourceFile fileNode)
        {
            if (fileNode == null || string.IsNullOrEmpty(fileNode.FilePath))
                return null;

            string fullName = fileNode.FilePath;
            string ext = System.IO.Path.GetExtension(fullName);
            return GetLanguageExtensionFromFileExt(ext);
        }

        public bool NeedChangeLanguage(LanguageElement activeElement)
        {
            return NeedChangeLanguage(activeElement, this.Active);
        }

        public bool NeedChangeLanguage(LanguageElement activeElement, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(activeElement, language);
            return NeedChangeLanguage(activeElement, extension);
        }

        /// <summary>
        /// Overloads without a caret pass SourcePoint.Empty. Extensions that do not answer the
        /// question never cause a switch.
        /// </summary>
        public bool NeedChangeLanguage(LanguageElement activeElement, LanguageExtensionBase extension)
        {
            if (extension != null && extension.SupportsNeedChangeLanguage)
            {
                bool result;
                extension.OnNeedChangeLanguage(activeElement, SourcePoint.Empty, out result);
                return result;
            }
            return false;
        }

        public bool NeedChangeLanguage(LanguageElement activeElement, SourcePoint caret)
        {
            return NeedChangeLanguage(activeElement, this.Active, caret);
        }

        public bool NeedChangeLanguage(LanguageElement activeElement, string language, SourcePoint caret)
        {
            LanguageExtensionBase extension = GetLanguageExtension(activeElement, language);
            return NeedChangeLanguage(activeElement, extension, caret);
        }

        public bool NeedChangeLanguage(LanguageElement activeElement, LanguageExtensionBase extension, SourcePoint caret)
        {
            if (extension != null && extension.SupportsNeedChangeLanguage)
            {
                bool result;
                extension.OnNeedChangeLanguage(activeElement, caret, out result);
                return result;
            }
            return false;
        }


        public string GetActiveLanguageID(IElement activeElement)
        {
            return GetActiveLanguageID(activeElement, this.Active);
        }

        public string GetActiveLanguageID(IElement activeElement, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(activeElement, language);
            return GetActiveLanguageID(activeElement, extension);
        }

        /// <summary>
        /// Falls back to the active language, not null, when the extension cannot report a
        /// language.
        /// </summary>
        public string GetActiveLanguageID(IElement activeElement, LanguageExtensionBase extension)
        {
            if (extension != null && extension.SupportsGetActiveLanguageID)
            {
                string result;
                extension.OnGetActiveLanguageID(activeElement, SourcePoint.Empty, out result);
                return result;
            }
            return this.Active;
        }

        public string GetActiveLanguageID(IElement activeElement, SourcePoint caret)
        {
            return GetActiveLanguageID(activeElement, this.Active, caret);
        }

        public string GetActiveLanguageID(IElement activeElement, string language, SourcePoint caret)
        {
            LanguageExtensionBase extension = GetLanguageExtension(activeElement, language);
            return GetActiveLanguageID(activeElement, extension, caret);
        }

        public string GetActiveLanguageID(IElement activeElement, LanguageExtensionBase extension, SourcePoint caret)
        {
            if (extension != null && extension.SupportsGetActiveLanguageID)
            {
                string result;
                extension.OnGetActiveLanguageID(activeElement, caret, out result);
                return result;
            }
            return this.Active;
        }


        /// <summary>
        /// Returns ID of language which is corresponding to target element
        /// </summary>
        /// <param name="element">Element, whose language is requested.</param>
        /// <returns>Returns ID of language</returns>
        public string GetLanguageID(IElement element)
        {
            if (element == null)
                return this.Active;
            
            SourceFile sourceFile = element as SourceFile;
            if (sourceFile == null)
                sourceFile = element.FirstFile as SourceFile;
            if (sourceFile == null)
                return this.Active;
            string fullName = sourceFile.FilePath;

            string ext = System.IO.Path.GetExtension(fullName);
            LanguageExtensionBase extension = GetLanguageExtensionFromFileExt(ext);
            if (extension == null)
                return this.Active;
            if (!extension.SupportsGetActiveLanguageID)
                return extension.LanguageID;
            string result;
            extension.OnGetActiveLanguageID(element, SourcePoint.Empty, out result);
            return result;
        }
        public string EscapeIdentifierIfNeeded(string identifier)
        {
            if (this.IsKeyword(identifier))
            {
                return this.EscapeIdentifier(identifier);
            }
            return identifier;
        }
        /// <summary>
        /// Unlike GetLanguageID, an unresolved file returns an empty string instead of the active
        /// language.
        /// </summary>
        public string GetFileLanguageID(SourceFile element)
        {
            if (element == null)
                return string.Empty;

            string fullName = element.FilePath;

            string ext = System.IO.Path.GetExtension(fullName);
            LanguageExtensionBase extension = GetLanguageExtensionFromFileExt(ext);
            if (extension == null)
                return string.Empty;
            if (!extension.SupportsGetActiveLanguageID)
                return extension.LanguageID;
            string result;
            extension.OnGetActiveLanguageID(element, SourcePoint.Empty, out result);
            return result;
        }

        /// <summary>
        /// Notifies CodeRush that languageId is included in the Solution. In case 
        /// the language service was disabled for this some language, now it will 
        /// be considered as active.
        /// </summary>
        /// <param name="languageId">The language id.</param>
        public void EnableLanguage(string languageId)
        {
            if (string.IsNullOrEmpty(languageId)) return;
            if (IsLanguageDisabled(languageId)) 
                _DisabledLanguages.Remove(languageId);
        }

        /// <summary>
        /// Notifies CodeRush that languageId should be disabled in the VS. Means, now it will not be analyzed
        /// and related actions will not be preformed for it.
        /// </summary>
        /// <remarks>
        /// This method is preferred to use as a pair to the <see cref="EnableLanguage"/>. If you need turn on/off 
        /// the language support, this is a proper pair. When you need something similar to exluding one/several files 
        /// specified with <c>path</c> for some <c>languageId</c> from being parsed and analyzed, the <see cref="SourceFile.Skipped"/>
        /// could be used. 
        /// </remarks>
        /// <param name="languageId">The language id to be disabled.</param>
        public void DisableLanguage(string languageId)
        {
            if (string.IsNullOrEmpty(languageId)) return;
            if (!IsLanguageDisabled(languageId))
                _DisabledLanguages.Add(languageId);
        }

        /// <summary>
        /// Notifies CodeRush that all languages previously <see cref="DisableLanguage">disabled</see> 
        /// should be enabled (the language service state should be reverted).
        /// </summary>
        public void EnableAllLanguages()
        {
            _DisabledLanguages.Clear();
        }

        /// <summary>
        /// Determines whether the specified languageId is disabled.
        /// </summary>
        /// <param name="languageId">The language id.</param>
        public bool IsLanguageDisabled(string languageId)
        {
            if (string.IsNullOrEmpty(languageId)) return false;
            return _DisabledLanguages.Contains(languageId);
        }

        #region ILanguageService Members

        /// <summary>
        /// A null array is stored as an empty one so readers never see null.
        /// </summary>
        void ILanguageService.RegisterParsers(ParserBase[] parsers)
        {
            if (parsers == null)
            {
                _RegisteredParsers = new ParserBase[0];
                return;
            }

            _RegisteredParsers = parsers;
        }

        /// <summary>
        /// Returns language ids for languages which are disabled in Solution
        /// </summary>
        public IEnumerable<string> DisabledLanguages
        {
            get
            {
                if (_DisabledLanguages == null)
                    _DisabledLanguages = new List<string>();
                return _DisabledLanguages;
            }
        }
        #endregion

        #region Nested Types
        delegate string PropertyValueEvenHandler(string value);
        #endregion

        #region Obsolete members
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use ImplementInterface instead.")]
        public void ImplementInteface(
            TypeDeclaration type
            , DevExpress.CodeRush.StructuralParser.Interface newInterface)
        {
            ImplementInterface(type, newInterface);
        }

        /// <summary>
        /// Gets a value indicating whether current caret position is within some code section.
        /// </summary>
        /// <value><b>true</b> if current caret position is inside a body of a method or event accessor; otherwise, <b>false</b>.</value>
        [Obsolete("Use CodeRush.Caret.InsideCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool InsideCode
        {
            get { return CodeRush.Caret.InsideCode; }
        }

        /// <summary>
        /// Gets a value indicating whether current caret is positioned within comment or directive region/endregion.
        /// </summary>
        /// <value>
        /// <b>true</b> if current caret is positioned within comment or directive region/endregion; otherwise, <b>false</b>.
        /// </value>
        [Obsolete("Use CodeRush.Caret.InsideComment")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool InsideComment
        {
            get { return CodeRush.Caret.InsideComment; }
        }

        /// <summary>
        /// Gets a value indicating whether current caret position is within string.
        /// </summary>
        /// <value><b>true</b> if current caret position is within string; otherwise, <b>false</b>.</value>
        [Obsolete("Use CodeRush.Caret.InsideString")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool InsideString
        {
            get { return CodeRush.Caret.InsideString; }
        }

        /// <summary>
        /// Gets information about the current position of the caret.
        /// </summary>
        /// <value>
        /// One of values of <see cref="CaretLocation"/> enumeration which may have:
        /// <see cref="CaretLocation.Unknown"/> - in this case use obsolete properties to get caret position like <see cref="InsideCode"/>,<see cref="InsideComment"/> ... ;
        /// <see cref="CaretLocation.InDocComment"/> - positioned inside document comment;
        /// <see cref="CaretLocation.InSingleLineComment"/> - positioned inside single line comment;
        /// <see cref="CaretLocation.InEmbeddedComment1"/> - positioned inside multiline comments '/* ... */';
        /// <see cref="CaretLocation.InEmbeddedComment2"/> - positioned inside embedded comments '(* ... *)' ;
        /// <see cref="CaretLocation.InStringQuotes"/> - positioned inside string in double quotes '"...."';
        /// <see cref="CaretLocation.InCharQuotes"/> - positioned inside string in single quotes '....';
        /// <see cref="CaretLocation.InMethod"/> - positioned code;
        /// <see cref="CaretLocation.InClass"/> - positioned inside declarations (fields, properties, methods, types).
        /// </value>
        [Obsolete("Use CodeRush.Caret.Location")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CaretLocation Location
        {
            get { return CodeRush.Caret.Location; }
        }

        [Obsolete("Use SupportsPrototypesAndImplementations instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsPrototypesAndImplementions()
        {
            return SupportsPrototypesAndImplementations();
        }

        [Obsolete("Use SupportsPrototypesAndImplementations instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsPrototypesAndImplementions(string language)
        {
            return SupportsPrototypesAndImplementations(language);
        }

        [Obsolete("Use SupportsPrototypesAndImplementations instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsPrototypesAndImplementions(LanguageExtensionBase language)
        {
            return SupportsPrototypesAndImplementations(language);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public BraceSettings LoadBraceSettings()
        {
            if (_BraceSettings == null)
                _BraceSettings = GetBraceSettingsFromVS();
            return _BraceSettings;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsPopulatingAnArrayWithInitialValues(IElement element)
        {
            if (element == null)
                return false;
            string languageId = GetLanguageID(element);
            if (string.IsNullOrEmpty(languageId))
                return false;
            LanguageExtensionBase languageExtension = GetLanguageExtension(languageId);
            if(languageExtension == null || !languageExtension.SupportsNeedPopulateArrayWithInitialValues)
                return false;
            bool result;
            languageExtension.OnNeedPopulateArrayWithInitialValues(out result);
            return result;
        }

        public bool IsKeyword(string s, string languageID)
        {
            bool isKeyword = false;
            var extension = GetLanguageExtension(languageID);
            if (extension != null && extension.SupportsCheckKeyword)
                extension.OnCheckKeyword(s, ref isKeyword);
            return isKeyword;
        }
        public bool IsInVisualBasic(IElement element)
        {
            string languageID = this.GetLanguageID(element);
            return this.IsBasicLanguage(languageID);
        }
        public bool IsInCPlusPlus(IElement element)
        {
            string languageID = this.GetLanguageID(element);
            return this.IsCPlusPlusLanguage(languageID);
        }
        public bool IsInCSharp(IElement element)
        {
            string languageID = this.GetLanguageID(element);
            return this.IsCSharpLanguage(languageID);
        }
        public bool IsInCSS(IElement element)
        {
            string languageID = this.GetLanguageID(element);
            return this.IsCssLanguage(languageID);
        }

        /// <summary>
        /// Maps parser enum values to the language IDs used elsewhere in this class. Note XmlParser
        /// maps to "HTML/XML" and JScriptParser to "JavaScript". Unlisted values fall back to the
        /// enum name.
        /// </summary>
        public string GetLanguageID(ParserLanguageID parserLanguageID)
        {
            switch (parserLanguageID)
            {
                case ParserLanguageID.CSharp: return "CSharp";
                case ParserLanguageID.VisualBasic: return "Basic";
                case ParserLanguageID.CPlusPlusParser: return "C/C++";
                case ParserLanguageID.HtmlParser: return STR_HTML;
                case ParserLanguageID.JScriptParser: return STR_JavaScript;
                case ParserLanguageID.XamlParser: return "XAML";
                case ParserLanguageID.XmlParser: return "HTML/XML";
                case ParserLanguageID.CssParser: return STR_CSS;
                case ParserLanguageID.None: return null;
                default: return parserLanguageID.ToString();
            }
        }

        #endregion
        #region Private methods

        private static LanguageExtensionBase FindLanguageExtension(PropertyValue propertyValue, bool matchPartialValue)
        {
            return (LanguageExtensionBase)CodeRush.PlugInExtensions.Find("Language", propertyValue, matchPartialValue);
        }

        /// <summary>
        /// Looks up the cache first. On a miss it queries the plug-in registry and stores the
        /// result. A miss is cached as NullExtension only once CodeRush has fully loaded; this way,
        /// extensions that load late are still found on a later lookup.
        /// </summary>
        private static LanguageExtensionBase GetLanguageExtensionFromHashtable(Hashtable table, string key,
            string propName, string propValue, PropertyValueEvenHandler valueFunction, bool matchPartialValue)
        {
            if (table == null)
                return null;
            if (key == null || key.Length == 0)
                return null;
            object value = table[key];
            if (value == NullExtension)
                return null;
            if (value != null)
                return (LanguageExtensionBase)value;

            if (valueFunction != null)
                propValue = valueFunction(propValue);

            PropertyValue propertyValue = new PropertyValue(propName, propValue);
            LanguageExtensionBase extension = FindLanguageExtension(propertyValue, matchPartialValue);
            // Add throws if another caller already filled the key. The exception is logged, and
            // the freshly found extension is still returned.
            try
            {
                if (extension == null)
                {
                    if (CodeRush.IsLoaded)
                        table.Add(key, NullExtension);
                }
                else
                    table.Add(key, extension);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            return extension;
        }

        /// <summary>
        /// Wraps the value in delimiters so a partial match against a ";"-separated extension list
        /// matches whole entries. For example, ".cs" becomes ";.cs;" and does not match ";.css;".
        /// </summary>
        private string AddSemicolons(string value)
        {
            if (value == null)
                value = string.Empty;
            return ";" + value + ";";
        }
        #endregion

        #region GetLanguageExtensionFromLanguageID
        /// <summary>
        /// Skips MapLanguageExtension. Callers that need the plug-in registered for the exact ID,
        /// such as case-sensitivity checks, use this.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public LanguageExtensionBase GetLanguageExtensionWithoutMapping(String languageID)
        {
            // This fast path runs without the lock. A null result is never served from the
            // one-entry cache; it goes to the hashtable, which may hold the NullExtension
            // sentinel.
            if(_LastLanguageID == languageID && _LastLanguageExtension != null)
                return _LastLanguageExtension;

            lock (GetExtensionLock)
            {
                if (_Extensions == null)
                    _Extensions = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
                LanguageExtensionBase result = GetLanguageExtensionFromHashtable(_Extensions, languageID, "languageid", languageID, null, false);

                _LastLanguageID = languageID;
                _LastLanguageExtension = result;

                return result;
            }
        }

        public LanguageExtensionBase GetLanguageExtension(string languageID)
        {
            if (string.IsNullOrEmpty(languageID))
                return null;
            var extension = MapLanguageExtension(languageID);
            if (extension != null)
                return extension;
            return GetLanguageExtensionWithoutMapping(languageID);
        }
        #endregion

        #region GetLanguageExtensionFromFileExtension
        /// <summary>
        /// Extension keys are used as given. The hashtable's case rules come from
        /// HashtableUtils.CreateHashtable(false). GetParserFromFileExt lower-cases its input before
        /// calling here.
        /// </summary>
        public LanguageExtensionBase GetLanguageExtensionFromFileExt(string fileExt)
        {
            if (fileExt == null || fileExt.Length == 0)
                return null;
            if (_LastFileExt == fileExt && _LastLanguageExtensionFromFileExt != null)
                return _LastLanguageExtensionFromFileExt;
 
            lock (GetExtensionLock)
            {
                if (_ExtensionsByFileExt == null)
                    _ExtensionsByFileExt = HashtableUtils.CreateHashtable(false);
                PropertyValueEvenHandler handler = AddSemicolons;
                LanguageExtensionBase result = GetLanguageExtensionFromHashtable(_ExtensionsByFileExt, fileExt,
                    "supported_file_extensions", fileExt, handler, true);

                _LastFileExt = fileExt;
                _LastLanguageExtensionFromFileExt = result;

                return result;
            }
        }
        #endregion

        #region GetLanguageExtensionFromDotNetLanguageType
        public LanguageExtensionBase GetLanguageExtensionFromDotNetLanguageType(
            DotNetLanguageType type)
        {
            // Returns null for Pascal and DC without a lookup; these two types are never resolved
            // to an extension.
            if (type == DotNetLanguageType.Pascal || type == DotNetLanguageType.DC)
                return null;

            lock (GetExtensionLock)
                return (LanguageExtensionBase)CodeRush.PlugInExtensions.Find("Language"
                    , new PropertyValue("dotnet_language_type", type.ToString()));
        }
        #endregion

        /// <summary>
        /// Returns the language ID for the specified file extension.
        /// </summary>
        public string GetLanguageID(string fileExt)
        {
            LanguageExtensionBase extension = GetLanguageExtensionFromFileExt(fileExt);
            if (extension == null)
                return string.Empty;
            return extension.LanguageID;
        }

        public string GetLanguageID(DotNetLanguageType type)
        {
            LanguageExtensionBase extension = GetLanguageExtensionFromDotNetLanguageType(type);
            if (extension == null)
                return string.Empty;
            return extension.LanguageID;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OverrideElementBuilder(ElementBuilder overrideBuilder) { _OverrideElementBuilder = overrideBuilder; }

        #region GetSimpleTypeName 
        public string GetSimpleTypeName(string fullName)
        {
            return GetSimpleTypeName(fullName, this.ActiveExtension);
        }

        public string GetSimpleTypeName(string fullName, string language)
        {
            return GetSimpleTypeName(fullName, language, false);
        }

        private LanguageExtensionBase GetLanguageExtension(string language, bool skipLanguageMapping)
        {
            LanguageExtensionBase extension = null;

            if (skipLanguageMapping)
            {
                extension = GetLanguageExtensionWithoutMapping(language);
            }
            else
            {
                extension = GetLanguageExtension(language);
            }

            return extension;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetSimpleTypeName(string fullName, string language, bool skipLanguageMapping)
        {
            return GetSimpleTypeName(fullName, GetLanguageExtension(language, skipLanguageMapping));
        }

        /// <summary>
        /// Strips everything up to the last type access operator, after the extension has had a
        /// chance to rewrite the name. For example, with "::", "A::B::C" becomes "C". Without
        /// extension support the operator is ".", so "System.String" becomes "String". A null
        /// extension returns the name unchanged.
        /// </summary>
        public string GetSimpleTypeName(string fullName, LanguageExtensionBase extension)
        {
            if (fullName == null || fullName.Length == 0)
                return string.Empty;
            if (extension == null)
                return fullName;
            string simpleName = fullName;
            string typeOp = ".";

            if ((extension != null) && extension.SupportsGetSimpleTypeName)
            {
                extension.OnGetSimpleTypeName(fullName, ref simpleName);
                if (simpleName == null)
                    simpleName = "";
                if (extension.TypeAccessOperator != null && extension.TypeAccessOperator != "")
                    typeOp = extension.TypeAccessOperator;
            }

            int t = simpleName.LastIndexOf(typeOp);
            if (t >= 0)
                simpleName = simpleName.Remove(0, t + typeOp.Length);
            return simpleName;
        }
        #endregion

        #region GetBinaryOperatorType
        public PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second)
        {
            return GetBinaryOperatorType(first, second, this.ActiveExtension);
        }

        public PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetBinaryOperatorType(first, second, extension);
        }

        /// <summary>
        /// Asks the extension to combine the two types; without support, uses the shared promotion
        /// rules. The result starts as Object, so an extension that leaves it untouched yields
        /// Object.
        /// </summary>
        public PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second, LanguageExtensionBase extension)
        {
            PrimitiveType result = PrimitiveType.Object;
            if (extension != null && extension.SupportsGetBinaryOperatorType)
                extension.OnGetBinaryOperatorType(first, second, ref result);
            else
                result = PrimitiveTypeUtils.PromoteTypes(first, second);
            return result;
        }
        #endregion

        #region GetBaseTypeName

        public string GetBaseTypeName(string fullName)
        {
            return GetBaseTypeName(fullName, this.ActiveExtension);
        }

        public string GetBaseTypeName(string fullName, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetBaseTypeName(fullName, extension);
        }

        /// <summary>
        /// Same as GetSimpleTypeName, except no operator-based stripping is applied after the
        /// extension hook.
        /// </summary>
        public string GetBaseTypeName(string fullName, LanguageExtensionBase extension)
        {
            if (fullName == null || fullName.Length == 0)
                return string.Empty;
            if (extension == null)
                return fullName;
            string simpleName = fullName;

            if ((extension != null) && extension.SupportsGetSimpleTypeName)
            {
                extension.OnGetSimpleTypeName(fullName, ref simpleName);
                if (simpleName == null)
                    simpleName = "";
            }
            return simpleName;
        }
        #endregion

        #region GetBuiltInTypeWideningConversionTable

        public Hashtable GetBuiltInTypeWideningConversionTable()
        {
            return GetBuiltInTypeWideningConversionTable(this.ActiveExtension);
        }

        public Hashtable GetBuiltInTypeWideningConversionTable(string language)
        {
            return GetBuiltInTypeWideningConversionTable(language, false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Hashtable GetBuiltInTypeWideningConversionTable(string language, bool skipLanguageMapping)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language, skipLanguageMapping);
            return GetBuiltInTypeWideningConversionTable(extension);
        }

        /// <summary>
        /// Always returns a non-null table. An empty table means the language has no conversions,
        /// or has none to report.
        /// </summary>
        public Hashtable GetBuiltInTypeWideningConversionTable(LanguageExtensionBase extension)
        {
            if (extension == null || !extension.SupportsGetBuiltInTypeWideningConversionTable)
                return new Hashtable();
            Hashtable typeWideningTable;
            extension.OnGetBuiltInTypeWideningConversionTable(out typeWideningTable);
            if (typeWideningTable == null)
                return new Hashtable();
            return typeWideningTable;
        }

        #endregion

        #region GetBuiltInTypeNarrowingConversionTable

        public Hashtable GetBuiltInTypeNarrowingConversionTable()
        {
            return GetBuiltInTypeNarrowingConversionTable(this.ActiveExtension);
        }

        public Hashtable GetBuiltInTypeNarrowingConversionTable(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetBuiltInTypeNarrowingConversionTable(extension);
        }

        public Hashtable GetBuiltInTypeNarrowingConversionTable(LanguageExtensionBase extension)
        {
            if (extension == null || !extension.SupportsGetBuiltInTypeNarrowingConversionTable)
                return new Hashtable();
            Hashtable typeNarrowingTable;
            extension.OnGetBuiltInTypeNarrowingConversionTable(out typeNarrowingTable);
            if (typeNarrowingTable == null)
                return new Hashtable();
            return typeNarrowingTable;
        }

        #endregion

        #region GetFullTypeName

        /// <summary>
        /// Gets the full name for type. 
        /// For example: for "Form" in C# - "System.Windows.Forms.Form", in VB - "Form".
        /// </summary>
        /// <param name="simpleName">Simple name of the type.</param>
        /// <returns>Full name of the type which matches <b>simpleName</b>.</returns>
        public string GetFullTypeName(string simpleName)
        {
            return GetFullTypeName(simpleName, this.ActiveExtension);
        }

        /// <summary>
        /// Returns a fully qualified name to match a simple name, based on a given language
        /// </summary>
        /// <param name="simpleName">The simple name to expand.</param>
        /// <param name="language">The language type to assume.</param>
        /// <returns>A string representing the fully qualified name.</returns>
        public string GetFullTypeName(string simpleName, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetFullTypeName(simpleName, extension);
        }

        /// <summary>
        /// Gets the full name for type. 
        /// For example: for "Form" in C# - "System.Windows.Forms.Form", in VB - "Form".
        /// </summary>
        /// <param name="simpleName">Simple name of the type.</param>
        /// <param name="extension">Extension which is used for conversion</param>
        /// <returns>Full name of the type which matches <b>simpleName</b>.</returns>
        public string GetFullTypeName(string simpleName, LanguageExtensionBase extension)
        {
            string fullName = simpleName;

            if ((extension != null) && (extension.SupportsGetFullTypeName))
            {
                extension.OnGetFullTypeName(simpleName, ref fullName);
                if (fullName == null)
                    fullName = "";
            }
            return fullName;
        }

        /// <summary>
        /// Gets the full name for type. 
        /// For example: for "Form" in C# - "System.Windows.Forms.Form", in VB - "Form".
        /// </summary>
        /// <param name="type">Type for which the full name will be retrieved.</param>
        /// <returns>Full name of the type which matches <b>simpleName</b>.</returns>
        public string GetFullTypeName(PrimitiveType type)
        {
            return PrimitiveTypeUtils.GetFullTypeName(type);
        }
        #endregion

        public string GetElementFullName(IElement element)
        {
            return GetElementFullName(element, this.ActiveExtension);
        }

        public string GetElementFullName(IElement element, string languageID)
        {
            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return GetElementFullName(element, extension);
        }

        /// <summary>
        /// Type elements get generated reference text, for example with generic arguments, and
        /// elements of other kinds use FullName. The extension, when it supports it, overrides
        /// both. GenerateElement uses the active language, not the extension passed in. element
        /// must be non-null.
        /// </summary>
        public string GetElementFullName(IElement element, LanguageExtensionBase extension)
        {
            string fullName = element.FullName;
            // for type elements, use the generated type reference text
            if (element is ITypeElement)
            {
                var typeElement = (ITypeElement)element;
                var typeName = SourceModelUtils.CreateTypeReference(typeElement);
                fullName = this.GenerateElement(typeName);
            }

            if (extension != null && extension.SupportsGetElementFullName)
            {
                extension.OnGetElementFullName(element, out fullName);

                if (fullName == null)
                    fullName = string.Empty;
            }

            return fullName;
        }

        #region GetTypeSuffix
        public string GetTypeSuffix(string type)
        {
            return GetTypeSuffix(null, type, this.Active);
        }

        public string GetTypeSuffix(Expression expression, string type)
        {
            return GetTypeSuffix(expression, type, this.Active);
        }

        public string GetTypeSuffix(string type, string language)
        {
            return GetTypeSuffix(null, type, language);
        }

        public string GetTypeSuffix(Expression expression, string type, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetTypeSuffix(expression, type, extension);
        }

        public string GetTypeSuffix(string type, LanguageExtensionBase extension)
        {
            return GetTypeSuffix(null, type, extension);
        }

        /// <summary>
        /// The type is expanded to its full name before the suffix is asked for. Without extension
        /// support the result is empty.
        /// </summary>
        public string GetTypeSuffix(Expression expression, string type, LanguageExtensionBase extension)
        {
            string simpleType = string.Empty;
            string fullType = GetFullTypeName(type, extension);

            if ((extension != null) && extension.SupportsGetTypeSuffix)
            {
                extension.OnGetTypeSuffix(expression, fullType, out simpleType);
                if (simpleType == null)
                    simpleType = "";
            }
            return simpleType;
        }
        #endregion

        #region GetSimpleName

        public string GetSimpleName(string name)
        {
            return GetSimpleName(name, this.Active);
        }

        public string GetSimpleName(string name, string language)
        {
            return GetSimpleName(name, GetLanguageExtension(language));
        }

        /// <summary>
        /// Operators are tried in a fixed order: member access, then pointer access, then type
        /// access. The first one that shortens the name wins, even if a later operator appears
        /// further right.
        /// </summary>
        public string GetSimpleName(string name, LanguageExtensionBase extension)
        {
            if (name == null || name.Length == 0 || extension == null)
                return name;

            string memberOp = extension.MemberAccessOperator;
            string result = CheckSimpleName(name, memberOp);
            if (result != name)
                return result;
            string pointerOp = extension.PointerAccessOperator;
            result = CheckSimpleName(name, pointerOp);
            if (result != name)
                return result;
            string typeOp = extension.TypeAccessOperator;
            result = CheckSimpleName(name, typeOp);
            if (result != name)
                return result;
            return name;
        }

        /// <summary>
        /// operators may hold several ";"-separated operators; the rightmost occurrence of any of
        /// them splits the name. For example, with ".;-&gt;", "a-&gt;b.c" gives "c". When the name
        /// ends with an operator, as in "a." with ".", the result is empty.
        /// </summary>
        public string CheckSimpleName(string name, string operators)
        {
            if (name == null || name.Length == 0 || operators == null)
                return name;

            char[] splitter = new char[] { ';' };
            string[] ops = operators.Split(splitter);

            string op = string.Empty;
            int maxIndex = -1;
            for (int i = 0; i < ops.Length; i++)
            {
                if (ops[i] == null || ops[i].Length == 0)
                    continue;
                int index = name.LastIndexOf(ops[i]);
                if (index >= 0)
                    if (index > maxIndex)
                    {
                        maxIndex = index;
                        op = ops[i];
                    }
            }
            if (maxIndex < 0)
                return name;
            // When the operator sits on the last character, the result is empty. A multi-character
            // operator that ends exactly at the end still falls through to Substring, which
            // returns "".
            if (maxIndex >= name.Length - 1)
                return string.Empty;
            return name.Substring(maxIndex + op.Length);
        }

        #endregion

        #region IsBuiltInType

        /// <summary>
        /// Uses the unmapped extension, so an ID is checked against its own plug-in even inside
        /// HTML or JScript documents.
        /// </summary>
        public bool IsBuiltInType(string typeName, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtensionWithoutMapping(language);
            return IsBuiltInType(typeName, extension);
        }

        public bool IsBuiltInType(string typeName, LanguageExtensionBase extension)
        {
            bool result = false;
            string simpleName = GetSimpleTypeName(typeName, extension);
            if (extension != null && extension.SupportsCheckBuiltInType)
                extension.OnCheckBuiltInType(simpleName, ref result);
            return result;
        }

        public bool IsBuiltInType(string typeName)
        {
            return IsBuiltInType(typeName, this.ActiveExtension);
        }
        #endregion

        #region IsNativeType
        public bool IsNativeType(TypeDeclaration type, string languageID)
        {
            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return IsNativeType(type, extension);
        }

        public bool IsNativeType(TypeDeclaration type, LanguageExtensionBase extension)
        {
            if (extension == null || !extension.SupportsCheckNativeType)
                return false;

            return extension.OnCheckNativeType(type);
        }

        public bool IsNativeType(TypeDeclaration type)
        {
            return IsNativeType(type, this.ActiveExtension);
        }

        #endregion

        /// <summary>
        /// Reports whether expression is the default value for the type. A null literal counts only
        /// for reference types when the language's null expression and the type's default
        /// initializer both report type "System.Void". For primitives, the comparison is on
        /// ToString text, so "0" matches the default of int.
        /// </summary>
        public bool IsDefaultPrimitiveValue(ITypeElement typeElement, IExpression expression)
        {
            if (typeElement == null)
                return false;
            IPrimitiveExpression primitiveExpression = expression as IPrimitiveExpression;
            if (primitiveExpression == null)
                return false;
            string fullName = typeElement.FullName;
            if (!PrimitiveTypeUtils.IsPrimitiveType(fullName))
            {
                if (primitiveExpression.PrimitiveType == PrimitiveType.Null)
                {
                    Expression resultExpression = DefaultValueGenerator.GetDefaultInitializerForType(typeElement);
                    Expression nullReferenceExpression = CodeRush.Language.GetNullReferenceExpression();
                    return nullReferenceExpression != null && resultExpression != null
                        && nullReferenceExpression.ExpressionTypeName == "System.Void" 
                        && resultExpression.ExpressionTypeName == "System.Void";
                }
                return false;
            }

            PrimitiveType primitiveType = PrimitiveTypeUtils.ToPrimitiveType(fullName);
            if (primitiveType == PrimitiveType.Object)
            {
                if (primitiveExpression.PrimitiveType == PrimitiveType.Null || primitiveExpression.PrimitiveType == PrimitiveType.Object)
                    return true;
            }
            // Strings count as defaulted only by a null literal; "" is not treated as default.
            if (primitiveType == PrimitiveType.String)
                return primitiveExpression.PrimitiveType == PrimitiveType.Null;
            if (primitiveType != primitiveExpression.PrimitiveType)
                return false;
            if (primitiveType == PrimitiveType.Null || primitiveExpression.PrimitiveType == PrimitiveType.Null)
                return primitiveType == primitiveExpression.PrimitiveType;
            object defaultValue = PrimitiveTypeUtils.GetDefaultValue(primitiveType);
            if (defaultValue == null)
                return false;
            return defaultValue.ToString() == primitiveExpression.Value.ToString();
        }

        #region Option Strict/Infer/Explicit checks
        /// <summary>
        /// The three Option checks return false for non-Basic code. When Basic code has no
        /// SourceFile, the option is treated as off.
        /// </summary>
        public bool IsOptionStrictOff(IElement element)
        {
            if (element == null)
                return false;
            string languageID = GetLanguageID(element);
            if (!IsBasicLanguage(languageID))
                return false;
            SourceFile sourceFile = element.FirstFile as SourceFile;
            if (sourceFile == null)
                return true;
            return sourceFile.OptionStrict == OptionStrict.Off;
        }
        public bool IsOptionInferOff(IElement element)
        {
            if (element == null)
                return false;
            string languageID = GetLanguageID(element);
            if (!IsBasicLanguage(languageID))
                return false;
            SourceFile sourceFile = element.FirstFile as SourceFile;
            if (sourceFile == null)
                return true;
            return sourceFile.OptionInfer == OptionInfer.Off;
        }
        public bool IsOptionExplicitOff(IElement element)
        {
            if (element == null)
                return false;
            string languageID = GetLanguageID(element);
            if (!IsBasicLanguage(languageID))
                return false;
            SourceFile sourceFile = element.FirstFile as SourceFile;
            if (sourceFile == null)
                return true;
            return sourceFile.OptionExplicit == OptionExplicit.Off;
        }
        #endregion

        #region SupportsFileBuildAction

        /// <summary>
        /// Determines if the language is capable of assigning a ContentType to a selected source file
        /// </summary>
        /// <param name="fileNode">The source file to check.</param>
        /// <returns>True if the language supports returned values from GetFileBuldAction(...).</returns>
        public bool SupportsFileBuildAction(ISourceFile fileNode)
        {
            LanguageExtensionBase extension = GetLanguageExtension(fileNode as SourceFile);
            return (extension != null) && SupportsFileBuildAction(extension);
        }

        /// <summary>
        /// Determines if the language is capable of assigning a ContentType to a selected source file
        /// </summary>
        /// <param name="language">The string representation of the language to check.</param>
        /// <returns>True if the language supports returned values from GetFileBuldAction(...).</returns>
        public bool SupportsFileBuildAction(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsFileBuildAction(extension);
        }

        /// <summary>
        /// Determines if the language is capable of assigning a BuildAction to a selected source file
        /// </summary>
        /// <param name="extension">The LanguageExtensionBase to check.</param>
        /// <returns>True if the language supports returned values from GetFileBuldAction(...).</returns>
        public bool SupportsFileBuildAction(LanguageExtensionBase extension)
        {
            return (extension != null) && extension.SupportsFileBuildAction;
        }
        #endregion

        public string GetOverloadableOperatorName(OperatorType op, int count)
        {
            return GetOverloadableOperatorName(op, count, this.ActiveExtension);
        }

        public string GetOverloadableOperatorName(OperatorType op, int count, string language)
        {
            return GetOverloadableOperatorName(op, count, GetLanguageExtension(language));
        }

        public string GetOverloadableOperatorName(OperatorType op, int count, LanguageExtensionBase extension)
        {
            if (extension == null)
                return string.Empty;

            if (!extension.SupportsGetOverloadableOperatorName)
                return string.Empty;

            return extension.OnGetOverloadableOperatorName(op, count);
        }

        /// <summary>
        /// Determines whether the specified method is part of extension methods from another class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <returns>
        /// <c>true</c> if the specified method is extension method; otherwise, <c>false</c>.
        /// </returns>
        public bool IsExtensionMethod(IMethodElement method)
        {
            return IsExtensionMethod(method, this.ActiveExtension);
        }

        public bool IsExtensionMethod(IMethodElement method, string languageID)
        {
            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return IsExtensionMethod(method, extension);
        }
        public bool IsExtensionMethod(IMethodElement method, LanguageExtensionBase extension)
        {
            return extension != null && extension.SupportsCheckExtensionMethod && extension.OnCheckExtensionMethod(method);
        }

        public bool IsExtensionMethod(ISourceTreeResolver resolver, IMethodElement method)
        {
            return IsExtensionMethod(resolver, method, this.ActiveExtension);
        }

        public bool IsExtensionMethod(ISourceTreeResolver resolver, IMethodElement method, string languageID)
        {
            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return IsExtensionMethod(resolver, method, extension);
        }
        public bool IsExtensionMethod(ISourceTreeResolver resolver, IMethodElement method, LanguageExtensionBase extension)
        {
            return extension != null && extension.SupportsCheckExtensionMethod && extension.OnCheckExtensionMethod(resolver, method);
        }

        #region IsQualifiedName
        public bool IsQualifiedName(string name)
        {
            return IsQualifiedName(name, this.Active);
        }

        public bool IsQualifiedName(string name, string language)
        {
            return IsQualifiedName(name, GetLanguageExtension(language));
        }

        public bool IsQualifiedName(string name, LanguageExtensionBase extension)
        {
            if (name == null || name.Length == 0 || extension == null)
                return false;

            string memberOp = extension.MemberAccessOperator;
            if (CheckQualifiedName(name, memberOp))
                return true;
            return false;
        }

        public bool CheckQualifiedName(string name, string operators)
        {
            if (name == null || name.Length == 0 || operators == null)
                return false;

            char[] splitter = new char[] { ';' };
            string[] ops = operators.Split(splitter);

            for (int i = 0; i < ops.Length; i++)
            {
                if (ops[i] == null || ops[i].Length == 0)
                    continue;
                int index = name.IndexOf(ops[i]);
                if (index >= 0)
                    return true;
            }
            return false;
        }
        #endregion

        #region GetDefaultValueExpression
        public Expression GetDefaultValueExpression(PrimitiveExpression primitive)
        {
            return GetDefaultValueExpression(primitive, this.Active);
        }

        public Expression GetDefaultValueExpression(PrimitiveExpression primitive, string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetDefaultValueExpression(primitive, extension);
        }

        public Expression GetDefaultValueExpression(PrimitiveExpression primitive, LanguageExtensionBase extension)
        {
            if (extension != null && extension.SupportsGetDefaultValueExpression)
            {
                Expression result;
                extension.OnGetDefaultValueExpression(primitive, out result);
                if (result != null)
                    return result;
            }
            return primitive;
        }
        #endregion

        #region MatchesXXXX
        public bool IdentifiersMatch(string identifier1, string identifier2)
        {
            return string.Compare(identifier1, identifier2, !this.IsCaseSensitive, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

        public bool TypesMatch(string type1, string type2)
        {
            return IdentifiersMatch(GetSimpleTypeName(type1), GetSimpleTypeName(type2));
        }

        #endregion

        /// <summary>
        /// Splits off the first segment and returns it; qualifiedName keeps the rest. A leading
        /// operator (dotPos 0) is not split. The rest is taken from dotPos + 1, which assumes a
        /// one-character operator; for example, "A.B.C" returns "A" and leaves "B.C".
        /// </summary>
        public string ExtractFirstIdentifier(ref string qualifiedName)
        {
            string memberAccessOperator = this.MemberAccessOperator;
            if (memberAccessOperator != "")
            {
                int dotPos = qualifiedName.IndexOf(memberAccessOperator);
                if (dotPos > 0)
                {
                    string result = qualifiedName.Substring(0, dotPos);
                    qualifiedName = qualifiedName.Substring(dotPos + 1);
                    return result;
                }
            }
            string firstName = qualifiedName;
            qualifiedName = "";
            return firstName;
        }

        #region GetVisibility
        public bool GetVisibility(MemberVisibility visibility, out string name)
        {
            return GetVisibility(visibility, this.Active, out name);
        }

        public bool GetVisibility(MemberVisibility visibility, string language, out string name)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetVisibility(visibility, extension, out name);
        }

        /// <summary>
        /// The extension decides both the keyword and whether one exists. Without an extension the
        /// result is false with an empty name.
        /// </summary>
        public bool GetVisibility(MemberVisibility visibility, LanguageExtensionBase extension, out string name)
        {
            bool result = false;
            string resText = "";

            if (extension != null)
                extension.OnGetVisibility(visibility, ref resText, ref result);

            name = resText;
            return result;
        }
        #endregion

        /// <summary>
        /// Returns the statement terminatior for the active language.
        /// </summary>
        public string StatementTerminator
        {
            get
            {
                if (_ActiveExtension != null)
                    return _ActiveExtension.StatementTerminator;
                return "";
            }
        }
        public string GetUsingDirective(string namespaceName)
        {
            return GetUsingDirective(namespaceName, _ActiveExtension);
        }

        public string GetUsingDirective(string namespaceName, string language)
        {
            return GetUsingDirective(namespaceName, GetLanguageExtension(language));
        }

        public string GetUsingDirective(string namespaceName, LanguageExtensionBase extension)
        {
            string directive = "";
            if (extension != null)
                extension.OnFormatUsingDirective(namespaceName, ref directive);
            return directive;
        }

        public string GetImportsStatement(string namespaceName)
        {
            return GetUsingDirective(namespaceName);
        }

        /// <summary>
        /// Throws on null arguments instead of returning them. Without an extension the value is
        /// returned unescaped.
        /// </summary>
        public string GetEscapedString(string language, string value, bool isVerbatim)
        {
            if (language == null)
                throw new ArgumentNullException("language");
            if (value == null)
                throw new ArgumentNullException("value");
            string escapedString = value;
            LanguageExtensionBase extension = GetLanguageExtension(language);
            if (extension != null)
                extension.OnGetEscapedString(value, isVerbatim, ref escapedString);
            return escapedString;
        }

        public string GetEscapedString(string value, bool isVerbatim)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            string escapedString = value;
            if (_ActiveExtension != null)
                _ActiveExtension.OnGetEscapedString(value, isVerbatim, ref escapedString);
            return escapedString;
        }
        public string GetRegionHeader(string caption)
        {
            string header, footer;
            this.GetRegionHeaderAndFooter(caption, out header, out footer);
            return header;
        }

        /// <summary>
        /// Passes an empty caption because only the footer is used.
        /// </summary>
        public string GetRegionFooter()
        {
            string header, footer;
            this.GetRegionHeaderAndFooter("", out header, out footer);
            return footer;
        }

        public void ChangeElementSectionVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility)
        {
            if (_ActiveExtension != null)
                _ActiveExtension.OnChangeElementSectionVisibility(element, newVisibility);
        }

        public void GetRegionHeaderAndFooter(string caption, out string header, out string footer)
        {
            header = "";
            footer = "";
            if (_ActiveExtension != null)
                _ActiveExtension.OnFormatRegion(caption, ref header, ref footer);
        }

        /// <summary>
        /// Returns the statement to continue with with the next iteration inside loop -
        /// currently used in C# (continue) and Basic (Continue While, Continue For) only.
        /// </summary>
        public string GetContinueStatement()
        {
            return GetContinueStatement(this.Active);
        }

        public string GetContinueStatement(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetContinueStatement(extension);
        }

        public string GetContinueStatement(LanguageExtensionBase language)
        {
            if (language != null && language.SupportsGetContinueStatement)
                return language.OnGetContinueStatement();
            return string.Empty;
        }

        /// <summary>
        /// Returns the sealed keyword in the current language e.g. C# uses sealed, VB uses NotInheritable
        /// Returns an empty string if language has no keyword or isn't supported.
        /// </summary>
        public string GetSealedKeyword()
        {
            return GetSealedKeyword(this.Active);
        }

        public string GetSealedKeyword(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetSealedKeyword(extension);
        }

        public string GetSealedKeyword(LanguageExtensionBase language)
        {
            if (language != null && language.SupportsGetSealedKeyword)
                return language.OnGetSealedKeyword();
            return string.Empty;
        }

        /// <summary>
        /// Determines if the language supporting a special syntax to define visibilities for auto-implemented properties
        /// or the get and set accessors of an auto-implemented property use the using the same modifiers as the property.
        /// </summary>
        public bool SupportsAutoImplementedPropertyAccessorVisibility()
        {
            return this.SupportsAutoImplementedPropertyAccessorVisibility(this.Active);
        }

        public bool SupportsAutoImplementedPropertyAccessorVisibility(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsAutoImplementedPropertyAccessorVisibility(extension);
        }

        public bool SupportsAutoImplementedPropertyAccessorVisibility(LanguageExtensionBase language)
        {
            return language != null && language.SupportsAutoImplementedPropertyAccessorVisibility;
        }

        /// <summary>
        /// Returns true if the active language supports references to fields generated by auto property body generators
        /// </summary>
        public bool SupportsBackingFieldReferences()
        {
            return this.SupportsBackingFieldReferences(this.Active);
        }

        public bool SupportsBackingFieldReferences(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsBackingFieldReferences(extension);
        }

        public bool SupportsBackingFieldReferences(LanguageExtensionBase language)
        {
            return language != null && language.SupportsBackingFieldReferences;
        }

        /// <summary>
        /// Returns the field prefix used within an auto-implemented property in the active language,
        /// report when language uses backing field matched with property name on case of field and different prefix
        /// </summary>
        public string GetBackingFieldPrefix()
        {
            return GetBackingFieldPrefix(this.Active);
        }

        public string GetBackingFieldPrefix(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetBackingFieldPrefix(extension);
        }

        public string GetBackingFieldPrefix(LanguageExtensionBase language)
        {
            if (language != null && language.SupportsGetBackingFieldPrefix)
                return language.OnGetBackingFieldPrefix();
            return string.Empty;
        }
        /// <summary>
        /// Gets a value indicating whether the language supports nested namespaces search.
        /// </summary>
        /// <value>
        /// <c>true</c> if the language supports nested namespaces search;
        /// otherwise, <c>false</c>.
        /// </value>
        public bool SupportsNestedNamespaceSearch()
        {
            return this.SupportsNestedNamespaceSearch(this.Active);
        }

        public bool SupportsNestedNamespaceSearch(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsNestedNamespaceSearch(extension);
        }

        public bool SupportsNestedNamespaceSearch(LanguageExtensionBase language)
        {
            return language != null && language.SupportsNestedNamespaceSearch;
        }

        /// <summary>
        /// Determines if the language supports types (unmanaged code does not).
        /// </summary>
        public bool SupportsTypes()
        {
            return this.SupportsTypes(this.Active);
        }

        public bool SupportsTypes(string language)
        {
            return SupportsTypes(language, false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsTypes(string language, bool skipLanguageMapping)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language, skipLanguageMapping);
            return SupportsTypes(extension);
        }

        public bool SupportsTypes(LanguageExtensionBase language)
        {
            return language != null && language.SupportsTypes;
        }

        /// <summary>
        /// Determines if the language supports a root namespace applied to all namespaces in a project.
        /// </summary>
        public bool SupportsRootNamespace()
        {
            return this.SupportsRootNamespace(this.Active);
        }

        public bool SupportsRootNamespace(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsRootNamespace(extension);
        }

        public bool SupportsRootNamespace(LanguageExtensionBase language)
        {
            return language != null && language.SupportsRootNamespace;
        }
        #region Supports ParenslessCalls
        public bool SupportsParenslessCalls()
        {
            return SupportsParenslessCalls(this.Active);
        }

        public bool SupportsParenslessCalls(string language)
        {
            return SupportsParenslessCalls(language, false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsParenslessCalls(string language, bool skipLanguageMapping)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language, skipLanguageMapping);
            return SupportsParenslessCalls(extension);
        }

        public bool SupportsParenslessCalls(LanguageExtensionBase language)
        {
            return language != null && language.SupportsParenslessCalls;
        }
        #endregion
        public bool SupportsMultiLineComments()
        {
            return SupportsMultiLineComments(this.Active);
        }

        public bool SupportsMultiLineComments(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsMultiLineComments(extension);
        }

        public bool SupportsMultiLineComments(LanguageExtensionBase language)
        {
            return language != null && language.SupportsMultiLineComments;
        }
        public bool SupportsObjectCreationFromMethod()
        {
            return SupportsObjectCreationFromMethod(this.Active);
        }

        public bool SupportsObjectCreationFromMethod(string language)
        {
            return SupportsObjectCreationFromMethod(language, false);
        }

        public bool SupportsObjectCreationFromMethod(string language, bool skipLanguageMapping)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language, skipLanguageMapping);
            return SupportsObjectCreationFromMethod(extension);
        }

        public bool SupportsObjectCreationFromMethod(LanguageExtensionBase language)
        {
            return language != null && language.SupportsObjectCreationFromMethod;
        }

        #region Supports RootMembers
        public bool SupportsRootMembers()
        {
            return SupportsRootMembers(this.Active);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SupportsRootMembers(string language, bool skipLanguageMapping)
        {
            return SupportsRootMembers(GetLanguageExtension(language, skipLanguageMapping));
        }

        public bool SupportsRootMembers(string language)
        {
            return SupportsRootMembers(language, false);
        }

        public bool SupportsRootMembers(LanguageExtensionBase language)
        {
            return language != null && language.SupportsRootMembers;
        }
        #endregion

        public bool SupportsOutParameters()
        {
            return SupportsOutParameters(this.Active);
        }

        public bool SupportsOutParameters(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsOutParameters(extension);
        }

        public bool SupportsOutParameters(LanguageExtensionBase language)
        {
            return language != null && language.SupportsOutParameters;
        }

        /// <summary>
        /// Gets a value indicating whether the language supports renaming of implicit implementations of Interface members.
        /// </summary>
        /// <returns><c>true</c> if language supports renaming of Implicit implementations of Interface members (e.g. in C#); <c>false</c> if language does not support implicit Interface difinitions.</returns>
        public bool SupportsImplicitImplementationRename()
        {
            return this.SupportsImplicitImplementationRename(this.Active);
        }

        public bool SupportsImplicitImplementationRename(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsImplicitImplementationRename(extension);
        }

        public bool SupportsImplicitImplementationRename(LanguageExtensionBase language)
        {
            return language != null && language.SupportsImplicitImplementationRename;
        }
        /// <summary>
        /// Tested against the document language, not the active language. Once the caret has moved
        /// into an embedded block, the host document still decides whether caret tracking
        /// continues.
        /// </summary>
        public bool SupportsNestedLanguages()
        {
            return SupportsNestedLanguages(this._DocumentLanguageID);
        }

        public bool SupportsNestedLanguages(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsNestedLanguages(extension);
        }

        public bool SupportsNestedLanguages(LanguageExtensionBase language)
        {
            return language != null && language.SupportsNestedLanguages;
        }
        public bool SupportsMacroses()
        {
            return SupportsMacroses(this.Active);
        }

        public bool SupportsMacroses(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsMacroses(extension);
        }

        public bool SupportsMacroses(LanguageExtensionBase language)
        {
            return language != null && language.SupportsMacroses;
        }

        /// <summary>
        /// Gets a value indicating whether the language has default serial order of declared members.
        /// </summary>
        /// <returns><c>true</c> if the language has linear order for type and type members; otherwise <c>false</c>.</returns>
        public bool HasSerialMembersOrder()
        {
            return HasSerialMembersOrder(this.Active);
        }

        public bool HasSerialMembersOrder(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return HasSerialMembersOrder(extension);
        }

        public bool HasSerialMembersOrder(LanguageExtensionBase language)
        {
            return language != null && language.HasSerialMembersOrder;
        }

        public bool CheckBaseMemberVirtualModifier()
        {
            return CheckBaseMemberVirtualModifier(this.Active);
        }

        public bool CheckBaseMemberVirtualModifier(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return CheckBaseMemberVirtualModifier(extension);
        }

        public bool CheckBaseMemberVirtualModifier(LanguageExtensionBase language)
        {
            return language != null && language.CheckBaseMemberVirtualModifier;
        }
        /// <summary>
        /// Depends only on the VS version, not on the language.
        /// </summary>
        public bool HasManagedPointers()
        {
            return DevExpress.CodeRush.StructuralParser.ParserServices.VSSettingsService.VersionGreaterThan(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2003);
        }

        /// <summary>
        /// Returns true if the language's variable declaration statements include the type before the variable name.
        /// </summary>
        /// <returns>True if variable declaration statements include the type before the variable name; otherwise false.</returns>
        public bool DeclaresTypeBeforeName()
        {
            return DeclaresTypeBeforeName(this.Active);
        }

        public bool DeclaresTypeBeforeName(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return DeclaresTypeBeforeName(extension);
        }

        public bool DeclaresTypeBeforeName(LanguageExtensionBase language)
        {
            return language != null && language.DeclaresTypeBeforeName;
        }

        public bool SupportsDecoupledForeachDeclaration()
        {
            return SupportsDecoupledForeachDeclaration(this.Active);
        }

        public bool SupportsDecoupledForeachDeclaration(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsDecoupledForeachDeclaration(extension);
        }

        public bool SupportsDecoupledForeachDeclaration(LanguageExtensionBase language)
        {
            return language != null && language.SupportsDecoupledForeachDeclaration;
        }

        public bool SupportsPrototypesAndImplementations()
        {
            return SupportsPrototypesAndImplementations(this.Active);
        }

        public bool SupportsPrototypesAndImplementations(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsPrototypesAndImplementations(extension);
        }

        public bool SupportsPrototypesAndImplementations(LanguageExtensionBase language)
        {
            return language != null && language.SupportsPrototypesAndImplementations;
        }

        public bool SupportsPartialClasses()
        {
            return CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005);
        }

        /// <summary>
        /// Indicates whether the supplied language supports using pointers to create code (true), or has implicit pointers (false).
        /// </summary>
        public bool SupportsImplicitPointers()
        {
            return SupportsImplicitPointers(this.Active);
        }

        public bool SupportsImplicitPointers(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return SupportsImplicitPointers(extension);
        }

        public bool SupportsImplicitPointers(LanguageExtensionBase language)
        {
            return language != null && language.SupportsImplicitPointers;
        }

        public string AddTypeSuffix(LanguageElement element, string fullTypeName)
        {
            return AddTypeSuffix(this.Active, element, fullTypeName);
        }

        public string AddTypeSuffix(string language, LanguageElement element, string fullTypeName)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return AddTypeSuffix(extension, element, fullTypeName);
        }

        public string AddTypeSuffix(LanguageExtensionBase language, LanguageElement element, string fullTypeName)
        {
            if (language == null || !language.SupportsAddTypeSuffix)
                return fullTypeName;
            return language.OnAddTypeSuffix(element, fullTypeName);
        }

        #region GetParserFromLanguageID
        /// <summary>
        /// The parser lock serialises extension and parser lookup, so concurrent callers do not
        /// interleave the parser hand-out. CreateParserFromLanguageID does the same work without
        /// the lock.
        /// </summary>
        public ParserBase GetParserFromLanguageID(string languageID)
        {
            if (string.IsNullOrEmpty(languageID))
                return null;

            lock (GetParserLock)
            {
                LanguageExtensionBase extension = GetLanguageExtension(languageID);
                return GetParserFromExtension(extension);
            }
        }
        #endregion

        #region CreateParserFromLanguageID
        public ParserBase CreateParserFromLanguageID(string languageID)
        {
            if (languageID == null || languageID.Length == 0)
            {
                return null;
            }

            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return GetParserFromExtension(extension);
        }
        #endregion

        #region GetParserFromFileExt

        public ParserBase GetParserFromFileExt(string fileExt)
        {
            if (fileExt == null || fileExt.Length == 0)
                return null;

            // Lower-cases the file extension so lookups match however the extension is cased on
            // disk.
            fileExt = fileExt.ToLower(); // Fix for case-sensitive file systems
            lock (GetParserLock)
            {
                // The active extension is preferred when it also claims this extension. This keeps
                // parsing in the active language when several plug-ins register the same
                // extension.
                if (_ActiveExtension != null)
                    if (_ActiveExtension.SupportsFileExtension(fileExt))
                        return GetParserFromExtension(_ActiveExtension);

                LanguageExtensionBase extension = GetLanguageExtensionFromFileExt(fileExt);
                if (extension == null)
                    return null;
                return GetParserFromExtension(extension);
            }
        }
        #endregion

        #region CodeDom Support

        public CodeDomProvider GetActiveCodeDomProvider()
        {
            CodeDomProvider provider = null;
            if (_ActiveExtension != null)
                if (_ActiveExtension.SupportsCodeDomProvider)
                    _ActiveExtension.OnGetCodeDomProvider(ref provider);
            return provider;
        }

        public CodeDomProvider GetCodeDomProvider(string language)
        {
            CodeDomProvider provider = null;
            LanguageExtensionBase extension = GetLanguageExtension(language);
            if (extension != null)
                if (extension.SupportsCodeDomProvider)
                    extension.OnGetCodeDomProvider(ref provider);
            return provider;
        }

        #endregion

        #region GetExpressionParser

        /// <summary>
        /// Returns an instance of an ExpressionParser compatible with the indicated language.
        /// <remarks>
        /// When languageID is not a string matching any supported languages, returns null.
        /// </remarks>
        /// </summary>
        /// <param name="languageID">The string representation of the language the expression parser must be compatible with.</param>
        /// <returns>An instance of ExpressionParserBase for languageID if successful; otherwise null.</returns>
        public ExpressionParserBase GetExpressionParser(string languageID)
        {
            ParserBase parser = GetParserFromLanguageID(languageID);
            if (parser != null && parser.ExpressionParser != null)
                return parser.ExpressionParser;
            return null;
        }

        /// <summary>
        /// Returns an instance of an ExpressionParser compatible with the active language.
        /// </summary>
        /// <returns>An instance of ExpressionParserBase for the active language if successful; otherwise null.</returns>
        public ExpressionParserBase GetActiveExpressionParser()
        {
            return this.GetExpressionParser(this.Active);
        }
        #endregion

        #region GetCodeGenerator

        /// <summary>
        /// Returns an instance of a Code Generator compatible with the specified language extension.
        /// </summary>
        /// <param name="extension">The LanguageExtensionBase to retieve a code generator for.</param>
        /// <returns>An instance of CodeGen for extension, if successful; otherwise null.</returns>
        public CodeGen GetCodeGenerator(LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            CodeGen result = null;
            if (extension.SupportsCodeGeneration)
                extension.OnGetCodeGenerator(ref result);
            string indent = result == null ? null : GetEditorIndentString(extension.LanguageID);
            if (indent != null)
                result.Options.IndentString = indent;
            return result;
        }

        /// <summary>
        /// Returns an instance of a Code Generator compatible with the language indicated by languageID.
        /// </summary>
        /// <param name="languageID">The string representation of the language for the code generator to target.</param>
        /// <returns>An instance of CodeGen for the language indicated by languageID, if successful; otherwise null.</returns>
        public CodeGen GetCodeGenerator(string languageID)
        {
            return this.GetCodeGenerator(this.GetLanguageExtension(languageID));
        }

        /// <summary>
        /// Returns an instance of a Code Generator compatible with the active language.
        /// </summary>
        /// <returns>An instance of CodeGen for the active language, if successful; otherwise null.</returns>
        public CodeGen GetActiveCodeGenerator()
        {
            return this.GetCodeGenerator(this.ActiveExtension);
        }
        #endregion

        #region GetIdentifierFromKeyword

        public string GetIdentifierFromKeyword(string keyword)
        {
            return GetIdentifierFromKeyword(keyword, this.ActiveExtension);
        }

        public string GetIdentifierFromKeyword(string keyword, string languageID)
        {
            return GetIdentifierFromKeyword(keyword, GetLanguageExtension(languageID));
        }

        public string GetIdentifierFromKeyword(string keyword, LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            if (extension.SupportsIdentifierFromKeyword)
                extension.OnGetIdentifierFromKeyword(ref keyword);

            return keyword;
        }
        #endregion

        #region GetImplementsCode
        public string GetImplementsCode(Interface element, Member member, bool isFirstImplement)
        {
            return GetImplementsCode(element, member, isFirstImplement, this.ActiveExtension);
        }

        public string GetImplementsCode(Interface element, Member member, bool isFirstImplement, string languageID)
        {
            return GetImplementsCode(element, member, isFirstImplement, GetLanguageExtension(languageID));
        }

        public string GetImplementsCode(Interface element, Member member, bool isFirstImplement,
            LanguageExtensionBase extension)
        {
            string result = string.Empty;
            if (extension == null)
                return result;
            if (extension.SupportsGetImplementsCode)
                extension.OnGetImplementsCode(element, member, isFirstImplement, out result);
            return result;
        }
        #endregion

        #region GetHexadecimalValuePresentation

        public string GetHexadecimalValuePresentation(byte value)
        {
            return GetHexadecimalValuePresentation(value, this.ActiveExtension);
        }

        public string GetHexadecimalValuePresentation(byte value, string languageId)
        {
            return GetHexadecimalValuePresentation(value, GetLanguageExtension(languageId));
        }

        string GetHexadecimalValuePresentation(byte value, LanguageExtensionBase extension)
        {
            string result = string.Empty;
            if (extension == null)
                return result;
            if (extension.SupportsGetHexadecimalValuePresentation)
                extension.OnGetHexadecimalValuePresentation(value, out result);
            return result;
        }
        #endregion

        #region GetElementBuilder

        /// <summary>
        /// An override builder, when set, replaces every language's builder. Otherwise a null
        /// extension yields null, but a known extension that supplies no builder gets the default
        /// factory builder.
        /// </summary>
        public ElementBuilder GetElementBuilder(LanguageExtensionBase extension)
        {
            if (_OverrideElementBuilder != null)
                return _OverrideElementBuilder;

            if (extension == null)
                return null;

            ElementBuilder result = null;
            if (extension.SupportsCodeGeneration)
                extension.OnGetElementBuilder(ref result);

            if (result == null)
                result = ElementBuilderFactory.CreateElementBuilder();

            return result;
        }

        /// <summary>
        /// Gets an Element Builder for a specified language.
        /// </summary>
        /// <param name="languageID">The name of the specified language.</param>
        /// <returns>An ElementBuilder.</returns>
        public ElementBuilder GetElementBuilder(string languageID)
        {
            return this.GetElementBuilder(this.GetLanguageExtension(languageID));
        }

        /// <summary>
        /// Gets an Element Builder for the Active Language.
        /// </summary>
        /// <returns>An ElementBuilder.</returns>
        public ElementBuilder GetActiveElementBuilder()
        {
            return this.GetElementBuilder(this.ActiveExtension);
        }
        #endregion

        #region GetVariableModifier

        public string GetVariableModifier(LanguageExtensionBase extension)
        {
            if (extension == null)
                return string.Empty;

            return extension.VariableModifier;
        }

        public string GetVariableModifier(string languageID)
        {
            return this.GetVariableModifier(this.GetLanguageExtension(languageID));
        }

        public string GetVariableModifier()
        {
            return this.GetVariableModifier(this.ActiveExtension);
        }

        #endregion

        #region GetTypeKindKeyword

        /// <summary>
        /// Converts a typeDeclaration (class, interface, structure, etc) into the corresponding keyword (class, interface, structure, etc.)
        /// </summary>
        /// <param name="type">The type declaration to convert from.</param>
        /// <returns>A string representing the corresponding declaration type keyword if the type can be readily converted; otherwise "type"</returns>
        /// <remarks>For example, calling GetTypeKindKeyword for a class returns "class".</remarks>
        public string GetTypeKindKeyword(TypeDeclaration type)
        {
            // Several element kinds share a keyword; for example, Role and Enum both map to
            // "structure". Unlisted kinds, and a null type, return "type".
            string result = "type";
            if (type == null)
                return result;
            if (type.ElementType == LanguageElementType.Class
                || type.ElementType == LanguageElementType.Partial
                || type.ElementType == LanguageElementType.Language)
                return "class";
            else if (type.ElementType == LanguageElementType.Struct
                || type.ElementType == LanguageElementType.Role
                || type.ElementType == LanguageElementType.Enum)
                return "structure";
            else if (type.ElementType == LanguageElementType.VBUnion)
                return "union";
            else if (type.ElementType == LanguageElementType.Interface
                || type.ElementType == LanguageElementType.Flavor
                || type.ElementType == LanguageElementType.Form)
                return "interface";
            else if (type.ElementType == LanguageElementType.Module)
                return "module";
            return result;
        }
        #endregion
        #region GetMacroExpansion

        public string GetMacroExpansion(SourceFile file, TextDocument document, SourceRange range)
        {
            return GetMacroExpansion(file, document, range, ActiveExtension);
        }

        public string GetMacroExpansion(SourceFile file, TextDocument document, SourceRange range, string languageID)
        {
            return GetMacroExpansion(file, document, range, GetLanguageExtension(languageID));
        }

        public string GetMacroExpansion(SourceFile file, TextDocument document, SourceRange range, LanguageExtensionBase extension)
        {
            string expansion = string.Empty;
            if (file == null || document == null)
                return expansion;

            if (extension != null && extension.SupportsGetMacroExpansion)
                extension.OnGetMacroExpansion(file, document, range, ref expansion);

            return expansion;
        }
        #endregion

        #region GetTypeParameterInitializer

        public Expression GetTypeParameterInitializer(string name)
        {
            return GetTypeParameterInitializer(name, ActiveExtension);
        }

        public Expression GetTypeParameterInitializer(string name, string languageID)
        {
            return GetTypeParameterInitializer(name, GetLanguageExtension(languageID));
        }

        public Expression GetTypeParameterInitializer(string name, LanguageExtensionBase extension)
        {
            Expression result = null;

            if (extension != null && extension.SupportsGetTypeParameterInitializer)
                extension.OnGetTypeParameterInitializer(name, ref result);
            return result;
        }
        #endregion
        #region GetNullReferenceExpression

        public Expression GetNullReferenceExpression()
        {
            return GetNullReferenceExpression(ActiveExtension);
        }

        public Expression GetNullReferenceExpression(string languageID)
        {
            return GetNullReferenceExpression(GetLanguageExtension(languageID));
        }

        /// <summary>
        /// Without extension support, a plain null primitive is built. A null extension returns
        /// null rather than the default.
        /// </summary>
        public Expression GetNullReferenceExpression(LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            Expression result = null;
            if (extension.SupportsGetNullReferenceExpression)
                extension.OnGetNullReferenceExpression(ref result);
            else
            {
                result = new PrimitiveExpression(null);
                ((PrimitiveExpression)result).PrimitiveType = PrimitiveType.Null;
            }
            return result;
        }

        #endregion

        #region GetObjectTypeReferenceExpression

        public TypeReferenceExpression GetObjectTypeReferenceExpression()
        {
            return GetObjectTypeReferenceExpression(ActiveExtension);
        }

        public TypeReferenceExpression GetObjectTypeReferenceExpression(string languageID)
        {
            return GetObjectTypeReferenceExpression(GetLanguageExtension(languageID));
        }

        public TypeReferenceExpression GetObjectTypeReferenceExpression(LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            TypeReferenceExpression result = null;
            // Checks SupportsGetNullReferenceExpression, not a flag specific to object type
            // references. An extension that supports null expressions must also answer this hook.
            if (extension.SupportsGetNullReferenceExpression)
                extension.OnGetObjectTypeReferenceExpression(ref result);
            else
                result = new TypeReferenceExpression("System.Object");

            return result;
        }
        #endregion

        #region GetExpressionCodeGenerator

        public ExpressionCodeGenBase GetExpressionCodeGenerator(LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            ExpressionCodeGenBase result = null;
            if (extension.SupportsExpressionCodeGeneration)
                extension.OnGetExpressionCodeGenerator(ref result);
            return result;
        }

        public ExpressionCodeGenBase GetExpressionCodeGenerator(string languageID)
        {
            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return GetExpressionCodeGenerator(extension);
        }

        public ExpressionCodeGenBase GetActiveExpressionCodeGenerator()
        {
            return GetExpressionCodeGenerator(this.Active);
        }
        #endregion

        #region GetXmlCodeGenerator
        public XmlCodeGenBase GetXmlCodeGenerator(LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            XmlCodeGenBase result = null;
            if (extension.SupportsXmlCodeGeneration)
                extension.OnGetXmlCodeGenerator(ref result);
            return result;
        }

        public XmlCodeGenBase GetXmlCodeGenerator(string languageID)
        {
            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return GetXmlCodeGenerator(extension);
        }
        #endregion

        #region GetLanguageElementCodeGenerator
        public LanguageElementCodeGenBase GetLanguageElementCodeGenerator(LanguageElement element, LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;

            LanguageElementCodeGenBase result = null;
            if (extension.SupportsLanguageElementCodeGeneration)
                extension.OnGetLanguageElementCodeGenerator(element, ref result);
            return result;
        }

        public LanguageElementCodeGenBase GetLanguageElementCodeGenerator(LanguageElement element, string languageID)
        {
            LanguageExtensionBase extension = GetLanguageExtension(languageID);
            return GetLanguageElementCodeGenerator(element, extension);
        }
        #endregion

        #region GetDefaultAssemblyReferences
        public StringCollection GetDefaultAssemblyReferences(string language)
        {
            LanguageExtensionBase extension = GetLanguageExtension(language);
            return GetDefaultAssemblyReferences(extension);
        }

        /// <summary>
        /// A null extension returns null, not the empty collection created above.
        /// </summary>
        public StringCollection GetDefaultAssemblyReferences(LanguageExtensionBase extension)
        {
            StringCollection result = new StringCollection();
            if (extension == null)
                return null;
            if (extension.SupportsDefaultAssemblyReferences)
                extension.OnGetDefaultAssemblyReferences(ref result);
            return result;
        }
        #endregion
		public BlockInformationArgs GetBlockNecessityInformation(LanguageElement element)
		{
			BlockInformationArgs result = new BlockInformationArgs();
			if (_ActiveExtension != null)
				_ActiveExtension.OnGetBlockNecessityInformation(element, result);
			return result;
		}
		public void GetCodeBlockStart(LanguageElement element, ref SourcePoint start)
		{
			if (_ActiveExtension != null)
				_ActiveExtension.OnGetCodeBlockStart(element, ref start);
		}
		public SourcePoint GetCodeBlockStart(LanguageElement element)
		{
			SourcePoint start = SourcePoint.Empty;
			GetCodeBlockStart(element, ref start);
			return start;
		}
		#region GetVariableRemoveRanges
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ArrayList GetVariableRemoveRanges(Variable variable)
		{
			ArrayList result = new ArrayList();
			if (_ActiveExtension != null)
				if (_ActiveExtension.SupportsVariableRemoveRanges)
					_ActiveExtension.OnGetVariableRemoveRange(variable, result);
			return result;
		}
		#endregion

        #region Code Folding
        public bool IsCollapsible(LanguageElement element)
        {
            if (element == null)
                throw (new ArgumentNullException("element"));
            if (_ActiveExtension != null && _ActiveExtension.SupportsCodeFolding)
                return _ActiveExtension.OnGetLanguageElementIsCollapsible(element);
            return false;
        }

        public SourceRange GetCollapsibleRange(LanguageElement element)
        {
            if (element == null)
                throw (new ArgumentNullException("element"));
            if (_ActiveExtension != null && _ActiveExtension.SupportsCodeFolding)
                return _ActiveExtension.OnGetLanguageElementCollapsibleRange(element);
            return SourceRange.Empty;
        }
        #endregion

        #region GetNullCheck
        /// <summary>
        /// The extension's own null check is tried first. The fallback is "valueName == &lt;null
        /// literal&gt;" in the active language.
        /// </summary>
        public Expression GetNullCheck(string valueName)
        {
            LanguageExtensionBase extension = this.ActiveExtension;
            if (extension != null)
            {
                Expression expression;
                extension.OnGetNullCheckExpression(valueName, out expression);
                if (expression != null)
                    return expression;
            }
            ElementReferenceExpression propertyReference = new ElementReferenceExpression(valueName);
            Expression nullReference = this.GetNullReferenceExpression();
            return new RelationalOperation(propertyReference, RelationalOperator.Equal, nullReference);
        }
        #endregion

        /// <summary>
        /// Parses the active document.
        /// </summary>
        public LanguageElement ParseActiveDocument()
        {
            return Parse(CodeRush.Documents.ActiveTextDocument);
        }

        public LanguageElement Parse(TextDocument textDoc)
        {
            bool postponedParsing = CodeRush.Source.UsePostponedParsing;
            return this.Parse(textDoc, postponedParsing);
        }
        public LanguageElement Parse(LanguageElement context, TextDocument textDoc, SourceRange range)
        {
            RegionDirective regionDirectives;
            TextStringCollection stringCollection;
            CompilerDirective compilerDirectives;
            context.GetSourceFileSupportLists(out regionDirectives, out stringCollection, out compilerDirectives);
            return this.Parse(context, regionDirectives, stringCollection, compilerDirectives, textDoc, range);
        }
        public LanguageElement Parse(ParserContext parserContext)
        {
            bool postponedParsing = CodeRush.Source.UsePostponedParsing;
            return this.Parse(parserContext, postponedParsing);
        }

        public LanguageElement Parse(LanguageElement context, RegionDirective regionDirectives, TextStringCollection strings, CompilerDirective compilerDirectives, SourceRange range)
        {
            return this.Parse(context, regionDirectives, strings, compilerDirectives, CodeRush.Documents.ActiveTextDocument, range);
        }

        public LanguageElement Parse(LanguageElement context, SourceRange range)
        {
            return this.Parse(context, CodeRush.Documents.ActiveTextDocument, range);
        }

        /// <summary>
        /// Maps the flag to the tri-state option; the ranged overload uses Undefined.
        /// </summary>
        public LanguageElement Parse(ParserContext parserContext, bool postponedParse)
        {
            PostponedParseOption option = PostponedParseOption.Enabled;
            if (!postponedParse)
                option = PostponedParseOption.Disabled;
            return this.Parse(parserContext, option);
        }
        public LanguageElement Parse(LanguageElement context, RegionDirective regionDirectives, TextStringCollection strings, CompilerDirective compilerDirectives, TextDocument textDoc, SourceRange range)
        {
            ParserContext parserContext = new ParserContext();
            parserContext.Context = context;
            parserContext.RegionContext = regionDirectives;
            parserContext.TextStrings = strings;
            parserContext.CompilerDirectiveContext = compilerDirectives;
            parserContext.Document = textDoc;
            parserContext.ParseRange = range;
            return Parse(parserContext, PostponedParseOption.Undefined);
        }
        private bool CodeRushIsDisabledForSolution(LanguageElement context)
        {
            if (context == null
                || context.Solution == null)
                return CodeRushIsDisabledForSolution();
            return CodeRushIsDisabledForSolution(context.Solution as SolutionElement);
        }
        public bool CodeRushIsDisabledForSolution(SolutionElement solutionElement)
        {
            if (solutionElement != null
                && !string.IsNullOrEmpty(solutionElement.Name))
                return solutionElement.SkipCodeRushHandling;

            return SolutionElement.LoadSkipCodeRushHandlingFlag(CodeRush.Solution.Active);
        }

        public bool CodeRushIsDisabledForSolution()
        {
            return CodeRushIsDisabledForSolution(CodeRush.Source.ActiveSolution);
        }
        /// <summary>
        /// Ranged reparse. Each missing input is logged and yields null. Disabled languages and
        /// solutions are skipped before any work is done.
        /// </summary>
        private LanguageElement Parse(ParserContext parserContext, PostponedParseOption option)
        {
            if (parserContext == null)
            {
                Log.SendWarning("Can't parse. parserContext is null");
                return null;
            }
            if (parserContext.Context == null)
            {
                Log.SendWarning("Can't parse. context is null");
                return null;
            }
            if (parserContext.Document == null)
            {
                Log.SendWarning("Can't parse. textDoc is null");
                return null;
            }
            if (parserContext.ParseRange == SourceRange.Empty)
            {
                Log.SendWarning("Can't parse. Source range is empty.");
                return null;
            }

            IDocument textDoc = parserContext.Document;
            ParserBase activeParser = textDoc.Parser;
            if (activeParser == null)
                return null;

            if (IsLanguageDisabled(activeParser.Language) || CodeRushIsDisabledForSolution(parserContext.Context))
            {
                // CR should skip any processing of languageIds
                // that are disabled by calling by DisableLanguage.
                return null;
            }

            parserContext.AutoSetValues();
            // The editor idle timer is paused during parsing so idle work does not run against a
            // half-updated tree. finally always resumes it.
            CodeRush.EditorIdleMonitor.DisableIdleTimer();
            try
            {
                SourceRange range = parserContext.ParseRange;
                VisualStudioDocument document = parserContext.Context.GetParentDocument();
                // The range is invalidated before parsing and completed after it. The document
                // expects this pairing around every ranged parse.
                if (document != null)
                    document.InvalidateRange(range);

                LanguageElement result = null;
                ProjectElement project = document != null ? document.Project as ProjectElement : null;
                ISourceReader sourceReader = textDoc.GetSourceReader(range);
                if (project == null)
                    result = activeParser.Parse(parserContext, sourceReader);
                else
                    result = project.Parse(parserContext, sourceReader);

                if (document != null)
                    document.RangedParseComplete(range, result);

                // result is used without a null check here; a null parse result makes this line
                // throw, and the catch then returns null.
                if (project != null)
                    project.SynchronizeDiskFile(textDoc.FullName, result.FileNode);

                return result;
            }
            catch (Exception ex)
            {
                Log.SendException("Exception thrown in call to Parser.Parse.", ex);
                return null;
            }
            finally
            {
                CodeRush.EditorIdleMonitor.ResumeIdleTimer();
            }
        }
        /// <summary>
        /// postponedParse is not used; this overload always parses with comments allowed.
        /// </summary>
        public LanguageElement Parse(TextDocument textDoc, bool postponedParse)
        {
            ParsingMode mode = ParsingMode.AllowComments;
            return this.Parse(textDoc, mode);
        }

        /// <summary>
        /// Full parse of a document. It raises BeforeParse and AfterParse, replaces the cached file
        /// node, resets undo history and marks the document in sync.
        /// </summary>
        public LanguageElement Parse(TextDocument textDoc, ParsingMode mode)
        {
            if (textDoc == null)
            {
                Log.SendWarning("Can't parse. textDoc is null");
                return null;
            }
            ParserBase activeParser = textDoc.Parser;
            if (activeParser == null)
                return null;

            if (IsLanguageDisabled(activeParser.Language) || CodeRushIsDisabledForSolution(textDoc.ProjectElement))
            {
                // CR should skip any processing of languageIds
                // that are disabled by calling by DisableLanguage.
                return null;
            }

            string fileName = textDoc.FullName;
            if (string.IsNullOrEmpty(fileName))
                return null;

            CodeRush.EditorIdleMonitor.DisableIdleTimer();
            try
            {
                // Namespaces are cleaned up before GetSourceFile so the fresh SourceFile does not
                // inherit stale entries.
                textDoc.CleanUpNamespaces();
                SourceFile source = activeParser.GetSourceFile(fileName);
                EventNexus.OnBeforeParse(fileName, textDoc);
                ProjectElement project = textDoc.ProjectElement;

                ParserContext parserContext = new ParserContext();
                parserContext.Context = source;
                parserContext.SaveUserFormat = (ParsingMode.SaveUserFormat & mode) == ParsingMode.SaveUserFormat;
                parserContext.AllowCommentsInParseTree = (ParsingMode.AllowComments & mode) == ParsingMode.AllowComments;
                parserContext.RegionContext = source.RegionRootNode;
                parserContext.TextStrings = source.TextStrings;
                parserContext.CompilerDirectiveContext = source.CompilerDirectiveRootNode;
                parserContext.Document = textDoc;
                parserContext.SourceFile = source;

                if (source != null && project != null)
                    source.AssignProject(project);

                LanguageElement fileNode = null;

                if (project == null)
                {
                    // File names starting with "^" are not parsed when there is no project.
                    if (fileName.StartsWith("^"))
                        return null;
                    else
                    {
                        fileNode = activeParser.ParseMiskFile(parserContext, textDoc.GetSourceReader());
                        SourceFile srcFile = fileNode as SourceFile;
                        if (srcFile != null)
                            srcFile.WasParsedWithNullProject = true;
                    }
                }
                else
                    fileNode = project.Parse(parserContext, textDoc.GetSourceReader());

                // When the parser returns nothing, the pre-parse SourceFile is used so the cache
                // always holds a node.
                if (fileNode == null)
                    fileNode = source;
                textDoc.SourceModelCache.FileNode = fileNode;
                textDoc.SourceModelCache.CurrentNode = null;

                ProjectElement homeProject = textDoc.GetProjectElement();
                if (homeProject != null)
                {
                    homeProject.SynchronizeDiskFile(fileName, source);
                }

                // Clearing history before SetHistory makes the new tree start from the current
                // slice.
                textDoc.ClearHistory();
                source.SetHistory(textDoc.CurrentHistorySlice);
                source.BindAdditionalElementsToCode(textDoc);

                if (fileNode != null)
                {
                    textDoc.ParseState = DocumentParseState.InSyncFromFullParse;
                    // A different node than the one prepared means the parser replaced it. Both
                    // nodes are closed at their last child and flagged with errors.
                    if (fileNode != source)
                    {
                        if (fileNode.LastChild != null)
                            fileNode.SetEnd(fileNode.LastChild.Range.End);
                        fileNode.HasErrors = true;

                        if (source.LastChild != null)
                            source.SetEnd(source.LastChild.Range.End);
                        source.HasErrors = true;
                    }
                }
                EventNexus.OnAfterParse(fileName, textDoc, fileNode, parserContext.Errors);

                return fileNode;
            }
            catch (Exception ex)
            {
                Log.SendException("Exception thrown in call to Parser.Parse.", ex);
                return null;
            }
            finally
            {
                CodeRush.EditorIdleMonitor.ResumeIdleTimer();
            }
        }

        public LanguageElement Parse(string fileName)
        {
            return this.Parse(fileName, System.Text.Encoding.Default);
        }

        /// <summary>
        /// Parses straight from disk without a TextDocument, so BeforeParse and AfterParse carry
        /// null for the document. A missing file returns null without logging.
        /// </summary>
        public LanguageElement Parse(string fileName, System.Text.Encoding encoding)
        {
            if (!System.IO.File.Exists(fileName))
                return null;

            try
            {
                ParserBase activeParser = GetParserFromFileExt(System.IO.Path.GetExtension(fileName));
                if (activeParser == null)
                    return null;

                if (IsLanguageDisabled(activeParser.Language) || CodeRushIsDisabledForSolution())
                {
                    // CR should skip any processing of languageIds
                    // that are disabled by calling by DisableLanguage.
                    return null;
                }

                EventNexus.OnBeforeParse(fileName, null);
                LanguageElement result = activeParser.ParseFile(fileName, encoding);
                // The parse errors are cloned, because the parser reuses its error list on the
                // next parse.
                EventNexus.OnAfterParse(fileName, null, result, activeParser.ParseErrors.GetClonedErrorList());
                return result;
            }
            catch (Exception ex)
            {
                Log.SendException("Exception thrown in call to Parser.Parse.", ex);
                return null;
            }
        }

        /// <summary>
        /// Performs a complete parse of TextDocument 'document', regardless of User-specified option preference.
        /// </summary>
        /// <param name="document">The TextDocument to parse.</param>
        public void ParseDocument(TextDocument document)
        {
            if (document == null)
                return;
            // The incremental engine is preferred when one is available; otherwise the document is
            // parsed in full.
            if (IncParserEngine != null)
                IncParserEngine.ParseDocument(document);
            else
                document.FullParse();
        }

        public LanguageElement ParseString(string code, string languageID)
        {
            try
            {
                ParserBase parser = GetParserFromLanguageID(languageID);
                if (parser == null)
                    return null;

                if (IsLanguageDisabled(parser.Language) || CodeRushIsDisabledForSolution())
                {
                    // CR should skip any processing of languageIds
                    // that are disabled by calling by DisableLanguage.
                    return null;
                }

                return parser.ParseString(code);
            }
            catch (Exception ex)
            {
                Log.SendException("Exception thrown in call to Parser.Parse.", ex);
                return null;
            }
        }
        #region ParseExpression

        /// <summary>
        /// Returns a Expression hierarchy representing those portions of the string 'expression' syntactically understood by the active parser.
        /// <remarks>expression string must be representative of syntax fragments understandable by the current language's expression parser. Starts parsing at (1,1).</remarks>
        /// </summary>
        /// <param name="expression">The string to parse for expression data.</param>
        /// <returns>An expression hierarchy representing the string 'expression'. null upon failure</returns>
        public Expression ParseExpression(string expression)
        {
            return this.ParseExpression(expression, 1, 1);
        }

        /// <summary>
        /// Returns a Expression hierarchy representing those portions of the string 'expression' syntactically understood by the active parser.
        /// <remarks>expression string must be representative of syntax fragments understandable by the current language's expression parser.</remarks>
        /// </summary>
        /// <param name="expression">The string to parse for expression data.</param>
        /// <param name="startLine">What line in the document text that expression starts.</param>
        /// <param name="startColumn">What column in the document text that expression starts.</param>
        /// <returns>An expression hierarchy representing the string 'expression'. null upon failure</returns>
        public Expression ParseExpression(string expression, int startLine, int startColumn)
        {
            return this.ParseExpression(expression, startLine, startColumn, this.Active);
        }
        /// <summary>
        /// Returns a Expression hierarchy representing those portions of the string 'expression' syntactically understood by the parser for languageID.
        /// <remarks>expression string must be representative of syntax fragments understandable by expression parsers from the language indicated by languageID.</remarks>
        /// </summary>
        /// <param name="expression">The string to parse for expression data.</param>
        /// <param name="startLine">What line in the document text that expression starts.</param>
        /// <param name="startColumn">What column in the document text that expression starts.</param>
        /// <param name="languageID">The string representation of the language used to parse expression.</param>
        /// <returns>An expression hierarchy representing the string 'expression'. null upon failure</returns>
        public Expression ParseExpression(string expression, int startLine, int startColumn, string languageID)
        {
            ExpressionParserBase parser = GetExpressionParser(languageID);
            if (parser == null)
                return null;

            // parser.Parser may be null. In that case only the solution-level disable is checked.
            if ((parser.Parser != null && IsLanguageDisabled(parser.Parser.Language)) || CodeRushIsDisabledForSolution())
            {
                // CR should skip any processing of languageIds
                // that are disabled by calling by DisableLanguage.
                return null;
            }

            DevExpress.CodeRush.StructuralParser.SourceStringReader reader = new DevExpress.CodeRush.StructuralParser.SourceStringReader(expression, startLine, startColumn);
            Expression result = null;

            try
            {
                result = parser.Parse(reader);
            }
            catch (Exception ex)
            {
                // On failure, this logs and returns null instead of rethrowing.
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(string.Format("Exception when parsing expression from string {0}", expression), ex);
            }

            return result;
        }
        #endregion
        /// <summary>
        /// Returns a Expression hierarchy representing those portions of the string 'expression' syntactically understood by the parser for languageID.
        /// <remarks>expression string must be representative of syntax fragments understandable by expression parsers from the language indicated by languageID.</remarks>
        /// </summary>
        /// <param name="expression">The string to parse for expression data.</param>
        /// <param name="startLine">What line in the document text that expression starts.</param>
        /// <param name="startColumn">What column in the document text that expression starts.</param>
        /// <param name="languageID">The string representation of the language used to parse expression.</param>
        /// <returns>An expression hierarchy representing the string 'expression'. null upon failure</returns>
        public Expression ParseTypeReferenceExpression(string expression, int startLine, int startColumn, string languageID)
        {
            ExpressionParserBase parser = GetExpressionParser(languageID);
            if (parser == null)
                return null;

            if ((parser.Parser != null && IsLanguageDisabled(parser.Parser.Language)) || CodeRushIsDisabledForSolution())
            {
                // CR should skip any processing of languageIds
                // that are disabled by calling by DisableLanguage.
                return null;
            }
            
            DevExpress.CodeRush.StructuralParser.SourceStringReader reader = new DevExpress.CodeRush.StructuralParser.SourceStringReader(expression, startLine, startColumn);
            Expression result = null;

            try
            {
                result = parser.ParseTypeReferenceExpression(reader);
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(string.Format("Exception when parsing expression from string {0}", expression), ex);
            }

            return result;
        }
        /// <summary>
        /// Removes the keyword escape characters from an identifier name.
        /// </summary>
        /// <param name="identifier">The identifier name with or without escape characters.</param>
        public void RemoveKeywordEscapeCharactersFromIdentifier(ref string identifier)
        {
            this.RemoveKeywordEscapeCharactersFromIdentifier(ref identifier, this.ActiveExtension);
        }

        /// <summary>
        /// Removes the keyword escape characters from an identifier name.
        /// </summary>
        /// <param name="identifier">The identifier name with or without escape characters.</param>
        public void RemoveKeywordEscapeCharactersFromIdentifier(ref string identifier, string languageID)
        {
            this.RemoveKeywordEscapeCharactersFromIdentifier(ref identifier, GetLanguageExtension(languageID));
        }

        /// <summary>
        /// Removes the keyword escape characters from an identifier name.
        /// </summary>
        /// <param name="identifier">The identifier name with or without escape characters.</param>
        public void RemoveKeywordEscapeCharactersFromIdentifier(ref string identifier, LanguageExtensionBase extension)
        {
            if (extension == null)
                return;

            if (extension.SupportsIdentifierFromKeyword)
                extension.OnRemoveKeywordEscapeCharactersFromIdentifier(ref identifier);
        }
        #region GenerateExpressionCode
        public string GenerateExpressionCode(Expression expression, string languageID)
        {
            return this.GenerateElement(expression, languageID);
        }

        public string GenerateExpressionCode(Expression expression)
        {
            return GenerateExpressionCode(expression, this.Active);
        }
        #endregion

        #region GenerateXmlCode
        public string GenerateXmlCode(XmlDocComment xmlComment, string languageID)
        {
            // Only an empty ID is rejected here. A null ID reaches the lookup, which returns null,
            // so the result is again empty.
            if (xmlComment == null || languageID == string.Empty)
                return string.Empty;
            XmlCodeGenBase xmlCodeGen = GetXmlCodeGenerator(languageID);

            if (xmlCodeGen != null)
            {
                return xmlCodeGen.GenerateCode(xmlComment);
            }
            else
                return string.Empty;
        }
        public string GenerateXmlCode(XmlDocComment xmlComment)
        {
            return GenerateXmlCode(xmlComment, this.Active);
        }
        #endregion

        #region GenerateElement
        public string GenerateElement(LanguageElement element)
        {
            return this.GenerateElement(element, this.Active);
        }

        public string GenerateElement(LanguageElement element, bool saveFormat)
        {
            return GenerateElement(element, Active, 0, saveFormat);
        }

        public string GenerateElement(LanguageElement element, int precedingWhiteSpaceCount)
        {
            return this.GenerateElement(element, this.Active, precedingWhiteSpaceCount);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GenerateElement(LanguageElement element, GenArgs args)
        {
            // The GenArgs overload is the only path that forwards GeneratingInSupportElement and
            // GenCommentsFromToken to the generator.
            if (element == null || args == null || args.IsEmptyLanguage)
                return string.Empty;

            CodeGen codeGen = GetCodeGenerator(args.LanguageId);
            if (codeGen == null)
                return string.Empty;

            codeGen.SaveFormat = args.SaveFormat;
            codeGen.GeneratingInSupportElement = args.GeneratingInSupportElement;
            codeGen.GenCommentsFromToken = args.GenCommentsFromToken;

            return codeGen.GenerateCode(element, args.CalculateIndent);
        }

        public string GenerateElement(LanguageElement element, string languageID)
        {
            return this.GenerateElement(element, languageID, 0);
        }

        public string GenerateElement(LanguageElement element, string languageID, bool calculateIndent)
        {
            return GenerateElement(element, languageID, calculateIndent, false);
        }

        public string GenerateElement(LanguageElement element, string languageID, bool calculateIndent, bool saveFormat)
        {
            return GenerateElement(element, new GenArgs(saveFormat, calculateIndent, languageID));
        }

        public string GenerateElement(LanguageElement element, string languageID, int precedingWhiteSpaceCount)
        {
            return GenerateElement(element, languageID, precedingWhiteSpaceCount, false);
        }

        public string GenerateElement(LanguageElement element, 
            string languageID, 
            int precedingWhiteSpaceCount, bool saveFormat)
        {
            // The generator is shared per language. SaveFormat is set on it before each call and
            // never reset, so it carries over to the next caller.
            if (element == null || languageID == string.Empty)
                return string.Empty;

            CodeGen codeGen = GetCodeGenerator(languageID);
            if (codeGen != null)
            {
                codeGen.SaveFormat = saveFormat;
                return codeGen.GenerateCode(element, precedingWhiteSpaceCount);
            }
            return string.Empty;
        }
        public string GenerateElement(LanguageElement element, LanguageExtensionBase language)
        {
            return GenerateElement(element, language, 0);
        }
        public string GenerateElement(LanguageElement element, LanguageExtensionBase language, int precedingWhiteSpaceCount)
        {
            if (element == null || language == null)
                return string.Empty;
            CodeGen codeGen = GetCodeGenerator(language);
            if (codeGen != null)
                return codeGen.GenerateCode(element, precedingWhiteSpaceCount);
            return string.Empty;
        }
        #endregion

        #region IntroduceComments
        public void IntroduceComments(ParserContext parserContext)
        {
            this.IntroduceComments(parserContext.Document.Parser, parserContext.SourceFile, parserContext.Comments);
        }

        /// <summary>
        /// Parses a string in any language, detecting comments and adding them to the code hierarchy.
        /// </summary>
        /// <param name="context">The owner of the comments.</param>
        /// <param name="comments">The comments to add to the owner.</param>
        public void IntroduceComments(LanguageElement context, CommentCollection comments)
        {

            ParserBase parser = ActiveParser;
            IntroduceComments(parser, context, comments);
        }

        /// <summary>
        /// Parses a string in any language, detecting comments and adding them to the code hierarchy.
        /// </summary>
        /// <param name="parser">The parser to use to introduce comments.</param>
        /// <param name="context">The owner of the comments.</param>
        /// <param name="comments">The comments to add to the owner.</param>
        public void IntroduceComments(ParserBase parser, LanguageElement context, CommentCollection comments)
        {
            if (parser == null)
            {
                Log.SendWarning("Can't add comments to node. parser parameter to IntroduceComments is null.");
                return;
            }
            parser.IntroduceComments(context, comments);
        }
        #endregion

        /// <summary>
        /// Creates a LanguageElement of a specific language (from type).
        /// </summary>
        /// <param name="type">The LanguageElementType of the new LanguageElement.</param>
        /// <returns>The created LanguageElement.</returns>
        public LanguageElement CreateLanguageElement(LanguageElementType type)
        {
            LanguageElement result = null;
            if ((_ActiveExtension != null) && _ActiveExtension.SupportsCreateLanguageElement)
                _ActiveExtension.OnCreateLanguageElement(type, ref result);

            return result;
        }

        /// <summary>
        /// Creates a LanguageElement of a specific language (from type).
        /// </summary>
        /// <param name="language">The language to return a LanguageElement for.</param>
        /// <param name="type">The LanguageElementType of the new LanguageElement.</param>
        /// <returns>The created LanguageElement.</returns>
        public LanguageElement CreateLanguageElement(string language, LanguageElementType type)
        {
            LanguageElement result = null;
            LanguageExtensionBase le = GetLanguageExtension(language);

            if ((le != null) && le.SupportsCreateLanguageElement)
                le.OnCreateLanguageElement(type, ref result);

            return result;
        }

        /// <summary>
        /// An unknown language is treated as case-sensitive, the stricter choice for name
        /// comparisons.
        /// </summary>
        public bool IsCaseSensitiveLanguage(string language)
        {
            LanguageExtensionBase le = GetLanguageExtensionWithoutMapping(language);
            if (le == null)
                return true;
            return le.IsCaseSensitive;
        }

        /// <summary>
        /// Referenced-assembly elements and unknown elements are case-sensitive. ASPX tag fields,
        /// or elements directly inside them, are not.
        /// </summary>
        public bool IsLanguageCaseSensitive(IElement node)
        {
            if (node == null)
                return true;
            if (node.InReferencedAssembly)
                return true;

            IFieldElement fieldNode = node as IFieldElement;
            if (fieldNode == null)
                fieldNode = node.Parent as IFieldElement;
            if (fieldNode != null && fieldNode.IsAspxTag)
                return false;

            LanguageExtensionBase le = GetLanguageExtension(node.FirstFile as SourceFile);
            string currentLanguageID = string.Empty;
            if (le != null)
                currentLanguageID = le.LanguageID;
            string nodeLanguageID = GetLanguageID(node);

            // if languages are the same, then you can get quick results, without enqueries in IsCaseSensitiveLanguage() call
            if (string.Compare(currentLanguageID, nodeLanguageID, false) == 0)
                return le != null && le.IsCaseSensitive;
            return IsCaseSensitiveLanguage(nodeLanguageID);
        }

        /// <summary>
        /// Tokenizes a string according to the currently active language.
        /// </summary>
        /// <param name="text">The string to be tokenized.</param>
        /// <returns>A TokenCollection containing the tokenized text.</returns>
        public TokenCollection GetTokens(string text)
        {
            return GetTokens(text, this.Active);
        }

        /// <summary>
        /// Tokenizes a string according to the currently active language.
        /// </summary>
        /// <param name="text">The string to be tokenized.</param>
        /// <param name="language">A string representing the language to tokenize the text with.</param>
        /// <returns>A TokenCollection containing the tokenized text.</returns>
        public TokenCollection GetTokens(string text, string language)
        {
            return this.GetTokens(text, GetLanguageExtension(language));
        }

        /// <summary>
        /// Tokenizes a string according to a language given in the LanguageExtension.
        /// </summary>
        /// <param name="text">The string to be tokenized.</param>
        /// <param name="extension">The language extension base to tokenize the text with.</param>
        /// <returns>A TokenCollection containing the tokenized text.</returns>
        public TokenCollection GetTokens(string text, LanguageExtensionBase extension)
        {
            if ((text == null) || (extension == null) || !extension.SupportsGetTokens)
                return new TokenCollection();
            return extension.OnGetTokens(text);
        }

        /// <summary>
        /// Returns whether a token represents a comment, etc.
        /// </summary>
        /// <param name="token">The token to inspect.</param>
        /// <returns>Determined using the active language.</returns>
        public string GetTokenCategory(Token token)
        {
            return GetTokenCategory(token, this.Active);
        }

        /// <summary>
        /// Returns whether a token represents a comment, etc.
        /// </summary>
        /// <param name="token">The token to inspect.</param>
        /// <param name="language">The language to determine the token category with.</param>
        /// <returns>The category the token falls into.</returns>
        public string GetTokenCategory(Token token, string language)
        {
            return GetTokenCategory(token, GetLanguageExtension(language));
        }

        /// <summary>
        /// Returns whether a token represents a comment, etc.
        /// </summary>
        /// <param name="token">The token to inspect.</param>
        /// <param name="extension">The language to determine the token category with.</param>
        /// <returns>The category the token falls into.</returns>
        public string GetTokenCategory(Token token, LanguageExtensionBase extension)
        {
            if ((token == null) || (extension == null) || !extension.SupportsGetTokenCategory)
                return string.Empty;
            return extension.OnGetTokenCategory(token);
        }

        #region GetSupportedFileExtensions

        /// <summary>
        /// Returns a list of file extensions for the indicated language.
        /// </summary>
        /// <param name="languageID">The string represents the language to query.</param>
        /// <returns>The string containig the file extensions. </returns>
        public string GetSupportedFileExtensions(string languageID)
        {
            LanguageExtensionBase le = GetLanguageExtension(languageID);
            if (le != null)
                return le.SupportedFileExtensions;
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Returns the languageID of the specified project.
        /// </summary>
        public string GetProjectLanguageID(EnvDTE.Project project)
        {
            // Asks every known language's extension whether it owns the project. The first match
            // in sorted ID order wins.
            if (project == null)
                return string.Empty;

            ArrayList allKnownLanguages = AllKnownLanguages;
            if (allKnownLanguages == null)
                return string.Empty;

            int count = allKnownLanguages.Count;
            for (int i = 0; i < count; i++)
            {
                string languageID = (string)allKnownLanguages[i];
                LanguageExtensionBase le = GetLanguageExtension(languageID);
                if (le != null)
                    if (le.SupportsCheckProject)
                    {
                        bool result = false;
                        le.OnCheckProject(project, ref result);
                        if (result)
                            return languageID;
                    }
            }
            // A language whose documents have not been active yet is asked through its registered extension.
            foreach (PlugInExtension extension in CodeRush.PlugInExtensions["Language"])
            {
                LanguageExtensionBase le = extension as LanguageExtensionBase;
                bool result = false;
                if (le != null && le.SupportsCheckProject)
                    le.OnCheckProject(project, ref result);
                if (result)
                    return le.LanguageID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the ProjectLoader for the specified project.
        /// </summary>
        /// <param name="project">The project to query.</param>
        /// <returns>The ProjectLoader for the language of the project.</returns>
        public ProjectLoaderBase GetProjectLoader(EnvDTE.Project project)
        {
            string languageID = GetProjectLanguageID(project);
            LanguageExtensionBase le = GetLanguageExtension(languageID);
            return GetProjectLoader(le);
        }

        public ProjectLoaderBase GetProjectLoader(string languageID)
        {
            return this.GetProjectLoader(GetLanguageExtension(languageID));
        }

        public ProjectLoaderBase GetProjectLoader(LanguageExtensionBase extension)
        {
            if (extension == null)
                return null;
            if (extension.SupportsProjectLoader)
                return extension.OnGetProjectLoader();
            return null;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReloadProjectOptions(ProjectElement project)
        {
            if (project == null)
                return;
            EnvDTE.Project ep = GetActiveEnvDTEProject(project);
            if (ep == null)
                return;

            ProjectLoaderBase projectLoader = GetProjectLoader(ep);
            if (projectLoader == null)
                return;
            projectLoader.ReloadOptions(project, ep);
        }

        /// <summary>
        /// Returns the referenced EnvDTE project given a ZenmeRix project.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static EnvDTE.Project GetActiveEnvDTEProject(ProjectElement project)
        {
            // Matches on FullName with an exact, case-sensitive comparison. project is
            // null-checked only after the solution's projects have been enumerated.
            Solution solution = CodeRush.ApplicationObject.Solution;
            if (solution == null)
                return null;
            ArrayList envDTEProjects = EnvDTEUtils.GetProjects(solution);
            if (project == null)
                return null;
            int count = envDTEProjects.Count;
            string projName = project.FullName;
            for (int i = 0; i < count; i++)
            {
                EnvDTE.Project dteProj = envDTEProjects[i] as EnvDTE.Project;
                if (dteProj != null)
                {
                    string current = dteProj.FullName;
                    if (current == projName)
                        return dteProj;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the appropriate ProjectElement given a relevant Project
        /// </summary>
        /// <param name="project">The Project to query.</param>
        /// <returns>The appropriate ProjectElement if sucessful; otherwise null</returns>
        public ProjectElement LoadProject(EnvDTE.Project project)
        {
            // Miscellaneous-files projects always use the base loader. For other projects a
            // missing language loader falls back to it too. Load exceptions are logged and return
            // null.
            if (project == null)
                return null;

            if (EnvDTEUtils.IsMiscProject(project))
                return LoadMiscProject(project);

            string languageID = GetProjectLanguageID(project);

            ProjectLoaderBase projectLoader = GetProjectLoader(languageID);
            if (projectLoader == null)
                projectLoader = new ProjectLoaderBase();

            ProjectElement result = null;
            try
            {
                result = projectLoader.LoadProject(project);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }

            return result;
        }

        /// <summary>
        /// Generates a comment with the language comment syntax, based on some source text.
        /// </summary>
        /// <param name="text">The text to generate a comment from.</param>
        /// <returns>The generated comment.</returns>
        public string GetComment(string text)
        {
            return GetComment(text, Active);
        }

        /// <summary>
        /// Generates a comment with the language comment syntax, based on some source text.
        /// </summary>
        /// <param name="text">The text to generate a comment from.</param>
        /// <param name="languageID">The language that determines the output format.</param>
        /// <returns>The generated comment.</returns>
        public string GetComment(string text, string languageID)
        {
            // The comment type is left undefined so the generator picks the language's default
            // comment form.
            Comment node = new DevExpress.CodeRush.StructuralParser.Comment();
            node.Name = text;
            node.CommentType = CommentType.Undefined;
            return GenerateElement(node, languageID);
        }

        #region Identifier language checks
        /// <summary>
        /// Determines if the string represents the C# language.
        /// </summary>
        public bool IsCSharpLanguage(string languageID)
        {
            return languageID == "CSharp";
        }

        /// <summary>
        /// Determines if the string represents the CSS language.
        /// </summary>
        public bool IsCssLanguage(string languageID)
        {
            return languageID == STR_CSS;
        }

        /// <summary>
        /// Determines if the string represents the Basic language.
        /// </summary>
        public bool IsBasicLanguage(string languageID)
        {
            return languageID == "Basic";
        }

        /// <summary>
        /// Determines if the string represents the Javascript language.
        /// </summary>
        public bool IsJavaScriptLanguage(string languageID)
        {
            return languageID == STR_JavaScript;
        }

        /// <summary>
        /// Determines if the string represents the C / C++ language.
        /// </summary>
        public bool IsCPlusPlusLanguage(string languageID)
        {
            return languageID == "C/C++";
        }

        /// <summary>
        /// Returns true if the language supplied is HTML/XML.
        /// </summary>
        public bool IsHTML_XMLLanguage(string languageID)
        {
            return languageID == "HTML/XML";
        }

        /// <summary>
        /// Returns true if the language supplied is XML (the HTML a subset)
        /// </summary>
        public bool IsXMLLanguage(string languageID)
        {
            return languageID == STR_XML;
        }

        public bool IsXAMLLanguage(string languageID)
        {
            return languageID == "XAML";
        }

        /// <summary>
        /// Returns true if the language supplied is HTML.
        /// </summary>
        public bool IsHtmlLanguage(string languageID)
        {
            return languageID == STR_HTML;
        }

        /// <summary>
        /// Determines if the string represents HTML/XML, HTML or XML.
        /// </summary>
        public bool IsHtmlOrXmlLanguage(string languageID)
        {
            return IsHTML_XMLLanguage(languageID) || IsHtmlLanguage(languageID) || IsXMLLanguage(languageID);
        }

        /// <summary>
        /// Determines if the string represents the Plain Text language.
        /// </summary>
        public bool IsPlainTextLanguage(string languageID)
        {
            return languageID == STR_PlainText;
        }

        /// <summary>
        /// Determines if the string represents the Visual J# language.
        /// </summary>
        public bool IsVisualJSharpLanguage(string languageID)
        {
            return languageID == "Visual JSharp";
        }

        /// <summary>
        /// A C/C++ language with no active project is assumed native.
        /// </summary>
        bool IsNativeCPlusPlusProject()
        {
            if (!IsCPlusPlus)
                return false;
            ProjectElement project = CodeRush.Source.ActiveProjectWithoutParse;
            if (project == null)
                return true;
            return project.HasNativeCompileOptions;
        }
        #endregion

        /// <summary>
        /// Returns true if the expression represents a Basic and is an event parsed in syntax compatible form; otherwise false.
        /// </summary>
        /// <param name="expression">The element with the name to check for a "basic event like" syntax.</param>
        /// <returns>True if the element is a basic event in syntax compatible form; otherwise false.</returns>
        /// <remarks>example: Basic Event expression with syntax like [Name] + "Event"; basic events will parse as a member reference expression with the name [Name]Event.</remarks>
        public bool IsBasicEventExpression(IExpression expression)
        {
            return !string.IsNullOrEmpty(GetBasicEventName(expression));
        }

        /// <summary>
        /// Returns name for basic event expression when specified expression is a basic event..
        /// </summary>
        /// <param name="expression">The element with the name to check for a "basic event like" syntax.</param>
        /// <returns>Returns name for basic event expression when specified expression is a basic event..</returns>
        /// <remarks>
        /// example: Basic Event expression with syntax like [Name] + "Event" <br/>
        /// return: [Name] or String.empty</remarks>
        public string GetBasicEventName(IExpression expression)
        {
            if (expression == null)
                return string.Empty;
            string languageID = GetLanguageID(expression);
            if (!IsBasicLanguage(languageID))
                return string.Empty;
            string name = expression.Name;
            if (string.IsNullOrEmpty(name) || !name.EndsWith("Event"))
                return string.Empty;
            // Strips the trailing "Event" (5 characters); for example, "ClickEvent" becomes
            // "Click". A name that is exactly "Event" yields an empty string.
            return name.Remove(name.Length - 5, 5);
        }

        /// <summary>
        /// Returns the Type access operator for the languageID.
        /// </summary>
        /// <returns>Examples include "." or "::"</returns>
        public string GetTypeAccessOperator(string languageID)
        {
            LanguageExtensionBase le = GetLanguageExtension(languageID);
            return GetTypeAccessOperator(le);
        }

        /// <summary>
        /// Returns the Type access operator for the languageID.
        /// </summary>
        /// <returns>Examples include "." or "::"</returns>
        public string GetTypeAccessOperator(LanguageExtensionBase extension)
        {
            if (extension == null || extension.TypeAccessOperator == null)
                return string.Empty;
            return extension.TypeAccessOperator;
        }
    }
}
