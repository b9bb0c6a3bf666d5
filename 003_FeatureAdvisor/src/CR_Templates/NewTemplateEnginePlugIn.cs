/*
 * Hosts a template engine inside the editor add-in framework. The plug-in creates and registers a
 * NewTemplateEngine when it is initialized, hands it two action hints, and unregisters it when it
 * is finalized. Editor events drive the rest: language changes refilter templates and reload
 * dynamic lists, key presses may close IntelliSense, and typed characters may be held back from
 * IntelliSense and inserted later. A right-click adds a context-menu button; that button, or the
 * Use Type in Templates action, takes the type at the caret, asks for a mnemonic in a dialog and
 * writes it into a custom dynamic list. The _Lists collection is shared state: it is reloaded from
 * storage, edited in place and saved back, and each save or reload clears the _MatchingLists
 * cache.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Templates {
    /// <summary>
    /// The components built in InitializeComponent are wired to the handlers below.
    /// InitializePlugIn must run before any handler that reads _TemplateEngine or _Doc, because
    /// both are assigned only there.
    /// </summary>
    public class NewTemplateEnginePlugIn : StandardPlugIn {

        public NewTemplateEnginePlugIn() : base() => InitializeComponent();
      
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Loading starts before the hints are attached and the engine is registered.
            _TemplateEngine = new NewTemplateEngine();
            _TemplateEngine.LoadTemplatesInBackground();

            // The hints were created by InitializeComponent when the constructor ran, so they
            // exist by the time they are handed to the engine here.
            _TemplateEngine.actHintCustomTemplate = actHintCustomTemplate;
            _TemplateEngine.actHntTemplateExpansion = actHntTemplateExpansion;

            CodeRush.Interfaces.RegisterTemplateEngine(_TemplateEngine);
            // _Doc wraps this same engine instance, so the tutorial content handlers read the
            // templates of the registered engine.
            _Doc = new TemplateDoc(_TemplateEngine);
            EventNexus.ActiveLanguageChanged += EventNexus_ActiveLanguageChanged;
            EventNexus.ZenmeRixUnloading += EventNexus_ZenmeRixUnloading;
        }

        /// <summary>
        /// Detaches the event handlers before unregistering the engine, so a late language change
        /// does not reach an engine that is no longer registered.
        /// </summary>
        public override void FinalizePlugIn() {
            EventNexus.ActiveLanguageChanged -= EventNexus_ActiveLanguageChanged;
            EventNexus.ZenmeRixUnloading -= EventNexus_ZenmeRixUnloading;
            CodeRush.Interfaces.UnregisterTemplateEngine();
            base.FinalizePlugIn();
        }

        // ZenmeRix-generated code...
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewTemplateEnginePlugIn));
            DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(new StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter2 = new DevExpress.CodeRush.Core.Parameter(new StringParameterType());
            this.cmdConvertTemplates = new DevExpress.CodeRush.Core.Action(this.components);
            this.actHntTemplateExpansion = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.actHintCustomTemplate = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.spOneTrailing = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
            this.cntLangTemplates = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            this.cntTemplateDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            this.cntTemplateCategoryDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            this.actExpandTemplateShift = new DevExpress.CodeRush.Core.Action(this.components);
            this.actExpandTemplate = new DevExpress.CodeRush.Core.Action(this.components);
            this.txtCmdSuppressActionHint = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.actUseTypeInTemplates = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdConvertTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntTemplateExpansion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHintCustomTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spOneTrailing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntLangTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntTemplateDoc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntTemplateCategoryDoc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actExpandTemplateShift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actExpandTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdSuppressActionHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actUseTypeInTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdConvertTemplates
            // 
            this.cmdConvertTemplates.ActionName = "ConvertTemplates";
            this.cmdConvertTemplates.ButtonText = "Convert Templates";
            this.cmdConvertTemplates.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.cmdConvertTemplates.ImageBackColor = System.Drawing.Color.Empty;
            this.cmdConvertTemplates.RegisterInCR = false;
            this.cmdConvertTemplates.ToolbarItem.ButtonIsPressed = false;
            this.cmdConvertTemplates.ToolbarItem.Image = null;
            this.cmdConvertTemplates.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdConvertTemplates_Execute);
            // 
            // actHntTemplateExpansion
            // 
            this.actHntTemplateExpansion.Color = System.Drawing.Color.DarkRed;
            this.actHntTemplateExpansion.DisplayLimit = 2;
            this.actHntTemplateExpansion.Feature = "Code Templates";
            this.actHntTemplateExpansion.OptionsPath = "Editor\\Templates";
            this.actHntTemplateExpansion.ResetDisplayCountOnStartup = false;
            this.actHntTemplateExpansion.Text = "Template";
            // 
            // actHintCustomTemplate
            // 
            this.actHintCustomTemplate.Color = System.Drawing.Color.DarkRed;
            this.actHintCustomTemplate.DisplayLimit = 2;
            this.actHintCustomTemplate.Feature = null;
            this.actHintCustomTemplate.OptionsPath = "Editor\\Templates";
            this.actHintCustomTemplate.ResetDisplayCountOnStartup = false;
            this.actHintCustomTemplate.Text = "Template Expansion";
            // 
            // spOneTrailing
            // 
            this.spOneTrailing.Description = resources.GetString("spOneTrailing.Description");
            parameter1.DefaultValue = "";
            parameter1.Description = resources.GetString("parameter1.Description");
            parameter1.Name = "Char";
            parameter1.Optional = true;
            this.spOneTrailing.Parameters.Add(parameter1);
            this.spOneTrailing.ProviderName = "OneTrailing";
            this.spOneTrailing.Register = true;
            this.spOneTrailing.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spOneTrailing_GetString);
            // 
            // cntLangTemplates
            // 
            this.cntLangTemplates.ContentName = "LanguageTemplates";
            this.cntLangTemplates.Description = "";
            this.cntLangTemplates.Register = true;
            this.cntLangTemplates.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntLangTemplates_GetContent);
            // 
            // cntTemplateDoc
            // 
            this.cntTemplateDoc.ContentName = "TemplateDoc";
            this.cntTemplateDoc.Description = "";
            this.cntTemplateDoc.Register = true;
            this.cntTemplateDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntTemplateDoc_GetContent);
            // 
            // cntTemplateCategoryDoc
            // 
            this.cntTemplateCategoryDoc.ContentName = "TemplateCategoryDoc";
            this.cntTemplateCategoryDoc.Description = "";
            this.cntTemplateCategoryDoc.Register = true;
            this.cntTemplateCategoryDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntTemplateCategoryDoc_GetContent);
            // 
            // actExpandTemplateShift
            // 
            this.actExpandTemplateShift.ActionName = "TemplateExpandShift";
            this.actExpandTemplateShift.ButtonText = "Expand Template";
            this.actExpandTemplateShift.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actExpandTemplateShift.Description = "Expands the template at the cursor.";
            this.actExpandTemplateShift.ImageBackColor = System.Drawing.Color.Empty;
            this.actExpandTemplateShift.ToolbarItem.ButtonIsPressed = false;
            this.actExpandTemplateShift.ToolbarItem.Image = null;
            this.actExpandTemplateShift.UseFeatureUI = false;
            this.actExpandTemplateShift.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actExpandTemplateShift_Execute);
            // 
            // actExpandTemplate
            // 
            this.actExpandTemplate.ActionName = "TemplateExpand";
            this.actExpandTemplate.ButtonText = "Expand Template";
            this.actExpandTemplate.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actExpandTemplate.Description = "Expands the template at the cursor.";
            this.actExpandTemplate.ImageBackColor = System.Drawing.Color.Empty;
            parameter2.DefaultValue = "";
            parameter2.Description = "The name of the template to expand.";
            parameter2.Name = "TemplateName";
            parameter2.Optional = true;
            this.actExpandTemplate.Parameters.Add(parameter2);
            this.actExpandTemplate.ToolbarItem.ButtonIsPressed = false;
            this.actExpandTemplate.ToolbarItem.Image = null;
            this.actExpandTemplate.UseFeatureUI = false;
            this.actExpandTemplate.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actExpandTemplate_Execute);
            this.actExpandTemplate.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpandTemplate_CheckAvailability);
            // 
            // txtCmdSuppressActionHint
            // 
            this.txtCmdSuppressActionHint.CommandName = "SuppressActionHint";
            this.txtCmdSuppressActionHint.Description = "Suppresses the action hint associated with a template expansion.";
            this.txtCmdSuppressActionHint.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdSuppressActionHint_Execute);
            // 
            // actUseTypeInTemplates
            // 
            this.actUseTypeInTemplates.ActionName = "Use Type in Templates";
            this.actUseTypeInTemplates.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actUseTypeInTemplates.ImageBackColor = System.Drawing.Color.Empty;
            this.actUseTypeInTemplates.ToolbarItem.ButtonIsPressed = false;
            this.actUseTypeInTemplates.ToolbarItem.Image = null;
            this.actUseTypeInTemplates.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actUseTypeInTemplates_Execute);
            // 
            // NewTemplateEnginePlugIn
            // 
            this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.NewTemplateEnginePlugIn_DocumentLanguageChanged);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.NewTemplateEnginePlugIn_OptionsChanged);
            this.EditorMouseDown += new DevExpress.CodeRush.Core.EditorMouseEventHandler(NewTemplateEnginePlugIn_EditorMouseDown);
            this.EditorMouseUp += new DevExpress.CodeRush.Core.EditorMouseEventHandler(NewTemplateEnginePlugIn_EditorMouseUp);
            this.EditorCharacterTyping += new DevExpress.CodeRush.Core.EditorCharacterTypingEventHandler(NewTemplateEnginePlugIn_EditorCharacterTyping);
            this.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.NewTemplateEnginePlugIn_KeyPressed);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdConvertTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntTemplateExpansion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHintCustomTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spOneTrailing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntLangTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntTemplateDoc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntTemplateCategoryDoc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actExpandTemplateShift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actExpandTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdSuppressActionHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actUseTypeInTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        // End of ZenmeRix-generated code

        #region Private Methods
        const string STR_Type = "Type";
        /// <summary>
        /// These are template variable names. GetCustomListFromCollection maps each one to the
        /// display name and comment of its custom list, and GetTypeNameForTemplate picks one by the
        /// number of generic parameters the type has.
        /// </summary>
        const string STR_GenericOneType = "Generic1Type";
        const string STR_GenericTwoType = "Generic2Type";
        const string STR_CustomTypes = "Custom Types";
        const string STR_CustomGenericOneTypes = "Custom Generic Types (one param)";
        const string STR_CustomGenericTwoTypes = "Custom Generic Types (two params)";
        const string STR_CustomGenericTwoTypesComment = "Custom Generics that accept two parameters.";
        const string STR_CustomGenericOneTypesComment = "Custom Generics that accept one parameter.";
        const string STR_CustomTypesComment = "Custom Types...";
        /// <summary>
        /// The provider name passed to every dynamic-list lookup in this class.
        /// </summary>
        const string STR_ListProviderName = "Core Lists";
        const string STR_UseTypeInTemplates = "Use Type in &Templates...";
        /// <summary>
        /// Joins the type name and the list name in the menu button's Tag. ehButton_Click splits on
        /// this character and requires exactly two parts, so a type name containing '|' makes the
        /// click do nothing.
        /// </summary>
        const char CHAR_ArgumentsSeparator = '|';
      
        const string STR_Core = "Core";
        const string STR_DynamicLists = "Dynamic Lists";
        /// <summary>
        /// The empty language ID, used to load and save the language-neutral dynamic lists.
        /// </summary>
        const string STR_Neutral = "";

        private DevExpress.CodeRush.Core.Action cmdConvertTemplates;
        private DevExpress.CodeRush.PlugInCore.ActionHint actHntTemplateExpansion;
        private DevExpress.CodeRush.PlugInCore.ActionHint actHintCustomTemplate;
        private DevExpress.CodeRush.Extensions.StringProvider spOneTrailing;
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Extensions.TutorialContentProvider cntLangTemplates;
        private DevExpress.CodeRush.Extensions.TutorialContentProvider cntTemplateDoc;
        private DevExpress.CodeRush.Extensions.TutorialContentProvider cntTemplateCategoryDoc;
        private NewTemplateEngine _TemplateEngine;
        private DevExpress.CodeRush.Core.Action actExpandTemplateShift;
        private DevExpress.CodeRush.Core.Action actExpandTemplate;
        private DevExpress.CodeRush.Core.TextCommand txtCmdSuppressActionHint;
        private TemplateDoc _Doc;
        /// <summary>
        /// Holds the context-menu button currently added, or null. RemoveButtonFromMenu deletes it
        /// before each new one is built, so at most one exists.
        /// </summary>
        private IMenuButton _Button;
        /// <summary>
        /// Set on a right mouse-button down and cleared after the matching mouse up has built the
        /// menu button.
        /// </summary>
        private bool _RightMouseButtonPressed;
        /// <summary>
        /// The working copy of the dynamic lists for a single language ID. Each
        /// ReloadListCollection replaces it, and SaveDynamicListCollection writes it back.
        /// </summary>
        private DynamicListCollection _Lists;
        private DevExpress.CodeRush.Core.Action actUseTypeInTemplates;
        /// <summary>
        /// Caches the lists matched by a template variable name, and _MatchingListsName records
        /// which name they were fetched for. Every reload or save sets the cache to null so that it
        /// is fetched again.
        /// </summary>
        private DynamicListCollection _MatchingLists;
        private string _MatchingListsName;
       
        /// <summary>
        /// If the lookup throws, lists stays null and null is passed to the engine.
        /// </summary>
        private void SetDynamicLists(string languageID) {
            LanguageDynamicLists lists = null;
            try {
                lists = CodeRush.DynamicLists.GetLanguageDynamicLists(STR_ListProviderName, languageID);
            }
            catch {}
            if (_TemplateEngine != null) {
                _TemplateEngine.SetDynamicLists(lists);
            }
        }

        /// <summary>
        /// Refilters templates and refreshes the engine's dynamic lists for the newly active
        /// language.
        /// </summary>
        private void EventNexus_ActiveLanguageChanged(System.EventArgs e) {
            DevExpress.CodeRush.Core.CodeRush.Templates.FilterTemplates(DevExpress.CodeRush.Core.CodeRush.Language.Active);
            SetDynamicLists(DevExpress.CodeRush.Core.CodeRush.Language.Active);
        }
        
        /// <summary>
        /// Deletes the context-menu button before unloading.
        /// </summary>
        private void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
            this.RemoveButtonFromMenu();
        }

        /// <summary>
        /// Replaces the selection with text, or inserts it at the caret when nothing is selected,
        /// and then moves the caret just past the inserted text. It returns at once for a null view
        /// or for null or empty text.
        /// </summary>
        private void InsertText(TextView textView, string text, bool keepSelection) {
            if (textView == null)
                return;
            if ((text == null) || (text.Length == 0))
                return;

            TextDocument textDocument = textView.TextDocument;
            TextViewSelection selection = textView.Selection;

            SourceRange selectionRange = selection.LogicalRange;
            SourcePoint startOfInsert = textView.Caret.SourcePoint;
            bool hadASelection = selection.Exists;
            SourcePoint startOfSelection = selectionRange.Start;

            // In overtype mode the range is widened by one character past its end, capped at the
            // line length, so the text overwrites the next character. For example, an end offset
            // of 10 on a line of length 10 stays at 10.
            if (CodeRush.VSSettings.OverType) {
                SourcePoint endOfSelection = selectionRange.End;
                selectionRange = new SourceRange(startOfSelection.Line, startOfSelection.Offset,
                                                 endOfSelection.Line, Math.Min(endOfSelection.Offset + 1, textView.LengthOfLine(endOfSelection.Line)));
            }

            // The insert position is taken before SetText changes the document. It is the
            // selection start when there was a selection, otherwise the caret position.
            int insertPosition;
            if (hadASelection)
                insertPosition = selection.StartPosition;
            else
                insertPosition = textView.Caret.Position;

            SourceRange undoSelection = textDocument.SetText(selectionRange, text);

            int textLength = text.Length;
            // For example, inserting "." at position 40 leaves the caret at 41.
            textView.Caret.MoveTo(insertPosition + textLength);

            // keepSelection takes effect only when there was no prior selection; in that case the
            // range returned by SetText is selected. Otherwise a prior selection is turned so that
            // its anchor is at the start, and then cleared.
            if (keepSelection && (!hadASelection))
                selection.Set(undoSelection);
            else {
                if (hadASelection) {
                    // reset
                    if (selection.AnchorIsAtEnd)
                        selection.SwapPoints();
                    selection.Clear();
                }
            }
        }

        /// <summary>
        /// True only when IntelliSense is showing and the engine's setting allows templates to
        /// expand while it is up.
        /// </summary>
        private bool AdvancedIntellisenseActive() {
            return CodeRush.Windows.IsIntellisenseActive
                && NewTemplateEngine.ShouldExpandTemplateWhileIntellisenseIsUp();
        }

        /// <summary>
        /// The signature used to marshal the deferred insertion through BeginInvoke.
        /// </summary>
        private delegate void EditorCharacterTypingInvokeCallback(TextView textView, char ch);

        /// <summary>
        /// Inserts the held-back character without keeping a selection, then shows IntelliSense
        /// again.
        /// </summary>
        private void EditorCharacterTypingCallback(TextView textView, char ch) {
            InsertText(textView, Convert.ToString(ch), false);
            CodeRush.Windows.DisplayIntellisense();
        }

        /// <summary>
        /// Reads templates from the template editor's storage and replaces only the CSharp entry of
        /// the engine's collection before storing it; the other languages are left as they are.
        /// </summary>
        private void cmdConvertTemplates_Execute(ExecuteEventArgs ea) {
            TemplateLanguageCollection newTemplates = TemplateLanguageCollection.CreateFromStorage(optTemplateEditor.Storage);
            _TemplateEngine.Templates["CSharp"] = newTemplates["CSharp"];
            _TemplateEngine.Templates.Store();
        }

        /// <summary>
        /// Availability is changed only when template expansion is suppressed: then the action is
        /// unavailable while IntelliSense is active. Otherwise ea.Available keeps the value it
        /// arrived with.
        /// </summary>
        private void actExpandTemplate_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
            if (CodeRush.Intellisense.Options.SuppressTemplateExpansion)
                ea.Available = !CodeRush.Intellisense.IsIntellisenseActive;
        }

        /// <summary>
        /// Clears any earlier suppression of the action hint. It then expands the template at the
        /// cursor when no TemplateName parameter is given, and the named template otherwise.
        /// </summary>
        private void actExpandTemplate_Execute(ExecuteEventArgs ea) {
            _TemplateEngine.ShouldSupressActionHint = false;
            string name = actExpandTemplate.Parameters.GetString("TemplateName");
            if ((name == "") || (name == null)) {
                ExpandTemplate(false);
                return;
            }

            CodeRush.Templates.ExpandTemplate(name);
        }

        /// <summary>
        /// Follows the same path as a nameless actExpandTemplate, but passes true for
        /// shiftKeyIsDown.
        /// </summary>
        private void actExpandTemplateShift_Execute(ExecuteEventArgs ea) {
            ExpandTemplate(true);
        }

        /// <summary>
        /// Reloads _Lists for the active language, which also drops the matching-list cache, and
        /// filters templates by the new language carried in the event.
        /// </summary>
        private void NewTemplateEnginePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea) {
            this.ReloadListCollection(CodeRush.Language.Active);
            CodeRush.Templates.FilterTemplates(ea.NewLanguage);
        }
        
        /// <summary>
        /// Every options change reloads the neutral lists and then the active-language lists.
        /// Templates are reloaded and refiltered only when the template editor page is among the
        /// changed pages, and an exception there is logged rather than passed on.
        /// </summary>
        private void NewTemplateEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            this.ReloadListCollection();
            if (ea.OptionsPages.Contains(typeof(CR_Templates.optTemplateEditor))) {
                try {
                    CodeRush.Templates.Reload();
                    _TemplateEngine.RefilterTemplates();
                }
                catch (Exception e) {
                    DevExpress.CodeRush.Diagnostics.Templates.Log.SendException(e);
                }
            }
        }
        
        /// <summary>
        /// Appends the Char parameter to the value unless the text right of the template already
        /// starts with it, so the expansion yields one trailing character rather than two. For
        /// example, with Char ";" a right text of ";" adds nothing, while ")" gets ";" appended.
        /// Whitespace is matched by kind, so a space is not appended before a tab.
        /// </summary>
        private void spOneTrailing_GetString(GetStringEventArgs ea) {
            char ch = '\u0000'; // NullChar
            char rightCh;

            if (ea.Parameters.Contains("Char")) {
                string s = ea.Parameters["Char"].ValueAsStr;
                ch = CodeRush.StrUtil.FirstChar(s);
            }

            // When no Char parameter is given, ch stays the null character and the value is left
            // unchanged.
            if (ch == '\u0000') // NullChar
                return;

            rightCh = CodeRush.StrUtil.FirstChar(CodeRush.Templates.RightText);

            if (Char.IsWhiteSpace(ch)) {
                if (!Char.IsWhiteSpace(rightCh))
                    ea.Value += Convert.ToString(ch);
            }
            else {
                if (rightCh != ch)
                    ea.Value += Convert.ToString(ch);
            }
        }
        
        /// <summary>
        /// Stores the language from the request in _Doc.Language. cntTemplateCategoryDoc_GetContent
        /// reuses that stored language, so category pages follow the last language listing that was
        /// requested.
        /// </summary>
        private void cntLangTemplates_GetContent(object aSender, TutorialContentEventArgs ea) {
            string doc = "";

            _Doc.Language = ea.Params["language"];

            TemplateCategoryCollection categories = _Doc.ObtainCategoryCollection(_Doc.Language);
            doc += _Doc.GetCategoriesListDoc(categories);

            ea.Result = doc;
        }

        /// <summary>
        /// Returns the documentation for one template within one category, both taken from the
        /// request parameters.
        /// </summary>
        private void cntTemplateDoc_GetContent(object aSender, TutorialContentEventArgs ea) {
            string template = ea.Params["template"];
            string category = ea.Params["category"];

            ea.Result = _Doc.GetTemplateDoc(template, category);
        }

        /// <summary>
        /// Finds the category by path among the categories of _Doc.Language, whatever the last
        /// language request set it to.
        /// </summary>
        private void cntTemplateCategoryDoc_GetContent(object aSender, TutorialContentEventArgs ea) {
            string doc = "";
            string path = ea.Params["path"];

            TemplateCategoryCollection categories = _Doc.ObtainCategoryCollection(_Doc.Language);
            TemplateCategory cat = _Doc.FindCategoryByPath(categories, path);
            doc += _Doc.GetCategoryDoc(cat);

            ea.Result = doc;
        }

        /// <summary>
        /// When a template expands, the triggering key is kept from the IDE. When nothing expands,
        /// the key is passed on so that it keeps its normal effect.
        /// </summary>
        private void ExpandTemplate(bool shiftKeyIsDown) {
            if (CodeRush.Templates.ExpandAtCursor(shiftKeyIsDown)) {
                CodeRush.Key.SendShortcutToIDE = false;
                return;
            }
            // Send the shortcut key to the IDE (tab/down arrow, etc...)
            CodeRush.Key.SendShortcutToIDE = true;
        }
        
        /// <summary>
        /// Succeeds only when CheckKeyString matches one of the listed punctuation keys, and
        /// returns the key's text through keyString.
        /// </summary>
        private bool KeyCanAcceptIntellisense(KeyPressedEventArgs ea, out string keyString) {
            char[] acceptableKeys = new char[] {'?', '#', '@', '%', '/', '\\', '[', '('};
            return ea.CheckKeyString(acceptableKeys, out keyString);
        }
        
        /// <summary>
        /// Trims the text left of the caret, appends the key and asks whether any template has that
        /// name. For example, a left text of "  p" with the key "?" looks up "p?". A blank left
        /// text never matches.
        /// </summary>
        private bool TemplateAtCaretWithKeyExists(string keyString) {
            string left = CodeRush.Caret.LeftText;
            left = left.Trim();
            if (CodeRush.StrUtil.IsNullOrEmpty(left))
                return false;

            string test = left + keyString;
            TemplateList list = CodeRush.Templates.Find(test, false);

            return (list != null) && (list.Count > 0);
        }

        /// <summary>
        /// Closes IntelliSense only when all of these hold: the IDE is version 2010 or later,
        /// IntelliSense is open, the key is one of the accepted ones, and the left text plus the
        /// key names a template.
        /// </summary>
        private void CloseIntellisenseIfNeeded(KeyPressedEventArgs ea) {
            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.v2010))
                return;
          
            if (!CodeRush.Windows.IsIntellisenseActive)
                return;

            string keyString;

            if (!KeyCanAcceptIntellisense(ea, out keyString))
                return;

            if (!TemplateAtCaretWithKeyExists(keyString))
                return;

            CodeRush.Documents.ActiveTextDocument.ActiveView.Intellisense.Close();
        }
        
        /// <summary>
        /// Removes any entry already named mnemonic and then adds the new one. When _Lists holds
        /// the list containing that entry, the entry is removed there and the lists are saved for
        /// the active language. When _Lists has no such list, the entry is removed from the neutral
        /// lists instead. Either way the neutral lists end up loaded, and the type is added under
        /// mnemonic to the custom list named by dynamicListName and saved as neutral.
        /// </summary>
        private void AddReplaceNewMnemonic(DynamicListCollection allMatchingLists, string typeName, string mnemonic, string dynamicListName) {
            if ((allMatchingLists == null) || CodeRush.StrUtil.IsNullOrEmpty(mnemonic))
                return;

            // try replacing existing in allLists
            bool removingMnemonicFailed = false;
            // Searches allMatchingLists, the lists fetched for the same template variable, rather
            // than _Lists.
            DynamicList mnemonicList = this.FindListWithMnemonic(allMatchingLists, mnemonic);

            if (mnemonicList != null) {
                if (!this.RemoveExistingMnemonicFromActiveList(mnemonicList, mnemonic))
                    removingMnemonicFailed = true;
            }
            if (mnemonicList != null) {
                if (!removingMnemonicFailed) {
                    this.SaveDynamicListCollection();
                    this.ReloadListCollection(STR_Neutral);
                }
                else {
                    // remove existing mnemonic from neutral list
                    this.RemoveExistingMnemonicFromNeutralList(mnemonic);
                }
            }
            else
                this.ReloadListCollection(STR_Neutral);


            // now add new entry
            int listIndex;
            // customList may be a newly built list with listIndex -1, which ReplaceCustomList
            // appends. Null means dynamicListName is not one of the three known variables.
            DynamicList customList = this.GetCustomListFromCollection(dynamicListName, out listIndex);
            if (customList == null)
                return;

            customList.Add(mnemonic, typeName);
            this.ReplaceCustomList(customList, listIndex);
            this.SaveDynamicListCollection(STR_Neutral);
        }

        /// <summary>
        /// Defaults to the list for non-generic types.
        /// </summary>
        private void AddTypeToTemplates(string typeName) {
            AddTypeToTemplates(typeName, STR_Type);
        }

        /// <summary>
        /// Loads the lists if none are loaded and proposes a mnemonic derived from the type name.
        /// It shows the dialog near the caret and, unless the dialog could not be built or was
        /// cancelled, stores the mnemonic the user confirmed.
        /// </summary>
        private void AddTypeToTemplates(string typeName, string dynamicListName) {
            if (CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return;

            if (_Lists == null)
                this.ReloadListCollection();

            string templateName = GetTemplateName(typeName);

            DynamicListCollection allMatchingLists = CodeRush.DynamicLists.Get(STR_ListProviderName, dynamicListName, CodeRush.Language.Active);

            // The using block disposes the dialog on every path, including the early return on
            // Cancel.
            using (FrmAddCustomTypeEntry frmAddCustTypeEntry = GetAddCustomTypeEntryForm(allMatchingLists, templateName, typeName)) {
                if (frmAddCustTypeEntry == null || frmAddCustTypeEntry.ShowDialog(DevExpress.CodeRush.Core.CodeRush.IDE) == DialogResult.Cancel)
                    return;

                string mnemonic = frmAddCustTypeEntry.Shortcut;
                AddReplaceNewMnemonic(allMatchingLists, typeName, mnemonic, dynamicListName);
            }
        }

        /// <summary>
        /// Rebuilt on each right-click. The old button is deleted first, and a new one is added
        /// only when the caret is on a type that can be added. Its Tag carries "typeName|listName"
        /// for ehButton_Click, for example "MyNamespace.Customer|Type".
        /// </summary>
        private void BuildContextMenuButton() {
            MenuBar mb = DevExpress.CodeRush.VSCore.Manager.Menus.Bars[VsCommonBar.Text];

            this.RemoveButtonFromMenu();

            string dynamicListName;
            string typeName = GetTypeNameForTemplate(out dynamicListName);
            if (CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return;

            _Button = mb.AddButton();
            _Button.Caption = STR_UseTypeInTemplates;
            _Button.Tag = string.Format("{0}{1}{2}", typeName, CHAR_ArgumentsSeparator, dynamicListName);

            _Button.Click += ehButton_Click;
        }

        private void RemoveButtonFromMenu() {
            if (_Button == null)
                return;

            _Button.Delete();
            _Button = null;
        }

        private string CharToLowerString(char c) {
            return Char.ToLower(c).ToString();
        }
       
        /// <summary>
        /// Returns the first list holding an entry whose Name equals the given text; both callers
        /// pass a mnemonic.
        /// </summary>
        private DynamicList FindListWithMnemonic(DynamicListCollection allMatchingLists, string typeName) {
            if (allMatchingLists == null || CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return null;

            foreach (DynamicList list in allMatchingLists)
                foreach (DynamicEntry entry in list.Entries.Values)
                    if (entry.Name == typeName)
                        return list;

            return null;
        }

        /// <summary>
        /// Climbs to the outermost enclosing type reference, so a caret on a type argument such as
        /// the int in List&lt;int&gt; yields the whole List&lt;int&gt;. It returns a clone of that
        /// reference.
        /// </summary>
        private TypeReferenceExpression GetActiveTypeReferenceExpression() {
            TypeReferenceExpression typeReferenceExpression = CodeRush.Source.Active as TypeReferenceExpression;
            if (typeReferenceExpression == null)
                return null;

            while (typeReferenceExpression.Parent is TypeReferenceExpression) {
                typeReferenceExpression = typeReferenceExpression.Parent as TypeReferenceExpression;
            }

            return typeReferenceExpression.Clone() as TypeReferenceExpression;
        }

        /// <summary>
        /// Returns null unless there is an active view and every input is present. The dialog is
        /// placed one line below the caret and shifted left by DistanceToEditPoint, converted to
        /// screen coordinates.
        /// </summary>
        private FrmAddCustomTypeEntry GetAddCustomTypeEntryForm(DynamicListCollection allMatchingLists, string templateName, string typeName) {
            TextView textView = CodeRush.TextViews.Active;
            if (CodeRush.StrUtil.IsNullOrEmpty(typeName)
                || textView == null
                || CodeRush.StrUtil.IsNullOrEmpty(templateName)
                || allMatchingLists == null)
                return null;

            FrmAddCustomTypeEntry frmAddCustTypeEntry = new FrmAddCustomTypeEntry(allMatchingLists);
            frmAddCustTypeEntry.TypeName = typeName;
            frmAddCustTypeEntry.Shortcut = templateName;

            Point point = textView.GetNearestVisiblePoint(CodeRush.Caret.Line, CodeRush.Caret.Offset);
            point.Y += textView.LineHeight;
            point.X -= frmAddCustTypeEntry.DistanceToEditPoint;
            Point screenLocation = textView.ToScreenPoint(point);
            frmAddCustTypeEntry.Location = screenLocation;

            return frmAddCustTypeEntry;
        }

        private DynamicList GetCustomListFromCollection(out int listIndex) {
            return GetCustomListFromCollection(STR_Type, out listIndex);
        }
      
        /// <summary>
        /// Maps a template variable name to its custom list's display name and comment, then
        /// returns the matching list from _Lists with its index and marks it as holding types. When
        /// none exists, a new list is built but not added, and listIndex stays -1 so that
        /// ReplaceCustomList appends it. Unknown variable names, or no loaded lists, give null.
        /// </summary>
        private DynamicList GetCustomListFromCollection(string variableName, out int listIndex) {
            listIndex = -1;
            if (_Lists == null)
                return null;

            string subcategoryName = string.Empty;
            string comment = string.Empty;

            switch (variableName) {
                case STR_Type:
                    subcategoryName = STR_CustomTypes;
                    comment = STR_CustomTypesComment;
                    break;

                case STR_GenericOneType:
                    subcategoryName = STR_CustomGenericOneTypes;
                    comment = STR_CustomGenericOneTypesComment;
                    break;

                case STR_GenericTwoType:
                    subcategoryName = STR_CustomGenericTwoTypes;
                    comment = STR_CustomGenericTwoTypesComment;
                    break;

                default:
                    // invalid type name
                    return null;
            }

            foreach (DynamicList list in _Lists) {
                if (list.DisplayName == subcategoryName) {
                    listIndex = _Lists.IndexOf(list);
                    if (!list.HoldsTypes)
                        list.HoldsTypes = true;

                    return list;
                }
            }

            return new DynamicList() { DisplayName = subcategoryName, TemplateVariable = variableName, Comment = comment, HoldsTypes = true };
        }

        /// <summary>
        /// Returns the first entry in the list whose Name equals templateName, or null.
        /// </summary>
        private DynamicEntry GetExistingEntryFromList(DynamicList customList, string templateName) {
            if (customList == null || CodeRush.StrUtil.IsNullOrEmpty(templateName))
                return null;

            foreach (DynamicEntry entry in customList.Entries.Values)
                if (entry.Name == templateName)
                    return entry;

            return null;
        }

        /// <summary>
        /// Matches by TemplateVariable and DisplayName rather than by reference, so a list obtained
        /// from a different collection can still be found in _Lists. _Lists must already be loaded.
        /// </summary>
        private int GetMnemonicListIndex(DynamicList mnemonicList) {
            if (mnemonicList == null)
                return -1;

            for (int i = 0; i < _Lists.Count; i++) {
                DynamicList list = _Lists[i];
                if ((list.TemplateVariable == mnemonicList.TemplateVariable)
                    && (list.DisplayName == mnemonicList.DisplayName)) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Strips any namespace at the last '.' and then abbreviates the rest. For example,
        /// "System.Collections.ArrayList" becomes "ArrayList" and then "al".
        /// </summary>
        private string GetTemplateName(string typeName) {
            if (String.IsNullOrEmpty(typeName))
                return string.Empty;

            int lastIndex = typeName.LastIndexOf(".");
            if (lastIndex != -1)
                return GetTemplateNameFromTypeName(typeName.Substring(lastIndex + 1));

            return GetTemplateNameFromTypeName(typeName);
        }

        /// <summary>
        /// Collects the capitals in lower case, so "StringBuilder" gives "sb".
        /// </summary>
        private string GetTemplateNameFromTypeName(string typeName) {
            string result = string.Empty;
            if (String.IsNullOrEmpty(typeName))
                return result;

            string typeBuilder = typeName;
            for (int i = 0; i < typeBuilder.Length; i++) {
                char c = typeBuilder[i];
                if (Char.IsUpper(c))
                    result += CharToLowerString(c);
            }

            // A name with no capitals falls back to its lowered first letter, so "foo" gives "f".
            if (result.Length == 0)
                result = CharToLowerString(typeName[0]);

            return result;
        }

        /// <summary>
        /// For a type reference at the caret, returns its full signature; generic references are
        /// regenerated as code text with their type arguments. When the caret instead sits on the
        /// name of a type declaration, it returns that declaration's RootNamespaceLocation. Any
        /// other position gives an empty string. typeArguments is set only for generic references
        /// that have arguments.
        /// </summary>
        private string GetTypeFullSignature(out ITypeReferenceExpressionCollection typeArguments) {
            typeArguments = null;
            TypeReferenceExpression typeReferenceExpression = this.GetActiveTypeReferenceExpression();
            if (typeReferenceExpression != null) {
                string fullSignature = typeReferenceExpression.FullSignature;
                if (!typeReferenceExpression.IsGeneric)
                    return fullSignature;

                ITypeReferenceExpressionCollection typeArgs = typeReferenceExpression.TypeArguments;
                if ((typeArgs != null) && (typeArgs.Count > 0)) {
                    typeArguments = typeArgs;

                    // A fresh reference holding just the name and the arguments is generated by
                    // the active language, and the trailing line terminator the generator adds is
                    // removed.
                    TypeReferenceExpression ctor = new TypeReferenceExpression(typeReferenceExpression.Name);
                    ctor.TypeArguments.AddRange(typeArgs);
                    string genericLiteral = CodeRush.Language.GenerateElement(ctor);
                    fullSignature = CodeRush.StrUtil.RemoveLastLineTerminator(genericLiteral);
                }
                return fullSignature;
            }
            else {
                TypeDeclaration typeDeclaration = CodeRush.Source.Active as TypeDeclaration;
                if (typeDeclaration != null) {
                    SourceRange nameRange = typeDeclaration.NameRange;
                    SourcePoint point = CodeRush.Caret.SourcePoint;
                    TextView textView = CodeRush.Documents.ActiveTextView;
                    // The caret of the active text view is preferred when such a view exists.
                    if (textView != null)
                        point = textView.Caret.SourcePoint;

                    if (nameRange.Contains(point))
                        return typeDeclaration.RootNamespaceLocation;
                }
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Turns the type at the caret into the text to store and picks its list. Generic types
        /// with one or two type parameters go to Generic1Type or Generic2Type, and all other types
        /// go to Type. Generics with zero or more than two parameters, unresolved types, and types
        /// whose text already appears as an expansion in the matching lists give an empty string,
        /// which means no menu button is built.
        /// </summary>
        private string GetTypeNameForTemplate(out string dynamicListName) {
            dynamicListName = string.Empty;
            ITypeReferenceExpressionCollection typeArguments;
            string typeName = GetTypeFullSignature(out typeArguments);

            if (CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return string.Empty;

            ITypeElement type = CodeRush.Source.FindType(typeName);
            if (type == null)
                return string.Empty;

            if (type.IsGeneric) {
                ITypeParameterCollection typeParameters = type.TypeParameters;
                if (typeParameters == null)
                    return string.Empty;

                int count = typeParameters.Count;
                if (count == 0 || count > 2)
                    return string.Empty;

                // For generics, the stored text is the FullName prefix up to and including its
                // last type-access operator, followed by Name.
                typeName = type.Name;

                string fullName = type.FullName;
                int lastIndex = fullName.LastIndexOf(CodeRush.Language.TypeAccessOperator);
                if (lastIndex != -1)
                    typeName = fullName.Substring(0, lastIndex + 1) + typeName;

                if (count == 1)
                    dynamicListName = STR_GenericOneType;
                else
                    dynamicListName = STR_GenericTwoType;
            }
            else {
                typeName = type.FullName;
                dynamicListName = STR_Type;
            }

            string templateName = GetTemplateName(typeName);

            // The cache is fetched again only when it is empty or was fetched for a different
            // variable name; reloads and saves clear it.
            if (_MatchingLists == null || _MatchingListsName != dynamicListName) {
                _MatchingLists = CodeRush.DynamicLists.Get(STR_ListProviderName, dynamicListName, CodeRush.Language.Active);
                _MatchingListsName = dynamicListName;
            }

            if (_MatchingLists != null)
                foreach (DynamicList list in _MatchingLists)
                    foreach (DynamicEntry e in list.Entries.Values)
                        if (e.ExpansionText == typeName)
                            return string.Empty;

            return typeName;
        }
        
        /// <summary>
        /// Loads the neutral lists and then the active language's, so _Lists ends up as the
        /// active-language collection.
        /// </summary>
        private void ReloadListCollection() {
            this.ReloadListCollection(STR_Neutral);
            ReloadListCollection(CodeRush.Language.Active);
        }

        private void ReloadListCollection(string language) {
            using (DecoupledStorage storage = new DecoupledStorage(STR_Core, STR_DynamicLists)) {
                storage.LanguageID = language;
                ReloadListCollection(storage);
            }
        }

        /// <summary>
        /// Replaces _Lists with a new collection loaded from storage and drops the matching-list
        /// cache.
        /// </summary>
        private void ReloadListCollection(DecoupledStorage storage) {
            _MatchingLists = null;
            _Lists = new DynamicListCollection();
            _Lists.Load(storage);
        }

        /// <summary>
        /// Removes the entry from mnemonicList and writes that list back into _Lists at the index
        /// found by name. It returns false when no such list is in _Lists, which
        /// AddReplaceNewMnemonic treats as a reason to remove the entry from the neutral lists
        /// instead.
        /// </summary>
        private bool RemoveExistingMnemonicFromActiveList(DynamicList mnemonicList, string mnemonic) {
            if (mnemonicList == null || CodeRush.StrUtil.IsNullOrEmpty(mnemonic))
                return false;

            int listIndex = this.GetMnemonicListIndex(mnemonicList);
            RemoveMnemonicEntryFromList(mnemonicList, mnemonic);
            if (this.ReplaceMnemonicList(mnemonicList, listIndex))
                return true;
            return false;
        }

        /// <summary>
        /// Loads the neutral lists into _Lists, removes the mnemonic there, then saves the lists as
        /// neutral and reloads them.
        /// </summary>
        private void RemoveExistingMnemonicFromNeutralList(string mnemonic) {
            if (CodeRush.StrUtil.IsNullOrEmpty(mnemonic))
                return;

            this.ReloadListCollection(STR_Neutral);
            DynamicList mnemonicList = FindListWithMnemonic(_Lists, mnemonic);
            if (mnemonicList == null)
                return;

            RemoveExistingMnemonicFromActiveList(mnemonicList, mnemonic);
            this.SaveDynamicListCollection(STR_Neutral);
            this.ReloadListCollection(STR_Neutral);
        }

        /// <summary>
        /// Removes only the first entry whose Name matches and returns at once, so the enumeration
        /// does not continue after the collection has changed.
        /// </summary>
        private void RemoveMnemonicEntryFromList(DynamicList mnemonicList, string mnemonic) {
            if (mnemonicList == null || CodeRush.StrUtil.IsNullOrEmpty(mnemonic))
                return;

            foreach (DynamicEntry entry in mnemonicList.Entries.Values) {
                if (entry.Name == mnemonic) {
                    mnemonicList.Remove(entry);
                    return;
                }
            }
        }
        
        /// <summary>
        /// A listIndex of -1 means the list is new and is appended. Otherwise the list at that
        /// index is replaced in place, keeping its position.
        /// </summary>
        private void ReplaceCustomList(DynamicList customList, int listIndex) {
            if (customList == null)
                return;

            if (listIndex == -1) {
                _Lists.Add(customList);
                return;
            }

            _Lists.RemoveAt(listIndex);
            _Lists.Insert(listIndex, customList);
        }

        /// <summary>
        /// Performs the same in-place replacement, but an index of -1 returns false and changes
        /// nothing.
        /// </summary>
        private bool ReplaceMnemonicList(DynamicList mnemonicList, int listIndex) {
            if (mnemonicList == null)
                return false;

            if (listIndex != -1) {
                _Lists.RemoveAt(listIndex);
                _Lists.Insert(listIndex, mnemonicList);
                return true;
            }
            return false;
        }

        private void SaveDynamicListCollection() {
            SaveDynamicListCollection(CodeRush.Language.Active);
        }

        /// <summary>
        /// Writes _Lists under the given language ID, clears the matching-list cache and asks the
        /// options system to reload the Core\Dynamic Lists path. It does nothing when no lists are
        /// loaded.
        /// </summary>
        private void SaveDynamicListCollection(string language) {
            if (_Lists == null)
                return;

            using (DecoupledStorage storage = new DecoupledStorage(STR_Core, STR_DynamicLists)) {
                storage.LanguageID = language;
                _Lists.Save(storage);
            }
            _MatchingLists = null;
            CodeRush.Options.Reload(string.Format("{0}\\{1}", STR_Core, STR_DynamicLists));
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Sets the flag on the engine; actExpandTemplate_Execute resets it before each expansion.
        /// </summary>
        private void txtCmdSuppressActionHint_Execute(ExecuteTextCommandEventArgs ea) {
            _TemplateEngine.ShouldSupressActionHint = true;
        }

        private void NewTemplateEnginePlugIn_KeyPressed(KeyPressedEventArgs ea) {
            CloseIntellisenseIfNeeded(ea);
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Reads "typeName|listName" back from the button's Tag. Anything that does not split into
        /// exactly two non-empty parts is ignored.
        /// </summary>
        private void ehButton_Click(object sender, MenuButtonClickEventArgs e) {
            string fullSig = e.Button.Tag;
            if (string.IsNullOrEmpty(fullSig))
                return;

            string[] arguments = fullSig.Split(CHAR_ArgumentsSeparator);
            if (arguments == null || arguments.Length != 2)
                return;

            string typeName = arguments[0];
            string dynamicListName = arguments[1];
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(dynamicListName))
                return;

            AddTypeToTemplates(typeName, dynamicListName);
        }

        private void NewTemplateEnginePlugIn_EditorMouseDown(EditorMouseEventArgs ea) {
            if (ea.Button == MouseButtons.Right)
                _RightMouseButtonPressed = true;
        }

        /// <summary>
        /// Builds the context-menu button once per right-click, then clears the flag.
        /// </summary>
        private void NewTemplateEnginePlugIn_EditorMouseUp(EditorMouseEventArgs ea) {
            if (!_RightMouseButtonPressed)
                return;

            this.BuildContextMenuButton();
            _RightMouseButtonPressed = false;
        }

        /// <summary>
        /// Unlike the menu path, this reads the type and the list from the caret at the time of the
        /// action. An empty type name makes AddTypeToTemplates return at once.
        /// </summary>
        private void actUseTypeInTemplates_Execute(ExecuteEventArgs ea) {
            string dynamicListName;
            string typeName = GetTypeNameForTemplate(out dynamicListName);
            AddTypeToTemplates(typeName, dynamicListName);
        }

        /// <summary>
        /// Holds a typed character back from IntelliSense. This happens when IntelliSense-dot
        /// suppression is on, IntelliSense is active with template expansion allowed, the engine
        /// wants the character hidden, the language is not XAML, XML or HTML, and the feature is
        /// allowed to run. In that case typing is cancelled and EditorCharacterTypingCallback
        /// inserts the character instead.
        /// </summary>
        private void NewTemplateEnginePlugIn_EditorCharacterTyping(EditorCharacterTypingEventArgs ea) {
            if (!CodeRush.Intellisense.SupressIntellisenseDot)
                return;

            char ch = ea.Character;
            IGdiTextView textView = ea.TextView as IGdiTextView;
            if (!AdvancedIntellisenseActive())
                return;

            if (!_TemplateEngine.ShouldHideCharFromIntellisense(ch))
                return;

            // NOTE: This causes errors when typing a . in an XML namespace declaration.
            // Hence we (experimentally) only allow this inside our target languages.
            if (CodeRush.Language.IsXAML || CodeRush.Language.IsXML || CodeRush.Language.IsHTML_XML || CodeRush.Language.IsHtml)
                return;

            // The feature's name, description and options path identify it for the
            // CanExecuteFeature check.
            StandardFeature feature = new StandardFeature(
                "Suppress IntelliSense Auto-completion",
                "When IntelliSense is active, a part of a valid CodeRush template has been entered, and IntelliSense triggers characters that might be part of a valid template (such as \".\" or \",\") are typed, send the trigger characters typed to the editor.",
                System.IO.Path.Combine(IntellisenseOptions.GetCategory(), IntellisenseOptions.GetPageName()),
                FeatureProduct.Suite_IDE_SingleLang_Free);

            if (!CodeRush.Feature.CanExecuteFeature(feature))
                return;

            // Cancelling stops the editor's own handling. The insertion is queued on the view with
            // BeginInvoke when it is a GDI view, and done at once otherwise.
            ea.Cancel = true;

            if (textView != null)
                textView.BeginInvoke(new EditorCharacterTypingInvokeCallback(EditorCharacterTypingCallback), new object[2] {ea.TextView, ch});
            else
                EditorCharacterTypingCallback(ea.TextView, ch);
        }
        #endregion
    }
}
