/*
 * CodeRush plug-in that loads user and system regular expression alias collections from options
 * storage, publishes them on CodeRush.RegEx, registers itself as the regex engine and serves three
 * tutorial pages through RegExDoc. In InitializePlugIn the aliases are loaded before RegExDoc is
 * created, because its constructor calls GetAliases and GetSystemAliases, which index the fields
 * those loads set. An options change reloads the affected alias set. A document language change
 * swaps in the per-language collections and moves the documentation to that language.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;

namespace DX_RegExAliasOptions
{
    public class RegExPlugIn : StandardPlugIn, IRegExEngine
    {
        RegExAliasLanguages _AliasLanguages;
        RegExAliasLanguages _SystemAliasLanguages;
        TutorialContentProvider cntAllSystemRegex;
        TutorialContentProvider cntAllUserRegex;
        TutorialContentProvider cntRegEx;
        RegExDoc _Doc;
        public RegExPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            LoadStandardAliases();
            LoadSystemAliases();
            // Register RegEx engine
            CodeRush.Interfaces.RegisterRegExEngine(this);
            // implement docs
            InitializeDocs();
        }

        private void InitializeComponent()
        {
            this.cntAllSystemRegex = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            this.cntAllUserRegex = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            this.cntRegEx = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            ((System.ComponentModel.ISupportInitialize)(this.cntAllSystemRegex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntAllUserRegex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntRegEx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cntAllSystemRegex
            // 
            this.cntAllSystemRegex.ContentName = "AllSystemRegExDoc";
            this.cntAllSystemRegex.Register = true;
            this.cntAllSystemRegex.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntAllSystemRegex_GetContent);
            // 
            // cntAllUserRegex
            // 
            this.cntAllUserRegex.ContentName = "AllUserRegExDoc";
            this.cntAllUserRegex.Register = true;
            this.cntAllUserRegex.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntAllUserRegex_GetContent);
            // 
            // cntRegEx
            // 
            this.cntRegEx.ContentName = "RegExDoc";
            this.cntRegEx.Register = true;
            this.cntRegEx.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntRegEx_GetContent);
            // 
            // RegExPlugIn
            // 
            this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.RegExPlugIn_DocumentLanguageChanged);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.PlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.cntAllSystemRegex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntAllUserRegex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntRegEx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        /// <summary>
        /// Creates a new RegExAliasLanguages on each call; the empty-string key holds the
        /// collection assigned to CodeRush.RegEx.Aliases.
        /// </summary>
        void InitStandardAliases()
        {
            _AliasLanguages = new RegExAliasLanguages(OptRegExAliases.GetCategory(), OptRegExAliases.GetPageName());
            CodeRush.RegEx.Aliases = _AliasLanguages[string.Empty];
        }
        void InitSystemAliases()
        {
            _SystemAliasLanguages = new RegExAliasLanguages(OptRegExSystemAliases.GetCategory(), OptRegExSystemAliases.GetPageName());
            CodeRush.RegEx.SystemAliases = _SystemAliasLanguages[string.Empty];
        }

        /// <summary>
        /// With no active language, the per-language collection is cleared to null rather than left
        /// as it was.
        /// </summary>
        void LoadStandardAliases()
        {
            InitStandardAliases();
            if (CodeRush.Language.Active != string.Empty)
                CodeRush.RegEx.AliasesLang = _AliasLanguages[CodeRush.Language.Active];
            else
                CodeRush.RegEx.AliasesLang = null;
        }

        void LoadSystemAliases()
        {
            InitSystemAliases();
            if (CodeRush.Language.Active != string.Empty)
                CodeRush.RegEx.SystemAliasesLang = _SystemAliasLanguages[CodeRush.Language.Active];
            else
                CodeRush.RegEx.SystemAliasesLang = null;
        }
        void InitializeDocs()
        {
            _Doc = new RegExDoc(this);
        }
        /// <summary>
        /// Each page is checked separately, so a change touching both pages reloads both sets.
        /// </summary>
        void PlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptRegExAliases)))
                LoadStandardAliases();
            if (ea.OptionsPages.Contains(typeof(OptRegExSystemAliases)))
                LoadSystemAliases();
        }

        /// <summary>
        /// An empty new language is ignored, leaving the previous per-language collections and
        /// documentation language in place.
        /// </summary>
        private void RegExPlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
        {
            if (ea.NewLanguage == "")
                return;
            CodeRush.RegEx.AliasesLang    = StandardAliases[ea.NewLanguage];
            CodeRush.RegEx.SystemAliasesLang = SystemAliases[ea.NewLanguage];
            _Doc.Language = ea.NewLanguage;
        }

        #region IRegExEngine Members

        /// <summary>
        /// Indexes the field directly, so it must run after the system aliases are loaded; unlike
        /// SystemAliases, it does not create the field.
        /// </summary>
        public AliasCollection GetSystemAliases(string language)
        {
            return _SystemAliasLanguages[language];
        }

        public AliasCollection GetAliases(string language)
        {
            return _AliasLanguages[language];
        }
        #endregion
        /// <summary>
        /// Creates the per-language storage on first use if it has not been loaded yet.
        /// </summary>
        public RegExAliasLanguages StandardAliases
        {
            get
            {
                if (_AliasLanguages == null)
                    InitStandardAliases();
                return _AliasLanguages;
            }
        }
        public RegExAliasLanguages SystemAliases
        {
            get
            {
                if (_SystemAliasLanguages == null)
                    InitSystemAliases();
                return _SystemAliasLanguages;
            }
        }

        private void cntAllSystemRegex_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            ea.Result = _Doc.GetAllSystemRegExDoc();
        }

        private void cntAllUserRegex_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            ea.Result = _Doc.GetAllUserRegExDoc();
        }

        /// <summary>
        /// Expects a "regex" parameter that holds the alias name to document.
        /// </summary>
        private void cntRegEx_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            ea.Result = _Doc.GetRegExDoc(ea.Params["regex"]);
        }
    }
}
