/*
 * Expands code templates at the caret. Lookup finds candidate template names in the text left of
 * the caret, picks the longest candidate that has a template whose context matches, and builds the
 * expansion text by running a preprocessor, expanding nested aliases, and adjusting the last
 * character and the statement terminator. The typed name is then replaced by that text inside an
 * undo unit. PerformFilter rebuilds the primary, secondary and Razor template lists for the active
 * language, and background threads fill the partial-match and root-category caches on first
 * request. Lookup stores the text around the template name in fields that later steps read, so
 * lookup must run before expansion. The class also adds, renames, removes and saves templates and
 * categories.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Templates;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.Text;
using DevExpress.ZenmeRix.TextBuffers;
using TemplateLog = DevExpress.CodeRush.Diagnostics.Templates.Log;

namespace CR_Templates
{
    /// <summary>
    /// No locks are taken anywhere in the class: _Templates, _PartialTemplates and
    /// _TemplatesByRootCategoryList are written from a ThreadPool work item or from dedicated
    /// threads, while editor calls read the same fields on the calling thread.
    /// </summary>
    public class NewTemplateEngine : ITemplateEngine
    {
        #region Local Classes

        /// <summary>
        /// Pairs the final expansion text with the namespaces it needs; the nested alias expansion
        /// adds each alias item's using clause here, so one object collects the namespaces of the
        /// whole alias tree.
        /// </summary>
        private class TemplateExpansion
        {
            string _Expansion;
            /// <summary>
            /// The SortedList is keyed by namespace with null values, so it serves as a sorted set:
            /// duplicates collapse and Namespaces comes back in key order.
            /// </summary>
            SortedList _NamespaceList;

            /// <summary>
            /// Null and empty names are skipped, and a namespace already present is not added
            /// twice, so adding the same using clause from several aliases is harmless.
            /// </summary>
            public void AddNamespace(string @namespace)
            {
                if (@namespace == null || @namespace.Length == 0)
                    return;
                if (!NamespaceList.ContainsKey(@namespace))
                    NamespaceList.Add(@namespace, null);
            }
            /// <summary>
            /// Routes every element through AddNamespace, so the null, empty and duplicate
            /// filtering applies here too; a null or empty array adds nothing.
            /// </summary>
            public void AddNamespaces(string[] namespaces)
            {
                if (namespaces == null || namespaces.Length == 0)
                    return;
                for (int i = 0; i < namespaces.Length; i++)
                    AddNamespace(namespaces[i]);
            }
            /// <summary>
            /// Same filtering as the array overload, for the StringCollection form of a using
            /// clause.
            /// </summary>
            public void AddNamespaces(StringCollection namespaces)
            {
                if (namespaces == null || namespaces.Count == 0)
                    return;
                for (int i = 0; i < namespaces.Count; i++)
                    AddNamespace(namespaces[i]);
            }
            /// <summary>
            /// Created lazily, so an expansion that never receives a namespace still returns an
            /// empty array from Namespaces rather than failing.
            /// </summary>
            private SortedList NamespaceList
            {
                get
                {
                    if (_NamespaceList == null)
                        _NamespaceList = new SortedList();
                    return _NamespaceList;
                }
            }
            public string Expansion
            {
                get { return _Expansion; }
                set { _Expansion = value; }
            }
            /// <summary>
            /// Returns a new array copied from the keys on each call, so callers can change it
            /// without touching the stored set.
            /// </summary>
            public string[] Namespaces
            {
                get
                {
                    string[] Result = new string[NamespaceList.Count];
                    NamespaceList.Keys.CopyTo(Result, 0);
                    return Result;
                }
            }
        }

        #endregion
        #region Fields

        public const string STR_CoreLists = "Core Lists";

        /// <summary>
        /// Prefix of an alias command inside template text: the command-begin marker followed by a
        /// colon. ExpandAliases searches for it to find nested templates.
        /// </summary>
        private string TemplateAliasBegin;
        private TemplateLanguages _Templates;
        private TemplateList _PrimaryTemplates;
        private TemplateList _SecondaryTemplates;
        private TemplateList _RazorMarkupPrimaryTemplates;
        private TemplateList _RazorMarkupSecondaryTemplates;
        private PartialMatchTemplates _PrimaryTemplatesPartialMatch;
        private PartialMatchTemplates _SecondaryTemplatesPartialMatch;
        private string _CurrentLanguageID;
        /// <summary>
        /// When true, DoExpansion skips showing the action hint after inserting text; exposed
        /// through ShouldSupressActionHint.
        /// </summary>
        private bool _ShouldSupressActionHint;
        /// <summary>
        /// Both event-args objects are created once and reused for every expansion: SetValues fills
        /// them before the event is raised and ClearValues empties them right afterwards.
        /// </summary>
        private BeforeTemplateExpandEventArgs _BeforeTemplateExpandArgs;
        private AfterTemplateExpandEventArgs _AfterTemplateExpandArgs;
        /// <summary>
        /// Text left of the typed template name on the caret line, with the name removed; the
        /// TextBeforeTemplateIsEmpty and ExpandingOnEmptyLine properties read it.
        /// </summary>
        private string _TextBeforeCurrentTemplate;
        /// <summary>
        /// Text right of the caret for the template currently being looked up; RightSideEmpty and
        /// TextAfterTemplateIsEmpty trim it before testing.
        /// </summary>
        private string _TextAfterCurrentTemplate;
        /// <summary>
        /// Left and right text captured for the expansion in progress. They are passed to the
        /// before-expand event, and AddAutoLineTerminator reads _RightText to decide on the
        /// statement terminator.
        /// </summary>
        private string _RightText;
        private string _LeftText;
        /// <summary>
        /// Names of the templates whose aliases are being expanded right now. ExpandAliases pushes
        /// a name before descending and pops it afterwards, so a name found on the stack means an
        /// alias cycle.
        /// </summary>
        private Stack _UsedStack;
        public ActionHint actHntTemplateExpansion;
        public ActionHint actHintCustomTemplate;
        /// <summary>
        /// Nesting depth of DoExpansion. It is 1 for the outermost expansion and more than 1 when
        /// an expansion runs inside another one.
        /// </summary>
        private int _TemplateExpandCount;
        /// <summary>
        /// True while the ThreadPool work item from LoadTemplatesInBackground runs; FilterTemplates
        /// and RefilterTemplates do nothing while it is set.
        /// </summary>
        private bool _IsAsyncLoading;
        /// <summary>
        /// Each thread fills one of the caches below. A live thread makes the matching
        /// ITemplateEngine call return an empty result instead of starting a second thread.
        /// </summary>
        private Thread _PartialTemplateThread;
        private Thread _TemplatesByRootCategoriesThread;
        private PartialTemplates _PartialTemplates;
        private TemplatesByRootCategoryList _TemplatesByRootCategoryList;
        /// <summary>
        /// Handed to the partial-templates thread when it starts, so it has to be set through
        /// SetDynamicLists before the first request for that cache.
        /// </summary>
        private LanguageDynamicLists languageDynamicLists;

        #endregion
        #region Privates

        #region Special chars

        /// <summary>
        /// Characters that may appear in a template name typed at the caret. Besides letters,
        /// digits and the break characters, '.', ',', '_', '@' and ':' may appear inside a name
        /// without splitting it into shorter candidates.
        /// </summary>
        private bool IsLegalTemplateCharacter(char aChar)
        {
            return Char.IsLetterOrDigit(aChar)
                || IsPossibleTemplateBreakCharacter(aChar)
                || aChar == '.'
                || aChar == ','
                || aChar == '_'
                || aChar == '@'
                || aChar == ':';
        }
        /// <summary>
        /// Characters that may begin a template name. GetPossibleTemplateNames offers the text to
        /// the right of each one as a separate, shorter candidate.
        /// </summary>
        private bool IsPossibleTemplateBreakCharacter(char aChar)
        {
            return aChar == '='
                || aChar == '/'
                || aChar == '+'
                || aChar == '-'
                || aChar == '['
                || aChar == ']'
                || aChar == '^'
                || aChar == '"'
                || aChar == '!'
                || aChar == '&'
                || aChar == '*'
                || aChar == '{'
                || aChar == '}'
                || aChar == '#'
                || aChar == '|'
                || aChar == '$'
                || aChar == '%'
                || aChar == '`'
                || aChar == '~'
                || aChar == '<'
                || aChar == '>'
                || aChar == '?'
                || aChar == '\\'
                || aChar == '\'';
        }

        #endregion
        #region Common members

        public NewTemplateEngine()
        {
            // The alias prefix depends on the platform's command-begin marker, so it is built here
            // and not as a constant.
            TemplateAliasBegin = CodeRush.Constants.TextCommandBegin + ":";
            _TextBeforeCurrentTemplate = String.Empty;
            _TextAfterCurrentTemplate = String.Empty;
            _UsedStack = new Stack();
        }

        #endregion
        #region Expansion

        #region Misc members

        /// <summary>
        /// Begin and End must always be paired: the outer DoExpansion calls them in try/finally, so
        /// the depth is correct again even when an expansion throws.
        /// </summary>
        private void BeginTemplateExpand()
        {
            _TemplateExpandCount++;
        }
        private void EndTemplateExpand()
        {
            _TemplateExpandCount--;
        }
        /// <summary>
        /// Greater than 1, not 0, because the outer DoExpansion increments the depth before the
        /// inner DoExpansion checks it. The first expansion therefore sees a depth of 1 and is not
        /// treated as nested.
        /// </summary>
        bool NestedTemplateExpanding { get { return _TemplateExpandCount > 1; } }
        bool TemplateExpanding { get { return _TemplateExpandCount > 0; } }

        #endregion
        #region DoExpansion

        /// <summary>
        /// Inserts the prepared text at the caret. For the outermost expansion only, it turns off
        /// VB pretty listing and the "Keep expressions indent" formatting rule, and it opens an
        /// undo unit. It then declares the collected namespaces, inserts the text and shows an
        /// action hint. Returns true once everything succeeds. Any exception propagates, but the
        /// cleanup in the finally blocks still runs.
        /// </summary>
        private bool DoExpansion(Template template, TemplateExpansion expansion, out SourceRange range)
        {
            TemplateLog.SendMethod();

            ICompoundAction UndoAction = null;
            bool Result = false;
            IRuleChanger RuleChanger = null;
            // Nested expansions skip this so that only the outermost level changes formatting
            // settings and restores them later.
            if (!NestedTemplateExpanding)
            {
                CodeRush.VSSettings.SuppressVBPrettyListing();
                RuleChanger = CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active));
                RuleChanger.AddRuleValue("Keep expressions indent", false);
            }
            try
            {

                bool NeedProfileTemplates = CodeRush.Profiling.NeedProfileTemplates;
                IProfilingTask ProfileTask = null;
                if (!NestedTemplateExpanding)
                {
                    ITextBuffer TextBuffer = CodeRush.TextBuffers.Active;
                    // Multi-file templates need an undo action that spans several buffers;
                    // otherwise the active buffer's action is used. When there is no buffer, no
                    // undo unit is opened.
                    if (template.IsMultiFile)
                        UndoAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(string.Format("Expand template \"{0}\"", template.DescriptiveName), true);
                    else if (TextBuffer != null)
                        UndoAction = TextBuffer.NewCompoundAction(string.Format("Expand template \"{0}\"", template.DescriptiveName), true);
                    // The undo-context-opened event is raised only when an undo action really
                    // exists, and the closing event in the finally block is guarded the same way,
                    // so handlers always see the two as a pair.
                    if (UndoAction != null)
                    {
                        ProfileTask = NeedProfileTemplates ? CodeRush.Profiling.Task("OnTemplateUndoContextOpened") : null;
                        EventNexus.OnTemplateUndoContextOpened();
                        if (ProfileTask != null)
                            CodeRush.Profiling.EndTask(ProfileTask);
                    }
                }

                try
                {
                    ProfileTask = NeedProfileTemplates ? CodeRush.Profiling.Task("Declare Namespaces") : null;
                    // Namespace references are declared before the text is inserted.
                    // ParseIfTextChanged then re-parses only if those declarations changed the
                    // document.
                    string[] NamespaceList = expansion.Namespaces;
                    for (int i = 0; i < NamespaceList.Length; i++)
                        CodeRush.Source.DeclareNamespaceReference(NamespaceList[i]);
                    template.DeclareDynamicNamespaces();
                    if (ProfileTask != null)
                        CodeRush.Profiling.EndTask(ProfileTask);
                    CodeRush.Source.ParseIfTextChanged();

                    ProfileTask = NeedProfileTemplates ? CodeRush.Profiling.Task("TextExpansions.Insert") : null;
                    // Indentation is applied only when template formatting is on and the current
                    // expansion has not turned it off; ExpandAtCursor sets the suppression flag
                    // for templates marked SuppressFormatting.
                    bool Indent = CodeRush.CodeStyle.FormatTemplate && !CodeRush.Templates.SuppressFormattingForTemplateExpansion;
                    range = CodeRush.TextExpansions.Insert(expansion.Expansion, true, Indent);
                    TemplateLog.SendMsg("Template is expanded. Expansion: '{0}'", expansion.Expansion);
                    if (ProfileTask != null)
                        CodeRush.Profiling.EndTask(ProfileTask);

                    // Action hints appear only for the outermost expansion and only when no caller
                    // asked to suppress them.
                    if (!NestedTemplateExpanding && !_ShouldSupressActionHint)
                    {
                        ProfileTask = NeedProfileTemplates ? CodeRush.Profiling.Task("Show Action Hint") : null;
                        // A template with its own ActionHint text gets the custom hint, showing
                        // "hint: name" in the template's color; all others get the generic
                        // "Template: name" hint.
                        if (template.ActionHint != string.Empty)
                        {
                            actHintCustomTemplate.Color = template.ActionHintColor;
                            actHintCustomTemplate.Feature = template.ActionHint;
                            actHintCustomTemplate.Text = string.Format("{0}: {1}", template.ActionHint, template.MatchingName);
                            actHintCustomTemplate.PointToCaret();
                        }
                        else
                        {
                            actHntTemplateExpansion.Text = string.Format("Template: {0}", template.MatchingName);
                            actHntTemplateExpansion.PointToCaret();
                        }
                        if (ProfileTask != null)
                            CodeRush.Profiling.EndTask(ProfileTask);
                    }
                    Result = true;
                }
                finally
                {
                    // The undo unit is closed even when insertion throws, so the buffer is never
                    // left with an open compound action.
                    if (UndoAction != null)
                    {
                        ProfileTask = NeedProfileTemplates ? CodeRush.Profiling.Task("OnTemplateUndoContextClosing") : null;
                        EventNexus.OnTemplateUndoContextClosing();
                        if (ProfileTask != null)
                            CodeRush.Profiling.EndTask(ProfileTask);
                        UndoAction.Close();
                    }
                }
                return Result;
            }
            finally
            {
                // The expansion depth does not change during this method, so this test gives the
                // same answer as the one at the start, and the restore matches the earlier
                // suppression.
                if (!NestedTemplateExpanding)
                    CodeRush.VSSettings.RestoreVBPrettyListing();
                if (RuleChanger != null)
                    RuleChanger.Dispose();
            }
        }

        /// <summary>
        /// Outer expansion step. It raises the expansion depth, brackets the work with
        /// BeginExpansion/EndExpansion, and raises the before-expand and after-expand events around
        /// the inner DoExpansion. Returns false without raising events when there is no active view
        /// or document. The after-expand event fires even when insertion throws; its range is then
        /// SourceRange.Empty.
        /// </summary>
        private bool DoExpansion(Template template, TemplateData data, TemplateExpansion expansion)
        {
            TemplateLog.SendMethod();
            BeginTemplateExpand();
            try
            {
                CodeRush.TextExpansions.BeginExpansion();
                try
                {
                    TextView View = CodeRush.TextViews.Active;
                    if (View == null)
                        return false;
                    TextDocument Doc = View.TextDocument;
                    if (Doc == null)
                        return false;
                    int LineNumber = View.Caret.Line;
                    SourceRange NewTextRange = SourceRange.Empty;
                    // Sends _LeftText and _RightText, so callers must set them first:
                    // ExpandAtCursor does so through GetTextAroundTemplate, and ExpandTemplate
                    // reads them straight from the caret.
                    OnBeforeTemplateExpand(Doc, View, template.Name, LineNumber,
                        _LeftText, _RightText, data.Expansion);
                    try
                    {
                        return DoExpansion(template, expansion, out NewTextRange);
                    }
                    finally
                    {
                        OnAfterTemplateExpand(Doc, View, template.Name, LineNumber, NewTextRange);
                    }
                }
                finally { CodeRush.TextExpansions.EndExpansion(); }
            }
            finally
            {
                EndTemplateExpand();
            }
        }

        /// <summary>
        /// The shared args object is cleared as soon as the event returns, so handlers can only
        /// rely on its values during the call.
        /// </summary>
        private void OnBeforeTemplateExpand(TextDocument textDocument, TextView textView, string templateName, int line, string leftText, string rightText, string expandedTemplate)
        {
            if (_BeforeTemplateExpandArgs == null)
                _BeforeTemplateExpandArgs = new BeforeTemplateExpandEventArgs();
            _BeforeTemplateExpandArgs.SetValues(textDocument, textView, templateName, line, leftText, rightText, expandedTemplate);
            EventNexus.OnBeforeTemplateExpand(_BeforeTemplateExpandArgs);
            _BeforeTemplateExpandArgs.ClearValues();
        }
        private void OnAfterTemplateExpand(TextDocument textDocument, TextView textView, string templateName, int line, SourceRange range)
        {
            if (_AfterTemplateExpandArgs == null)
                _AfterTemplateExpandArgs = new AfterTemplateExpandEventArgs();
            _AfterTemplateExpandArgs.SetValues(textDocument, textView, templateName, line, range);
            EventNexus.OnAfterTemplateExpand(_AfterTemplateExpandArgs);
            _AfterTemplateExpandArgs.ClearValues();
        }

        #endregion
        #region Pre and post expansion processing

        /// <summary>
        /// Gives event handlers the chance to take over an expansion. ExpandAtCursor passes the
        /// item's expansion text as the name; Handled means the engine inserts nothing, and
        /// CancelExpansion then makes the call count as failed.
        /// </summary>
        private void OnProcessTemplateExpansion(string templateName, out bool handled, out bool cancelExpansion)
        {
            ProcessTemplateExpansionEventArgs ea = new ProcessTemplateExpansionEventArgs(templateName);
            EventNexus.OnProcessTemplateExpansion(ea);
            handled = ea.Handled;
            cancelExpansion = ea.CancelExpansion;
        }

        /// <summary>
        /// Reads the caret line and removes the last templateName.Length characters from the left
        /// part, without checking that they really are the name. For example, left "  foo.vs" with
        /// name "vs" becomes "  foo.". The left text must be at least as long as the name, or
        /// Remove throws.
        /// </summary>
        private void GetTextAroundTemplate(string templateName, out string aLeftText, out string aRightText)
        {
            CodeRush.Caret.GetSurroundingText(out aLeftText, out aRightText);
            if (templateName != null)
            {
                int TemplateNameLength = templateName.Length;
                if (TemplateNameLength > 0)
                    aLeftText = aLeftText.Remove(aLeftText.Length - TemplateNameLength, TemplateNameLength); // clip template from left side
            }
        }
        #endregion

        #endregion
        #endregion

        #region Interface implementation

        #region Find

        /// <summary>
        /// Looks up candidates by name in either the primary or the secondary list, depending on
        /// the trigger. In Razor views, matches from the Razor markup list of the same kind are
        /// added after them. Returns null when nothing is loaded. PerformFilter always sets or
        /// clears both Razor lists together, so testing the primary one before using the secondary
        /// one is consistent.
        /// </summary>
        public TemplateList Find(string name, bool isSecondaryTrigger)
        {
            TemplateList Result = null, razorMarkupResult = null;
            if (isSecondaryTrigger == false)
            {
                if (_PrimaryTemplates != null)
                    Result = _PrimaryTemplates.FromName(name);

                if (_RazorMarkupPrimaryTemplates == null) return Result;
                razorMarkupResult = _RazorMarkupPrimaryTemplates.FromName(name);
                if (Result == null)
                    Result = razorMarkupResult;
                else
                    Result.AddRange(razorMarkupResult);
                return Result;
            }
            if (_SecondaryTemplates != null)
                Result = _SecondaryTemplates.FromName(name);

            if (_RazorMarkupPrimaryTemplates == null) return Result;
            razorMarkupResult = _RazorMarkupSecondaryTemplates.FromName(name);
            if (Result == null)
                Result = razorMarkupResult;
            else
                Result.AddRange(razorMarkupResult);
            return Result;
        }

        #endregion
        #region TemplateInContext

        /// <summary>
        /// Returns the first template in list order that has the requested match type and at least
        /// one item whose context matches, together with that item. PrepareForExpansion runs on
        /// every template of that match type before its items are tested. The candidate list must
        /// not be null.
        /// </summary>
        public bool FoundTemplateInContext(out Template template, out TemplateData templateData, TemplateList templateCandidates, TemplateMatchType matchType)
        {
            for (int i = 0; i < templateCandidates.Count; i++)
            {
                Template aTemplate = templateCandidates[i];
                if (aTemplate.MatchType == matchType)
                {
                    aTemplate.PrepareForExpansion();
                    for (int j = 0; j < aTemplate.Items.Count; j++)
                    {
                        TemplateData Item = aTemplate.Items[j];
                        if (Item.ContextMatches())
                        {
                            template = aTemplate;
                            templateData = Item;
                            return true;
                        }
                    }
                }
            }
            template = null;
            templateData = null;
            return false;
        }
        /// <summary>
        /// Same lookup as TemplateInContext, but a StandardMatch template counts only when its name
        /// equals the requested alias name exactly; ExactMatch templates are accepted whatever name
        /// produced them.
        /// </summary>
        private bool AliasTemplateInContext(string name, bool isSecondaryTrigger, out Template template,
                                            out TemplateData item)
        {
            if (!TemplateInContext(name, isSecondaryTrigger, out template, out item))
                return false;
            if (template.MatchType == TemplateMatchType.StandardMatch && template.Name != name)
                return false;
            return true;
        }
        /// <summary>
        /// ExactMatch candidates are tried before StandardMatch ones, so an exact template wins
        /// over a standard template with the same name in a matching context.
        /// </summary>
        public bool TemplateInContext(string name, bool isSecondaryTrigger, out Template template, out TemplateData item)
        {
            TemplateList TemplateCandidates = Find(name, isSecondaryTrigger);
            if (FoundTemplateInContext(out template, out item, TemplateCandidates, TemplateMatchType.ExactMatch))
                return true;
            return FoundTemplateInContext(out template, out item, TemplateCandidates, TemplateMatchType.StandardMatch);
        }

        #endregion
        #region Possible template queries

        /// <summary>
        /// Scans the text backwards from the caret and stops at the first character that cannot be
        /// part of a name, such as a space. Each break character first adds the word collected to
        /// its right as a candidate and then joins that word, so candidates come out shortest
        /// first. For example, "x = a+b" gives "b" and then "a+b". A trailing break character alone
        /// adds nothing: "a=" gives only "a=".
        /// </summary>
        public StringCollection GetPossibleTemplateNames(string text)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(text))
                return new StringCollection();

            string ResultWord = string.Empty;
            int TextIndex;
            StringCollection Result = new StringCollection();
            for (TextIndex = text.Length - 1; TextIndex >= 0; --TextIndex)
            {
                if (IsLegalTemplateCharacter(text[TextIndex]))
                {
                    char BreakCharacter = text[TextIndex];
                    if (IsPossibleTemplateBreakCharacter(BreakCharacter))
                    {
                        // Append the word to result if it's not empty.
                        if (ResultWord != string.Empty)
                            Result.Add(ResultWord);
                    }
                    // Prepend the character to the word.
                    ResultWord = BreakCharacter + ResultWord;
                }
                else
                    break;
            }
            if (ResultWord != string.Empty)
                Result.Add(ResultWord);
            return Result;
        }

        public void GetTemplateAtCursor(bool aIsSecondaryTrigger, out Template aTemplate, out TemplateData aItem)
        {
            string DummyTemplateName;
            GetTemplateAtCursor(aIsSecondaryTrigger, out aTemplate, out aItem, out DummyTemplateName);
        }

        /// <summary>
        /// Tries the candidates from longest to shortest, so the longest name that has a template
        /// in context wins. For each candidate it first stores the surrounding text and publishes
        /// the name, so the state matches the name being tested. If nothing matches, both outputs
        /// are null, templateName stays empty and the fields keep the shortest candidate's values.
        /// </summary>
        public void GetTemplateAtCursor(bool aIsSecondaryTrigger, out Template aTemplate, out TemplateData aItem, out string templateName)
        {
            templateName = string.Empty;
            string TestLeftText;
            string TestRightText;
            CodeRush.Caret.GetSurroundingText(out TestLeftText, out TestRightText);
            StringCollection TemplateNames = GetPossibleTemplateNames(TestLeftText);
            for (int TemplateNameIndex = TemplateNames.Count - 1; TemplateNameIndex >= 0; --TemplateNameIndex)
            {
                _TextBeforeCurrentTemplate = TestLeftText.Substring(0, TestLeftText.Length - TemplateNames[TemplateNameIndex].Length);
                _TextAfterCurrentTemplate = TestRightText;
                _LeftText = _TextBeforeCurrentTemplate;
                _RightText = _TextAfterCurrentTemplate;
                string newTemplateName = TemplateNames[TemplateNameIndex];
                SetTemplateName(newTemplateName);
                if (TemplateInContext(newTemplateName, aIsSecondaryTrigger, out aTemplate, out aItem))
                {
                    templateName = newTemplateName;
                    return;
                }
            }
            aTemplate = null;
            aItem = null;
        }

        /// <summary>
        /// Removes the name from the caret's left text only when the text really ends with it;
        /// otherwise the whole left text is treated as text before the template. Unlike
        /// GetTemplateAtCursor, it leaves _LeftText and _RightText unchanged.
        /// </summary>
        public void GetTemplateByName(string templateName, bool isSecondaryTrigger, out Template template, out TemplateData item)
        {
            string leftText;
            CodeRush.Caret.GetSurroundingText(out leftText, out _TextAfterCurrentTemplate);
            if (!string.IsNullOrEmpty(leftText) && leftText.EndsWith(templateName))
                _TextBeforeCurrentTemplate = leftText.Substring(0, leftText.Length - templateName.Length);
            else
                _TextBeforeCurrentTemplate = leftText;
            SetTemplateName(templateName);
            TemplateInContext(templateName, isSecondaryTrigger, out template, out item);
        }
        #endregion

        #region Intellisense helpers

        private void CloseIntelliSense()
        {
            // Closes the list only when it is open.
            if (CodeRush.Windows.IsIntellisenseActive)
                CodeRush.Windows.CloseIntellisense(false);
        }
        private void CloseIntellAssist()
        {
            if (CodeRush.Intellassist.Active)
                CodeRush.Intellassist.Cancel();
        }
        private void CloseIntelliSenseAndIntellAssist()
        {
            CloseIntelliSense();
            CloseIntellAssist();
        }
        #endregion

        #region ExpandAtCursor

        /// <summary>
        /// Stores the expanded template's path for the active language under Options/SelectedNode
        /// and hands the template to optTemplateEditor.SelectTemplate. The path uses only the
        /// immediate category: category "Blocks" with template "if" gives "Blocks\if", and a
        /// template without a category gives just its name.
        /// </summary>
        void SaveExpandedTemplatePath(Template template)
        {
            if (template == null)
                return;
            TemplateCategory category = template.Category;
            string templateName = template.Name;
            string templatePath = templateName;
            if (category != null)
                templatePath = category.Name + @"\" + templateName;
            using (DecoupledStorage Storage = new DecoupledStorage(optTemplateEditor.GetCategory(), optTemplateEditor.GetPageName()))
            {
                Storage.LanguageID = CodeRush.Language.Active;
                Storage.WriteString("Options", "SelectedNode", templatePath);
            }
            optTemplateEditor.SelectTemplate = template;
        }

        /// <summary>
        /// False when the language has no member-access operator or there is no left text;
        /// otherwise true when the left text ends with that operator.
        /// </summary>
        private bool EndWithMemberAccessOperator(string left)
        {
            string memberAccess = CodeRush.Language.MemberAccessOperator;
            if (memberAccess == null || memberAccess.Length == 0)
                return false;
            if (left == null)
                return false;
            return left.EndsWith(memberAccess);
        }

        public static bool ShouldExpandTemplateWhileIntellisenseIsUp()
        {
            // Because && binds tighter than ||, this reads as two separate conditions. C#, XML,
            // JavaScript and SQL need Visual Studio 2005 or later, while Basic and XAML need 2008
            // or later. JavaScript and SQL appear in both conditions, so 2005 is enough for them.
            return
                CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.v2005) && (
                CodeRush.Language.IsCSharp ||
                CodeRush.Language.IsXML ||
                CodeRush.Language.IsJavaScript ||
                CodeRush.Language.Active == "SQL") ||
                CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.v2008) && (
                CodeRush.Language.IsBasic ||
                CodeRush.Language.IsXAML ||
                CodeRush.Language.IsJavaScript ||
                CodeRush.Language.Active == "SQL");
        }

        /// <summary>
        /// Inserts one space at the caret and moves the caret past it. ExpandAtCursor calls it
        /// before it opens the undo unit.
        /// </summary>
        private void InsertSpace(TextDocument document)
        {
            int Line = CodeRush.Caret.Line;
            int Offset = CodeRush.Caret.Offset;
            SourceRange NewTextRange = document.InsertText(new SourcePoint(Line, Offset), " ");
            CodeRush.Caret.MoveTo(NewTextRange.End);
        }

        /// <summary>
        /// Removes the character just left of the caret and moves the caret to where it was. This
        /// needs a caret offset of at least 1, which holds right after InsertSpace.
        /// </summary>
        private void DeleteSpace(TextDocument document)
        {
            int Line = CodeRush.Caret.Line;
            int Offset = CodeRush.Caret.Offset;
            SourceRange NewTextRange = document.SetText(
                new SourcePoint(Line, Offset - 1),
                new SourcePoint(Line, Offset),
                string.Empty);
            CodeRush.Caret.MoveTo(NewTextRange.Start);
        }

        /// <summary>
        /// Main entry for typing a template name and pressing the trigger. It leaves selections
        /// alone unless Intellassist is active and respects IntelliSense rules. It then finds the
        /// template, builds the expansion, checks CanExecuteTemplate, lets event handlers take
        /// over, and finally replaces the typed name with the text. The finally block commits the
        /// text expansion and records usage on success, or cancels the expansion on any false
        /// result. Exceptions are logged and swallowed, and the method then returns false.
        /// </summary>
        public bool ExpandAtCursor(bool aIsSecondaryTrigger)
        {
            TemplateLog.SendMethod();
            if (CodeRush.Selection.Exists && !CodeRush.Intellassist.Active)
                return false;

            bool Good = true;
            if (CodeRush.Windows.IsIntellisenseActive)
                Good = ShouldExpandTemplateWhileIntellisenseIsUp() || CodeRush.Intellisense.SupressIntellisenseDot;

            if (!Good)
                return false;

            bool Result = false;
            Template AliasTemplate = null;
            TemplateData AliasItem;
            string AliasTemplateName = null;
            // Every return below still runs the finally block, which either ends or cancels this
            // expansion depending on Result.
            CodeRush.TextExpansions.BeginExpansion();

            // The global formatting switch is saved here and restored in the finally block, so a
            // template that turns formatting off cannot leave it off for the next expansion.
            bool OldSupressFormattingForTemplateExpansion = CodeRush.Templates.SuppressFormattingForTemplateExpansion;
            try
            {
                IProfilingTask ProfileTask = CodeRush.Profiling.NeedProfileTemplates ? CodeRush.Profiling.Task("Get Template at Cursor") : null;
                GetTemplateAtCursor(aIsSecondaryTrigger, out AliasTemplate, out AliasItem, out AliasTemplateName);
                if (ProfileTask != null)
                    CodeRush.Profiling.EndTask(ProfileTask);

                if (AliasItem == null || AliasTemplate == null)
                    return Result;
                TemplateLog.SendMsg("Begin the '{0}' template expansion.", AliasTemplateName);

                if (AliasTemplate.SuppressFormatting == true)
                    CodeRush.Templates.SuppressFormattingForTemplateExpansion = true;

                // Uses the template's MatchingName, not the candidate string found at the caret,
                // to cut the name from the left text and to fill _LeftText and _RightText for the
                // events and the terminator rules.
                GetTextAroundTemplate(AliasTemplate.MatchingName, out _LeftText, out _RightText);

                // Backs off when IntelliSense is open and the name follows a member-access
                // operator, as in "obj.", so member completion keeps the keystroke.
                if (EndWithMemberAccessOperator(_LeftText) && CodeRush.Windows.IsIntellisenseActive)
                    return false;

                _TextAfterCurrentTemplate = _RightText;

                ProfileTask = CodeRush.Profiling.NeedProfileTemplates ? CodeRush.Profiling.Task("Prepare for expansion") : null;
                TemplateExpansion Expansion = PrepareForExpansion(AliasTemplate, AliasItem, aIsSecondaryTrigger, AliasTemplateName);
                if (ProfileTask != null)
                    CodeRush.Profiling.EndTask(ProfileTask);

                string optTemplateEditorFullName = CodeRush.Options.GetFullName(typeof(optTemplateEditor));
                if (!CodeRush.Feature.CanExecuteTemplate(AliasTemplate.Name, Expansion.Expansion, AliasTemplate.Comment, optTemplateEditorFullName))
                    return Result;

                CloseIntelliSenseAndIntellAssist();
                ProfileTask = CodeRush.Profiling.NeedProfileTemplates ? CodeRush.Profiling.Task("Process template expansion") : null;
                bool Handled;
                bool CancelExpansion;
                OnProcessTemplateExpansion(AliasItem.Expansion, out Handled, out CancelExpansion);
                if (ProfileTask != null)
                    CodeRush.Profiling.EndTask(ProfileTask);

                // When a handler takes over, the engine changes no text, and the result only
                // reflects whether the handler cancelled.
                if (Handled)
                    Result = !CancelExpansion;
                else
                {
                    TextDocument Doc = CodeRush.Documents.ActiveTextDocument;

                    // INSERT SPACE TO CODE
                    InsertSpace(Doc);

                    // The space was inserted before this undo unit opens, while deleting it,
                    // removing the template name and inserting the expansion are all recorded
                    // inside the unit.
                    ICompoundAction UndoAction = null;
                    ITextBuffer TextBuffer = CodeRush.TextBuffers.Active;
                    if (TextBuffer != null)
                        UndoAction = TextBuffer.NewCompoundAction(string.Format("Expand template \"{0}\"", AliasTemplate.DescriptiveName), true);

                    try
                    {

                        // DELETE SPACE FROM CODE
                        DeleteSpace(Doc);

                        // DELETE TEMPLATE NAME
                        DeleteTemplateName(AliasTemplate, Doc);

                        // DO EXPANSION
                        ProfileTask = CodeRush.Profiling.NeedProfileTemplates ? CodeRush.Profiling.Task("Do Expansion") : null;
                        Result = DoExpansion(AliasTemplate, AliasItem, Expansion);
                        if (ProfileTask != null)
                            CodeRush.Profiling.EndTask(ProfileTask);
                    }
                    finally
                    {
                        if (UndoAction != null)
                            UndoAction.Close();
                    }
                }
            }
            catch (Exception e)
            {
                TemplateLog.SendException(e);
            }
            finally
            {
                // Only a successful expansion is committed, saved as the editor's selected
                // template, counted for criteria, and followed by closing IntelliSense; every
                // other path, including early returns and caught exceptions, cancels the text
                // expansion.
                if (Result)
                {
                    SaveExpandedTemplatePath(AliasTemplate);
                    CodeRush.TextExpansions.EndExpansion();
                    EventNexus.OnFeatureInvoked("Templates", "Template Expand");
                    FlagCriteria(AliasTemplate);
                    CloseIntelliSense();
                }
                else
                    CodeRush.TextExpansions.CancelExpansion();
                CodeRush.Templates.SuppressFormattingForTemplateExpansion = OldSupressFormattingForTemplateExpansion;
                TemplateLog.SendMsg("End the '{0}' template expansion.", AliasTemplateName);
            }
            return Result;
        }

        /// <summary>
        /// Maps the template name to the key counted in criteria: "evar" (compared
        /// case-sensitively) is counted as "ev", null becomes empty and is then skipped by
        /// FlagCriteria, and every other name is used unchanged.
        /// </summary>
        string GetTemplateNameForCriteria(string name)
        {
            if (name == null)
                return string.Empty;
            if (string.Compare(name, "evar", false) == 0)
                return "ev";
            return name;
        }

        private void FlagCriteria(Template template)
        {
            if (template == null)
                return;
            string name = GetTemplateNameForCriteria(template.Name);
            if (!string.IsNullOrEmpty(name))
                CodeRush.Criteria.IncrementCriteriaValue("Template", name);
        }
        #endregion

        #region ExpandTemplate

        public void ExpandTemplate(string templateName)
        {
            ExpandTemplate(templateName, false);
        }
        /// <summary>
        /// Expands a template chosen by name, not by the text typed at the caret. The caret text
        /// fills _LeftText and _RightText, but the typed name is not deleted, so the expansion goes
        /// in at the caret. Nothing happens when no item of the template matches the context.
        /// Source updates are batched, and EndUpdate is told whether the expansion succeeded.
        /// </summary>
        public void ExpandTemplate(string templateName, bool isSecondaryTrigger)
        {
            CodeRush.TextExpansions.BeginExpansion();
            try
            {
                CodeRush.Caret.GetSurroundingText(out _LeftText, out _RightText);
                Template aTemplate;
                TemplateData aData;
                GetTemplateByName(templateName, isSecondaryTrigger, out aTemplate, out aData);
                if (aData != null)
                {
                    TemplateExpansion aExpansion = PrepareForExpansion(aTemplate, aData, true, templateName);

                    bool good = false;
                    CodeRush.Source.BeginUpdate();
                    try
                    {
                        good = DoExpansion(aTemplate, aData, aExpansion);
                    }
                    finally
                    {
                        CodeRush.Source.EndUpdate(good);
                    }
                }
            }
            finally
            {
                CodeRush.TextExpansions.EndExpansion();
            }
        }


        #endregion

        #region Editing Support

        #region Templates

        /// <summary>
        /// Loads a fresh set of template languages; the filtered lists keep their old contents
        /// until PerformFilter runs again.
        /// </summary>
        public void Reload()
        {
            _Templates = new TemplateLanguages();
        }
        #endregion

        #region Main Categories

        public TemplateCategoryCollection GetCategories()
        {
            return GetCategories(string.Empty);
        }

        /// <summary>
        /// The empty language key holds the language-neutral categories. Returns null when
        /// templates were never loaded or were cleared by a background reload in progress.
        /// </summary>
        public TemplateCategoryCollection GetCategories(string language)
        {
            if (language == null)
                return null;
            if (_Templates == null)
                return null;
            return _Templates[language];
        }
        #endregion

        #region Findings

        public TemplateCategory FindCategory(string name)
        {
            return FindCategory(name, string.Empty);
        }
        /// <summary>
        /// Walks the path one segment at a time through nested categories. It stops at the first
        /// missing segment and returns the deepest category found so far, so if the first two
        /// segments exist and the third does not, the second category is returned rather than null.
        /// Returns null only when even the first segment is missing.
        /// </summary>
        public TemplateCategory FindCategory(string name, string language)
        {
            TemplateCategoryCollection Categories = GetCategories(language);
            if (Categories == null)
                return null;
            TemplateCategory Result = null;
            string[] Path = StringUtils.SplitPath(name);
            for (int i = 0; i < Path.Length; i++)
            {
                TemplateCategory Found = FindCategory(Categories, Path[i]);

                if (Found == null)
                    break;
                Result = Found;
                Categories = Result.Categories;
            }
            return Result;
        }

        /// <summary>
        /// An empty parent means the language's top-level categories; otherwise the named
        /// category's children. Returns null when that category does not exist or no templates are
        /// loaded.
        /// </summary>
        private TemplateCategoryCollection GetParentCategoryCollection(string language, string category)
        {
            TemplateCategoryCollection result = null;
            if (StringUtils.IsNullOrEmpty(category))
                result = GetCategories(language);
            else
            {
                TemplateCategory parent = FindCategory(category, language);
                if (parent != null)
                    result = parent.Categories;
            }
            return result;
        }

        /// <summary>
        /// Linear search using a case-sensitive, culture-aware comparison; the first category with
        /// that name wins.
        /// </summary>
        private TemplateCategory FindCategory(TemplateCategoryCollection categories, string name)
        {
            if (categories == null || categories.Count == 0)
                return null;
            for (int i = categories.Count, j = 0; j < i; j++)
            {
                TemplateCategory Item = categories[j];
                if (string.Compare(Item.Name, name, false) == 0)
                    return Item;
            }
            return null;
        }
        /// <summary>
        /// Same rule as the category search: case-sensitive, and the first template with the name
        /// wins.
        /// </summary>
        private Template FindTemplate(TemplateCollection templates, string name)
        {
            if (templates == null || templates.Count == 0)
                return null;
            for (int i = templates.Count, j = 0; j < i; j++)
            {
                Template tpl = templates[j];
                if (string.Compare(tpl.Name, name, false) == 0)
                    return tpl;
            }
            return null;
        }
        #endregion
        #region Add/Remove/Rename

        public Template AddTemplate(string name, string category)
        {
            return AddTemplate(name, category, "");
        }
        /// <summary>
        /// Requires a category path; FindCategory may return an ancestor when only part of the path
        /// exists, and the new template is then added there. Names are not checked for uniqueness,
        /// so a second template with an existing name is simply added.
        /// </summary>
        public Template AddTemplate(string name, string category, string language)
        {
            if (category == null || category.Length == 0)
                return null;
            TemplateCategory parent = FindCategory(category, language);
            if (parent == null)
                return null;
            Template tpl = new Template(name);
            parent.Templates.Add(tpl);
            tpl.Category = parent;
            return tpl;
        }
        public void RemoveTemplate(string name, string category)
        {
            RemoveTemplate(name, category, "");
        }
        /// <summary>
        /// Removes only the first template with that name from the resolved category; missing
        /// categories or templates are ignored.
        /// </summary>
        public void RemoveTemplate(string name, string category, string language)
        {
            if (category == null || category.Length == 0)
                return;
            TemplateCategory parent = FindCategory(category, language);
            if (parent == null)
                return;
            TemplateCollection tpls = parent.Templates;
            if (tpls == null)
                return;
            Template tpl = FindTemplate(tpls, name);
            if (tpl == null)
                return;
            tpls.Remove(tpl);
        }
        public void RenameTemplate(string name, string newName, string category)
        {
            RenameTemplate(name, newName, category, "");
        }
        /// <summary>
        /// Renames without checking whether another template in the category already uses the new
        /// name.
        /// </summary>
        public void RenameTemplate(string name, string newName, string category, string language)
        {
            if (category == null || category.Length == 0)
                return;
            Template tpl = FindTemplate(name, category, language);
            if (tpl != null)
                tpl.Name = newName;
        }
        public Template FindTemplate(string name, string category)
        {
            return FindTemplate(name, category, "");
        }

        public Template FindTemplate(string name, string category, string language)
        {
            TemplateCategory parent = FindCategory(category, language);
            if (parent == null)
                return null;
            TemplateCollection tpls = parent.Templates;
            return FindTemplate(tpls, name);
        }
        public TemplateCategory AddCategory(string name, string parent)
        {
            return AddCategory(name, parent, "");
        }
        /// <summary>
        /// Adds to the root when parent is empty; returns null when the parent cannot be found.
        /// Duplicate category names are not rejected.
        /// </summary>
        public TemplateCategory AddCategory(string name, string parent, string language)
        {
            TemplateCategoryCollection parentCategories = GetParentCategoryCollection(language, parent);
            if (parentCategories == null)
                return null;
            TemplateCategory res = new TemplateCategory();
            res.Name = name;
            parentCategories.Add(res);
            return res;
        }

        public void RemoveCategory(string name, string parent)
        {
            RemoveCategory(name, parent, "");
        }
        public void RemoveCategory(string name, string parent, string language)
        {
            TemplateCategoryCollection parentCategories = GetParentCategoryCollection(language, parent);
            if (parentCategories == null)
                return;
            TemplateCategory res = FindCategory(parentCategories, name);
            if (res == null)
                return;
            parentCategories.Remove(res);
        }
        public void RenameCategory(string name, string newName, string parent)
        {
            RenameCategory(name, newName, parent, "");
        }
        public void RenameCategory(string name, string newName, string parent, string language)
        {
            TemplateCategoryCollection parentCategories = GetParentCategoryCollection(language, parent);
            if (parentCategories == null)
                return;
            TemplateCategory res = FindCategory(parentCategories, name);
            if (res != null)
                res.Name = newName;
        }
        /// <summary>
        /// Writes all template languages and then reloads the template editor's options page, so it
        /// shows the saved state.
        /// </summary>
        public void Save()
        {
            if (_Templates == null)
                return;
            _Templates.Store();
            CodeRush.Options.Reload(typeof(optTemplateEditor));
        }
        #endregion
        #endregion
        #region Others

        #region Actions

        /// <summary>
        /// Right-hand text counts as empty when it is empty, or when it is just a ")" or "]" that
        /// auto-completion inserted on this line. RightSideEmpty trims the text before calling
        /// this, but PossibleTemplateAtCursor passes the raw text.
        /// </summary>
        public bool IsRightSideEmpty(string text)
        {
            if (text == string.Empty)
                return true;
            if (text == ")" && this.AutoCompleteRecentlyInsertedClosingParen)
                return true;
            if (text == "]" && this.AutoCompleteRecentlyInsertedClosingBracket)
                return true;
            return false;
        }
        /// <summary>
        /// Skips rebuilding when the language has not changed, and while a background load is
        /// running, which will itself rebuild the lists.
        /// </summary>
        public void FilterTemplates(string languageID)
        {
            if (languageID == _CurrentLanguageID)
                return;
            if (_IsAsyncLoading) return;
            PerformFilter(languageID, CodeRush.Language.IsRazorView);
        }
        public void RefilterTemplates()
        {
            if (_IsAsyncLoading) return;
            PerformFilter(_CurrentLanguageID, CodeRush.Language.IsRazorView);
        }

        /// <summary>
        /// The language and Razor flag are read on the calling thread, before the work item starts.
        /// The work item clears _Templates so that PerformFilter loads them again from storage, and
        /// the flag is cleared in finally even if loading throws.
        /// </summary>
        internal void LoadTemplatesInBackground()
        {
            if (_IsAsyncLoading)
                return;
            string activeLanguage = CodeRush.Language.Active;
            bool isRazorView = CodeRush.Language.IsRazorView;
            _IsAsyncLoading = true;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    _Templates = null;
                    PerformFilter(activeLanguage, isRazorView);
                }
                finally
                {
                    _IsAsyncLoading = false;
                }
            });
        }

        /// <summary>
        /// Rebuilds the lookup lists: each list combines the language-neutral categories with the
        /// language's own, and the last constructor argument selects the secondary list. In Razor
        /// views, unless the language is HTML itself, extra lists combine neutral and HTML
        /// categories. The partial-match and root-category caches are dropped, so they are rebuilt
        /// on the next request. An empty languageID uses only neutral categories.
        /// </summary>
        private void PerformFilter(string languageID, bool isRazorView)
        {
            if (_Templates == null)
                _Templates = new TemplateLanguages();
            TemplateCategoryCollection languageCategories = null;
            if (languageID != string.Empty)
                languageCategories = _Templates[languageID];

            TemplateCategoryCollection Categories = _Templates[String.Empty];
            if (isRazorView && languageID != "HTML")
            {
                var middleCategories = _Templates["HTML"];
                _RazorMarkupPrimaryTemplates = new TemplateList(Categories, middleCategories, false);
                _RazorMarkupSecondaryTemplates = new TemplateList(Categories, middleCategories, true);
            }
            else
            {
                _RazorMarkupPrimaryTemplates = null;
                _RazorMarkupSecondaryTemplates = null;
            }
            _PrimaryTemplates = new TemplateList(Categories, languageCategories, false);
            _PrimaryTemplatesPartialMatch = new PartialMatchTemplates(_PrimaryTemplates);
            ResetPartialTemplates();
            _TemplatesByRootCategoryList = null;
            _SecondaryTemplates = new TemplateList(Categories, languageCategories, true);
            _SecondaryTemplatesPartialMatch = new PartialMatchTemplates(_SecondaryTemplates);
            _CurrentLanguageID = languageID;
        }

        bool IsHidedChar(char ch)
        {
            return ch == '\\' || ch == '/';
        }

        /// <summary>
        /// Backslash and slash are always kept from IntelliSense. Other special characters are kept
        /// only when some candidate name at the caret, followed by that character, can still match
        /// a primary or secondary template. Returns false before the lists are built.
        /// </summary>
        public bool ShouldHideCharFromIntellisense(char ch)
        {
            if (IsHidedChar(ch))
                return true;
            if (!PartialMatchTemplates.IsSpecialChar(ch))
                return false;
            if (_PrimaryTemplatesPartialMatch == null || _SecondaryTemplatesPartialMatch == null)
                return false;
            string Left, Right;
            CodeRush.Caret.GetSurroundingText(out Left, out Right);
            StringCollection TemplateNames = GetPossibleTemplateNames(Left);
            for (int i = TemplateNames.Count, j = 0; j < i; j++)
            {
                string TemplateName = TemplateNames[j];
                if (_PrimaryTemplatesPartialMatch.HasMatch(ch, TemplateName) ||
                    _SecondaryTemplatesPartialMatch.HasMatch(ch, TemplateName))
                    return true;
            }
            return false;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Depends on the text stored by the last lookup, so it only means something after a
        /// template name has been resolved at the caret.
        /// </summary>
        public bool ExpandingOnEmptyLine { get { return TextBeforeTemplateIsEmpty && RightSideEmpty; } }

        /// <summary>
        /// Reads the caret afresh instead of the stored fields: true when some candidate name ends
        /// at the caret and nothing meaningful follows it on the line.
        /// </summary>
        public bool PossibleTemplateAtCursor
        {
            get
            {
                string leftText, rightText;
                CodeRush.Caret.GetSurroundingText(out leftText, out rightText);
                StringCollection TemplateNames = GetPossibleTemplateNames(leftText);
                return (TemplateNames.Count > 0) && IsRightSideEmpty(rightText);
            }
        }

        public bool RightSideEmpty
        {
            get
            {
                string text = _TextAfterCurrentTemplate.Trim();
                return IsRightSideEmpty(text);
            }
        }

        public bool AutoCompleteRecentlyInsertedClosingBracket
        {
            // The "on this Line" contexts used by IsRightSideEmpty allow any earlier auto-inserted
            // bracket on the line, while the "Just Inserted" ones below, used by
            // AddAutoLineTerminator, need the most recent insertion.
            get { return CodeRush.Context.Satisfied(@"System\AutoCompletion\Inserted Closing Bracket on this Line") == ContextResult.Satisfied; }
        }

        public bool AutoCompleteRecentlyInsertedClosingParen
        {
            get { return CodeRush.Context.Satisfied(@"System\AutoCompletion\Inserted Closing Paren on this Line") == ContextResult.Satisfied; }
        }

        public bool AutoCompleteJustInsertedClosingBracket
        {
            get { return CodeRush.Context.Satisfied(@"System\AutoCompletion\Just Inserted Closing Bracket") == ContextResult.Satisfied; }
        }

        public bool AutoCompleteJustInsertedClosingParen
        {
            get { return CodeRush.Context.Satisfied(@"System\AutoCompletion\Just Inserted Closing Paren") == ContextResult.Satisfied; }
        }

        public bool InsideParens
        {
            get { return CodeRush.Context.Satisfied(@"Editor\Line\InParens") == ContextResult.Satisfied; }
        }

        public bool TextBeforeTemplateIsEmpty
        {
            get { return _TextBeforeCurrentTemplate.Trim() == string.Empty; }
        }

        public bool TextAfterTemplateIsEmpty
        {
            get { return _TextAfterCurrentTemplate.Trim() == string.Empty; }
        }


        public TemplateLanguages Templates
        {
            get { return _Templates; }
        }


        public TemplateList Primary
        {
            get { return _PrimaryTemplates; }
        }

        public TemplateList Secondary
        {
            get { return _SecondaryTemplates; }
        }


        public string LeftText
        {
            get { return _LeftText; }
        }

        public string RightText
        {
            get { return _RightText; }
        }

        public bool ShouldSupressActionHint
        {
            get { return _ShouldSupressActionHint; }
            set { _ShouldSupressActionHint = value; }
        }

        public string TemplateStoragePath
        {
            // Joins the template editor's category and page name as a file-system path.
            get { return System.IO.Path.Combine(optTemplateEditor.GetCategory(), optTemplateEditor.GetPageName()); }
        }
        #endregion

        #region ITemplateEngine Members

        /// <summary>
        /// Serves the partial-match list lazily. On the first call, or after the cache is reset, it
        /// starts a thread that builds the cache and returns a new LiteTemplateList(true) at once;
        /// it returns the same while that thread is alive. Only after the cache exists does it look
        /// at the caret. If the thread fails, the cache stays null and the next call starts another
        /// thread.
        /// </summary>
        LiteTemplateList ITemplateEngine.GetTemplatesContentAtCursor()
        {
            if (_PartialTemplateThread != null && _PartialTemplateThread.IsAlive)
                return new LiteTemplateList(true);
            if (_PartialTemplates == null)
            {
                _PartialTemplateThread = new Thread(SetPartialTemplates);
                _PartialTemplateThread.Start(languageDynamicLists);
                return new LiteTemplateList(true);
            }
            return GetTemplateListAtCursor();
        }

        /// <summary>
        /// Like GetTemplateAtCursor, but it collects partial matches rather than one template.
        /// Because GetTemplatesInContext returns a list for every non-empty name, the longest
        /// candidate always ends the loop, even when its list is empty. Returns
        /// LiteTemplateList(false) when there is no candidate, and null if an exception occurs.
        /// </summary>
        private LiteTemplateList GetTemplateListAtCursor()
        {
            LiteTemplateList result = null;
            try
            {
                CodeRush.TextExpansions.BeginExpansion();
                string testLeftText;
                string testRightText;
                CodeRush.Caret.GetSurroundingText(out testLeftText, out testRightText);
                StringCollection templateNames = GetPossibleTemplateNames(testLeftText);
                if (templateNames == null || templateNames.Count == 0)
                    return new LiteTemplateList(false);
                for (int i = templateNames.Count - 1; i >= 0; --i)
                {
                    _TextBeforeCurrentTemplate = testLeftText.Substring(0, testLeftText.Length - templateNames[i].Length);
                    _TextAfterCurrentTemplate = testRightText;
                    _LeftText = _TextBeforeCurrentTemplate;
                    _RightText = _TextAfterCurrentTemplate;
                    string newTemplateName = templateNames[i];
                    SetTemplateName(newTemplateName);
                    TemplateContainerList templateCandidatesD = GetPartialTemplates(newTemplateName);
                    LiteTemplateList newResult = GetTemplatesInContext(templateCandidatesD, newTemplateName);
                    if (newResult != null)
                    {
                        result = newResult;
                        break;
                    }
                }
                return result;
            }
            catch
            {
                return result;
            }
            finally
            {
                CodeRush.TextExpansions.EndExpansion();
            }
        }

        /// <summary>
        /// Runs on its own thread. It loads a separate TemplateLanguages instance instead of
        /// reading _Templates and groups the neutral categories first, then those of the language
        /// active when the thread runs.
        /// </summary>
        private void SetTemplatesByRootCategories()
        {
            TemplateLanguages languages = new TemplateLanguages();
            TemplateCategoryCollection languageCategories = null;
            string language = CodeRush.Language.Active;
            if (language != string.Empty)
                languageCategories = languages[language];

            TemplateCategoryCollection Categories = languages[String.Empty];
            _TemplatesByRootCategoryList = new TemplatesByRootCategoryList(Categories);
            _TemplatesByRootCategoryList.AddTemplatesCategory(languageCategories);
        }

        /// <summary>
        /// Dropping the cache makes the next GetTemplatesContentAtCursor start a new build, which
        /// also picks up a changed dynamic-lists value.
        /// </summary>
        public void ResetPartialTemplates()
        {
            if (_PartialTemplates != null)
                _PartialTemplates.Clear();
            _PartialTemplates = null;
        }

        /// <summary>
        /// Thread body for the partial-match cache. It loads its own template languages for the
        /// language active at that moment and wraps them with the dynamic lists passed as the
        /// thread argument. Any exception is swallowed, leaving the cache null so a later request
        /// tries again.
        /// </summary>
        private void SetPartialTemplates(object p)
        {
            try
            {
                TemplateLanguages languages = new TemplateLanguages();
                TemplateCategoryCollection languageCategories = null;
                string language = CodeRush.Language.Active;
                if (language != string.Empty)
                    languageCategories = languages[language];
                TemplateList baseCategories = new TemplateList(languages[String.Empty], languageCategories);
                if (baseCategories == null)
                    return;
                LanguageDynamicLists dynamicLists = p as LanguageDynamicLists;
                _PartialTemplates = new PartialTemplates(baseCategories, dynamicLists);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up the name as typed; if it has any uppercase letter, templates stored under its
        /// lowercase form are appended, so "IfE" also finds entries for "ife". Returns null for an
        /// empty name or before the cache is built.
        /// </summary>
        private TemplateContainerList GetPartialTemplates(string possibleName)
        {
            if (string.IsNullOrEmpty(possibleName) || _PartialTemplates == null)
                return null;
            TemplateContainerList partialTemplates = _PartialTemplates.Get(possibleName);
            if (HasAtLeastOneUpperCaseChar(possibleName))
            {
                TemplateContainerList lowerCaseTemplates = _PartialTemplates.Get(possibleName.ToLower());
                partialTemplates = TemplateContainerList.Concatenation(partialTemplates, lowerCaseTemplates);
            }
            return partialTemplates;
        }

        private bool HasAtLeastOneUpperCaseChar(string possibleName)
        {
            if (string.IsNullOrEmpty(possibleName))
                return false;
            foreach (var c in possibleName)
            {
                if (char.IsUpper(c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null only for an empty name; otherwise it always returns a list, possibly empty.
        /// Add is called once for each item whose context matches, so a template with two matching
        /// items is added twice.
        /// </summary>
        private LiteTemplateList GetTemplatesInContext(TemplateContainerList templateCandidatesD, string partialName)
        {
            if (string.IsNullOrEmpty(partialName))
                return null;
            LiteTemplateList result = new LiteTemplateList(partialName);
            if (templateCandidatesD == null)
                return result;
            var currentTemplates = templateCandidatesD.ToList();
            if (templateCandidatesD == null)
                return result;
            for (int i = 0; i < currentTemplates.Count; i++)
            {
                Template aTemplate = currentTemplates[i];
                if (aTemplate != null)
                {
                    aTemplate.PrepareForExpansion();
                    for (int j = 0; j < aTemplate.Items.Count; j++)
                    {
                        bool contextMatches = aTemplate.Items[j].ContextMatches();
                        if (contextMatches)
                            result.Add(aTemplate);
                    }
                }
            }
            return result;
        }
        #endregion
        #endregion

        /// <summary>
        /// Only read when the partial-match thread starts, so a new value takes effect after
        /// ResetPartialTemplates or the next PerformFilter.
        /// </summary>
        internal void SetDynamicLists(LanguageDynamicLists lists)
        {
            languageDynamicLists = lists;
        }

        /// <summary>
        /// Same lazy pattern as the partial-match cache: while the thread runs, or on the call that
        /// starts it, an empty list is returned, and the built list is returned after that.
        /// PerformFilter clears it so it is rebuilt for the new language.
        /// </summary>
        TemplatesByRootCategoryList ITemplateEngine.GetTemplatesRootCategories()
        {
            if (_TemplatesByRootCategoriesThread != null && _TemplatesByRootCategoriesThread.IsAlive)
                return new TemplatesByRootCategoryList();
            if (_TemplatesByRootCategoryList == null)
            {
                _TemplatesByRootCategoriesThread = new Thread(SetTemplatesByRootCategories);
                _TemplatesByRootCategoriesThread.Start();
                return new TemplatesByRootCategoryList();
            }
            return _TemplatesByRootCategoryList;
        }

        #region Pre/Postprocessing

        /// <summary>
        /// An expansion that begins with "$name$" names a preprocessor; when one is registered
        /// under that name, its output replaces the whole expansion. Text without a closing "$", or
        /// with an unknown name, is returned unchanged, together with its "$" prefix.
        /// </summary>
        private string PreProcess(string templateName, TemplateData templateData)
        {
            string Result = templateData.Expansion;
            if (string.IsNullOrEmpty(Result))
                return Result;
            if (Result.StartsWith("$"))
            {
                int i = Result.IndexOf("$", 1);
                if (i > 0)
                {
                    string s = Result.Substring(1, i - 1);
                    ITemplatePreprocessor aPreprocessor = CodeRush.Templates.GetTemplatePreprocessor(s);
                    if (aPreprocessor != null)
                        Result = aPreprocessor.Apply(templateName, templateData);
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns the indentation of the text's last line: scanning back from the end stops at the
        /// last line break, and every non-whitespace character discards the whitespace collected so
        /// far. For example, "foo\r\n    bar" gives four spaces, and "a\n\t" gives a tab. Text
        /// without a line break yields the leading whitespace of the whole string. Characters are
        /// collected right to left.
        /// </summary>
        private string GetLeadingWhiteSpace(string s)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(s))
                return string.Empty;
            int Len = s.Length;
            StringBuilder Whitespace = new StringBuilder();
            for (int i = Len - 1; i >= 0; i--)
            {
                char ch = s[i];
                if (ch == '\r' || ch == '\n')
                    break;
                if (!Char.IsWhiteSpace(ch))
                {
                    Whitespace.Length = 0;
                    continue;
                }
                Whitespace.Append(ch);
            }
            return Whitespace.ToString();
        }

        /// <summary>
        /// Every line except the first gets the prefix, because the first line continues the
        /// already indented line where the alias appeared; this keeps a multi-line alias aligned
        /// with its surroundings. An empty expansion gives an empty string.
        /// </summary>
        private string AddLeadingWhiteSpace(string leadingWhiteSpace, string aliasExpansion)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(leadingWhiteSpace))
                return aliasExpansion;
            if (CodeRush.StrUtil.IsNullOrEmpty(aliasExpansion))
                return string.Empty;
            string[] Lines = CodeRush.StrUtil.SplitLines(aliasExpansion);
            int LineCount = Lines.Length;
            for (int i = 0; i < LineCount; i++)
            {
                if (i != 0) Lines[i] = leadingWhiteSpace + Lines[i];
            }
            return CodeRush.StrUtil.JoinLines(Lines);
        }

        /// <summary>
        /// Replaces each alias command in the expansion with the expanded text of the template it
        /// names. The search goes recursively, the trigger is tried with its preferred kind first
        /// and then the other kind, and the alias items' namespaces are collected. A template
        /// already on _UsedStack gives an empty string and a log message, which stops cycles such
        /// as A calling B calling A. Context checking is bracketed, and the stack is popped in
        /// finally.
        /// </summary>
        private string ExpandAliases(string templateName, string expansion, bool isSecondaryTrigger, TemplateExpansion templateExpansion)
        {
            if (_UsedStack.Contains(templateName))
            {
                TemplateLog.SendMsg("Template {0} has a recursive template alias expansion", templateName);
                return string.Empty;
            }
            _UsedStack.Push(templateName);
            try
            {
                CodeRush.Context.BeginCheck();
                StringBuilder Result = new StringBuilder();
                string text;
                int BeginPos;

                while ((BeginPos = expansion.IndexOf(TemplateAliasBegin)) > -1)
                {
                    int EndPos;
                    // An alias prefix without a command-end marker after it is not an alias: the
                    // remaining text is copied unchanged and the loop ends.
                    if ((EndPos = expansion.IndexOf(CodeRush.Constants.TextCommandEnd, BeginPos)) > -1)
                    {
                        // Append text that precedes this alias command.
                        string LastText = expansion.Substring(0, BeginPos);
                        // Indentation is taken from the last line before the alias, before that
                        // text is appended, so nested multi-line output can be indented to match.
                        string LastLeadingWhitespace = GetLeadingWhiteSpace(LastText);
                        Result.Append(LastText);

                        // Process alias command.
                        text = expansion.Substring(BeginPos + 2, EndPos - BeginPos - 2); // get the alias command text, assign to "text"
                        string Params = CodeRush.StrUtil.GetParameters(ref text);
                        expansion = expansion.Substring(EndPos + 1); // put the rest of expansion string to "expansion"
                        // Parameters written in the alias call are set as variables before the
                        // nested template is expanded, so its text can use them.
                        if (Params != string.Empty)
                            CodeRush.StrUtil.SetVariables(Params);
                        Template AliasTemplate;
                        TemplateData AliasItem;
                        bool priorityToSecondary = isSecondaryTrigger;
                        if (!AliasTemplateInContext(text, priorityToSecondary, out AliasTemplate, out AliasItem))
                        {
                            priorityToSecondary = !priorityToSecondary;
                            // When neither trigger kind finds the alias, the command is dropped:
                            // it has already been cut from the expansion and nothing is appended
                            // in its place.
                            if (!AliasTemplateInContext(text, priorityToSecondary, out AliasTemplate, out AliasItem))
                                continue;
                        }
                        if (templateExpansion != null)
                            templateExpansion.AddNamespaces(AliasItem.UsingClause);
                        // Recursion uses the resolved template's own name, so the cycle check
                        // compares real template names, and it keeps whichever trigger kind found
                        // the alias.
                        string NestedExpansion = ExpandAliases(AliasTemplate.Name, AliasItem.Expansion, priorityToSecondary, templateExpansion);
                        NestedExpansion = AddLeadingWhiteSpace(LastLeadingWhitespace, NestedExpansion);
                        Result.Append(NestedExpansion);
                    }
                    else
                    {
                        Result.Append(expansion);
                        expansion = string.Empty;
                    }
                }
                if (expansion != string.Empty)
                    Result.Append(expansion);
                return Result.ToString();
            }
            finally
            {
                CodeRush.Context.EndCheck();
                _UsedStack.Pop();
            }
        }

        /// <summary>
        /// Removes every repeated copy of the suffix, so "x;;" with ";" becomes "x". The
        /// empty-suffix guard is required because every string ends with "", which would make the
        /// loop endless.
        /// </summary>
        private string RemoveTrailing(string aStr, string aSuffix)
        {
            if (aSuffix != string.Empty)
            {
                while (aStr.EndsWith(aSuffix))
                    aStr = aStr.Remove(aStr.Length - aSuffix.Length, aSuffix.Length);
            }
            return aStr;
        }

        /// <summary>
        /// Publishes the name through the "Set" string provider under the TemplateName key; the
        /// returned string is not used.
        /// </summary>
        private void SetTemplateName(string templateName)
        {
            CodeRush.Strings.Get("Set", "TemplateName," + templateName);
        }
        #endregion

        #region Text expansion

        /// <summary>
        /// Public form that has no TemplateExpansion, so namespaces needed by nested aliases are
        /// not collected.
        /// </summary>
        public string GetExpansion(TemplateData templateData, string templateName, bool isSecondaryTrigger)
        {
            string s = PreProcess(templateName, templateData);
            return GetExpansion(s, templateData, templateName, null, isSecondaryTrigger);
        }

        private string GetExpansion(string text, TemplateData templateData, string templateName, TemplateExpansion templateExpansion, bool isSecondaryTrigger)
        {
            SetTemplateName(templateName);
            // The steps run in this order on purpose: the last-character and terminator rules then
            // act on the fully expanded text, not on an unexpanded alias command.
            text = ExpandAliases(templateName, text, isSecondaryTrigger, templateExpansion);
            if (templateData.SuppressLastChar)
            {
                char aChar = CodeRush.StrUtil.LastChar(text);
                // Replaces the final character with a OneTrailing string-provider call for that
                // character, unless the text ends with a command end. For example, "foo;" becomes
                // "foo" followed by the provider call OneTrailing(;).
                if (aChar != CodeRush.Constants.TextCommandEnd)
                    text = CodeRush.StrUtil.LeftString(text, text.Length - 1) + CodeRush.Strings.StringProviderBegin + "OneTrailing(" + aChar + ")" + CodeRush.Constants.TextCommandEnd;
            }
            if (templateData.AutoTerminator == true)
                AddAutoLineTerminator(ref text);
            // When the caret is inside parentheses, every "=" in the text is doubled.
            if (templateData.UseDoubleEqualsInsideParens && InsideParens)
                text = text.Replace("=", "==");
            return text;
        }

        /// <summary>
        /// Runs the template's own preparation, preprocesses the item, records the item's using
        /// clause, and then expands aliases into the same object, so Namespaces holds the item's
        /// namespaces together with those of its aliases.
        /// </summary>
        private TemplateExpansion PrepareForExpansion(Template template, TemplateData templateData, bool isSecondaryTrigger, string templateName)
        {
            template.PrepareForExpansion();
            TemplateExpansion NewExpansion = new TemplateExpansion();
            NewExpansion.Expansion = PreProcess(templateName, templateData);
            NewExpansion.AddNamespaces(templateData.UsingClause);
            NewExpansion.Expansion = GetExpansion(NewExpansion.Expansion, templateData, templateName, NewExpansion, isSecondaryTrigger);
            return NewExpansion;
        }

        /// <summary>
        /// Adds or removes the language's statement terminator depending on what follows the caret
        /// in _RightText, which must be set first. A ")" or "]" just inserted by auto-completion,
        /// with a template name at the caret, gets exactly one terminator. A following terminator,
        /// a following ")" or a caret inside parentheses gets none. An empty rest of line, a "//"
        /// comment or a "}" gets exactly one. Anything else leaves the text as it is, and so does a
        /// language with no terminator.
        /// </summary>
        private void AddAutoLineTerminator(ref string expansion)
        {
            string StatementTerminator = CodeRush.Language.StatementTerminator;
            if (StatementTerminator == string.Empty)
                return;
            string trimmedRight = _RightText.Trim();
            // && binds tighter than ||, so either closing character counts only when
            // auto-completion inserted that same character just now.
            if (trimmedRight.StartsWith(")") && this.AutoCompleteJustInsertedClosingParen
                || trimmedRight.StartsWith("]") && this.AutoCompleteJustInsertedClosingBracket)
                if (this.PossibleTemplateAtCursor)
                {
                    expansion = RemoveTrailing(expansion, StatementTerminator) + StatementTerminator;
                    return;
                }
            if (trimmedRight.StartsWith(StatementTerminator) || trimmedRight.StartsWith(")") || InsideParens)
            {
                expansion = RemoveTrailing(expansion, StatementTerminator);
                return;
            }
            // With ";" as the terminator and nothing after the caret, "x = 0;;" becomes "x = 0;"
            // and "x = 0" becomes "x = 0;".
            if (trimmedRight == string.Empty || trimmedRight.StartsWith("//"))
            {
                expansion = RemoveTrailing(expansion, StatementTerminator) + StatementTerminator;
                return;
            }
            if (trimmedRight.StartsWith("}"))
                expansion = RemoveTrailing(expansion, StatementTerminator) + StatementTerminator;
        }
        #endregion
        #region Delete Template

        /// <summary>
        /// Deletes exactly MatchingName.Length characters to the left of the caret on the caret
        /// line and moves the caret to where the name began. The caret must sit right after the
        /// name, which ExpandAtCursor ensures by removing its temporary space first.
        /// </summary>
        private void DeleteTemplateName(Template template, TextDocument textDoc)
        {
            int Line = CodeRush.Caret.Line;
            int Offset = CodeRush.Caret.Offset;
            SourceRange NewTextRange = textDoc.SetText(
                new SourcePoint(Line, Offset - template.MatchingName.Length),
                new SourcePoint(Line, Offset),
                string.Empty);
            CodeRush.Caret.MoveTo(NewTextRange.Start);
        }

        #endregion

        #endregion
    }
}
