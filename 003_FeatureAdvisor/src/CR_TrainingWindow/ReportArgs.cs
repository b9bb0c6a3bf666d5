/*
 * Gathers what a report view needs about the caret's context: the templates offered for the typed
 * text, the template under the cursor with its expanded text and using clause, mnemonic lists, the
 * expansion shortcut names, provider info, optional key bindings and feature groups. There are two
 * ways to fill it. GetInitializedReport queries the CodeRush API through InitArgs. GetEmpty
 * followed by the Set and Add methods builds a report by hand. InitArgs ignores every exception,
 * so a failure part-way leaves the earlier fields set and the later ones at null or false. GetInfo
 * builds a TemplatesViewInfo from the templates and mnemonics on its first call and keeps it, so
 * set both before calling it.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.PlugInCore;
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    class ReportArgs
    {
        private LiteTemplateList _Templates;
        private MnemonicLists _Mnemonics;

        /// <summary>
        /// Null until AddGroup is called or InitArgs assigns the satisfied groups of the active
        /// language.
        /// </summary>
        private List<Group> groups;
        public List<Group> Groups { get { return groups; } }


        private bool showOnlyGroups;
        public bool ShowOnlyGroups {
            get 
            {
                return showOnlyGroups;
            }
            set 
            { 
                showOnlyGroups = value;
            }
        }

        public void AddGroup(Group gr)
        {
            // A null group is ignored; the list is created on the first real add.
            if (gr == null)
                return;
            if (groups == null)
                groups = new List<Group>();
            groups.Add(gr);

        }

        /// <summary>
        /// Default key names that SetDefaultShortcuts puts into the shortcut lists and that
        /// InitArgs passes to TemplateExpansion.GetKeyName.
        /// </summary>
        private const string SpaceShortcut = "space";
        private const string ShiftSpaceShortcut = "shift+space";

        private Template _ActiveTemplate;
        private String _Expansion;
        private StringCollection _UsingClause;

        private ProviderInfoList _ProviderInfoList;

        private TemplatesViewInfo _Info;

        /// <summary>
        /// Filled only by InitArgs, and only when Settings.ShowShortcutsBlock is on; otherwise
        /// null.
        /// </summary>
        private List<ICommandKeyBinding> _ShorctcutBindings;

        private string _ShortcutsBlock;

        private bool hasSelection;
        public bool HasSelection 
        {
            get { return hasSelection; }
        }
        
        /// <summary>
        /// Public fields that stay null until SetDefaultShortcuts or InitArgs assigns them.
        /// </summary>
        public List<string> PrimaryTriggerExpansionShortcuts;

        public List<string> SecondaryTriggerExpansionShortcuts;

        public ReportArgs()
        {
            hasSelection = false;
        }
        /// <summary>
        /// Replaces both lists on each call instead of appending, so repeated calls still leave one
        /// entry in each.
        /// </summary>
        public void SetDefaultShortcuts()
        {
            PrimaryTriggerExpansionShortcuts = new List<string>();

            PrimaryTriggerExpansionShortcuts.Add(SpaceShortcut);

            SecondaryTriggerExpansionShortcuts = new List<string>();

            SecondaryTriggerExpansionShortcuts.Add(ShiftSpaceShortcut);
            
        }
        public void SetShortcutsBlock(string shortcutsBlock)
        {
            _ShortcutsBlock = shortcutsBlock;
        }


        public void SetProviderInfoList(ProviderInfoList list)
        {
            _ProviderInfoList = list;
        }

        /// <summary>
        /// Always replaces the template list with a new one for typedPart. Calling it with no
        /// templates, or with an explicit null, leaves an empty list, so HasOfferTemplates becomes
        /// false.
        /// </summary>
        public void SetTemplates(string typedPart, params Template [] templates)
        {
            _Templates = new LiteTemplateList(typedPart);
            if (templates == null)
                return;

            foreach (Template template in templates)
                _Templates.Add(template);                                            
        }

        public void SetActiveTemplate(string templateName, string usingClause, string comment, string expansionText)
        {
            // If the name or expansion text is missing, nothing changes, and any earlier active
            // template stays.
            if (string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(expansionText))
                return;

            _ActiveTemplate = new Template(templateName);

            _ActiveTemplate.Comment = comment;

            // The using clause is replaced only when a non-empty one is given, so an earlier
            // clause stays through a call with an empty usingClause.
            if (!string.IsNullOrEmpty(usingClause))
            {
                _UsingClause = new StringCollection();
                _UsingClause.Add(usingClause);
            }

            _Expansion = expansionText;
        }
        /// <summary>
        /// A call with any empty argument is ignored. The mnemonic lists are created on first use,
        /// and the named list is found or created before the new entry is added to it.
        /// </summary>
        public void AddMnemonicListElement(string listName, string mnemonic, string typeName)
        {
            if (string.IsNullOrEmpty(listName) || string.IsNullOrEmpty(mnemonic) || string.IsNullOrEmpty(typeName))
                return;

            if (_Mnemonics == null)
                _Mnemonics = new MnemonicLists("");

            MnemonicContainerCollection mnemonicContainerCollection = null;
            if (_Mnemonics.ContainsKey(listName))
                mnemonicContainerCollection = _Mnemonics[listName];
            else
            {
                mnemonicContainerCollection = new MnemonicContainerCollection(listName);
                _Mnemonics.Add(listName, mnemonicContainerCollection);
            }

            mnemonicContainerCollection.Add(new MnemonicContainer(mnemonic, typeName));

        }

        /// <summary>
        /// Only the shortcut lists are filled, with "space" and "shift+space"; templates, the
        /// active template, mnemonics and groups stay null.
        /// </summary>
        public static ReportArgs GetEmpty()
        {
            ReportArgs result = new ReportArgs();
            result.SetDefaultShortcuts();
            return result;
        }

		public static ReportArgs GetInitializedReport(GroupsByLanguage groupsByLanguage, bool wasOnlyLoading)
        {
        	ReportArgs result = new ReportArgs();
			ProfilingHelper.Enter();
            result.InitArgs(groupsByLanguage, wasOnlyLoading);
			ProfilingHelper.Exit();
            return result;
        }

        /// <summary>
        /// False when there is no active text view or when it has no selection that exists.
        /// </summary>
        public static bool ActiveTextViewHasSelection
        {
            get
            {
                TextViewSelection selection = null;
                TextView activeTextView = CodeRush.TextViews.Active;
                if (activeTextView != null)
                    selection = activeTextView.Selection;
                return (selection != null) && selection.Exists;

            }
        }        

        private void InitArgs(GroupsByLanguage groupsByLanguage, bool wasOnlyLoading)
        {
            try
            {
                // With a selection, all template, mnemonic and group lookups are skipped; only the
                // shortcuts, providers and key bindings below are filled.
                hasSelection = ActiveTextViewHasSelection;
                if (!hasSelection)
                {

                    _Templates = CodeRush.Templates.GetTemplatesContentAtCursor();
                    // IsLoading is also true when no template list came back. In that case the
                    // method returns before the active template, mnemonics, shortcut lists and
                    // providers are filled, so those stay null.
                    if (wasOnlyLoading && IsLoading)
                        return;

                    // Clears any cached view info so the next GetInfo builds it from the new data.
                    _Info = null;

                    _ActiveTemplate = null;
                    TemplateData templateData;
                    CodeRush.Templates.GetTemplateAtCursor(false, out _ActiveTemplate, out templateData);

                    if (_ActiveTemplate != null)
                    {

                        // Called on the template before its MatchingName is used to fetch the
                        // expansion text.
                        _ActiveTemplate.PrepareForExpansion();

                        string expansionText = CodeRush.Templates.GetExpansion(templateData, _ActiveTemplate.MatchingName);
                        // The raw expansion text is passed through CodeRush.Strings.Expand, and
                        // the result is what Expansion returns.
                        _Expansion = CodeRush.Strings.Expand(expansionText);

                        if (templateData != null)
                            _UsingClause = templateData.UsingClause;
                    }

                    // Groups are offered only when no template is at the cursor, no templates are
                    // offered, the caret is on an empty line and groupsByLanguage is not null.
                    if (!HasActiveTemplate)
                    {
                        if (_Templates == null || _Templates.Count == 0)
                        {
                            if (CodeRush.Caret.OnEmptyLine && groupsByLanguage != null)
                            {
                                Groups partGroups = GroupsManager.GetGroups(groupsByLanguage, CodeRush.Language.Active, true);
                                // Replaces any list built with AddGroup with the groups' own list.
                                if (partGroups != null)
                                    groups = partGroups.StatisfiedGroups;

                            }
                        }
                    }

                    _Mnemonics = MnemonicService.GetMnemonicLists();


                }

                // These calls also run when there is a selection, so the shortcut names are always
                // queried unless the early return above happened.
                PrimaryTriggerExpansionShortcuts = TemplateExpansion.GetKeyName("TemplateExpand", SpaceShortcut);
                SecondaryTriggerExpansionShortcuts = TemplateExpansion.GetKeyName("TemplateExpandShift", ShiftSpaceShortcut);

                _ProviderInfoList = ProviderInfoList.GetProviderList();

                if (Settings.ShowShortcutsBlock)
                    _ShorctcutBindings = CodeRush.Key.GetAllBindingsInContext();
            }
            catch
            { 

            }
        }

        public bool HasOfferTemplates
        {
            get
            {
                return _Templates != null && _Templates.Count != 0;
            }
        }



        public bool HasActiveTemplate
        {
            get
            {        
                return _ActiveTemplate != null;
            }
        }

        public LiteTemplateList Templates
        {
            get
            {            
                return _Templates;
            }
        }

        public Template ActiveTemplate
        {
            get
            {            
                return _ActiveTemplate;
            }
        }

        public String Expansion
        {
            get
            {                
                return _Expansion;
            }
        }

        public StringCollection UsingClause
        {
            get
            {
                return _UsingClause;
            }
        }

        /// <summary>
        /// True when no template list has been set, so a report that was never filled counts as
        /// loading.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                if (_Templates == null)
                    return true;

                return _Templates.IsLoading;
            }
        }

        public TemplatesViewInfo GetInfo()
        {
            // Built on the first call and kept afterwards. Data changed later through SetTemplates
            // or AddMnemonicListElement does not reach the cached object.
            if (_Info == null)
                _Info = new TemplatesViewInfo(_Templates, _Mnemonics);
            return _Info;
        }

        public ProviderInfoList ProviderInfoList
        {
            get
            {
                return _ProviderInfoList;
            }
        }


        public List<ICommandKeyBinding> ShorctcutBindings
        {
            get
            {
                return _ShorctcutBindings;
            }
        }

        public string ShortcutsBlock
        {
            get { return _ShortcutsBlock; }
        }

    }
}
