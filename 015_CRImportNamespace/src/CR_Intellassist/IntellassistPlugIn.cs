/*
 * Registers a CodeRush identifier-suggestion extension and supplies its two handlers, one that
 * builds the suggestion list and one that inserts text after a suggestion is accepted. On each
 * request, the typed prefix, the text right of the caret and the case setting are stored in
 * fields. Identifiers from the current source, from the other parts of a partial active class, and
 * from the declaring type's implemented interfaces then pass through one shared filter. On
 * acceptance, the accept key, whether the element is a method and whether the caret is in code
 * decide what text is added and which editor command, if any, runs.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CR_Intellassist
{
    public class IntellassistPlugIn : StandardPlugIn
    {
        private IntellassistExtension extIntellassistCore;

        private IContainer components;

        /// <summary>
        /// Adds itself to the supplied container before wiring the extension, so the container also
        /// owns this plug-in.
        /// </summary>
        public IntellassistPlugIn(IContainer aContainer)
        {
            aContainer.Add(this);
            InitializeComponent();
        }

        public IntellassistPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BeginInit and EndInit bracket the property settings so the extension and plug-in finish
        /// initializing together after both event handlers are attached.
        /// </summary>
        private void InitializeComponent() 
        {
            this.components = new System.ComponentModel.Container();
            this.extIntellassistCore = new DevExpress.CodeRush.Extensions.IntellassistExtension(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.extIntellassistCore)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.extIntellassistCore.ActivationOverrides.InCode = DevExpress.CodeRush.Extensions.ActivationOverride.Default;
            this.extIntellassistCore.ActivationOverrides.InComments = DevExpress.CodeRush.Extensions.ActivationOverride.Default;
            this.extIntellassistCore.ActivationOverrides.InStrings = DevExpress.CodeRush.Extensions.ActivationOverride.Default;
            this.extIntellassistCore.Description = "Suggests in-scope identifiers when typing in source code, strings, and comments.";
            this.extIntellassistCore.DisplayName = "Identifier Assist";
            this.extIntellassistCore.ExtensionName = "IntellassistCore";
            this.extIntellassistCore.Register = true;
            this.extIntellassistCore.Useable.Anywhere = true;
            this.extIntellassistCore.Useable.InClasses = true;
            this.extIntellassistCore.Useable.InMethods = true;
            this.extIntellassistCore.SuggestionAccepted += new DevExpress.CodeRush.Extensions.SuggestionAcceptedEventHandler(this.extIntellassistCore_SuggestionAccepted);
            this.extIntellassistCore.GetSuggestions += new DevExpress.CodeRush.Extensions.GetIntellassistSuggestionsEventHandler(this.extIntellassistCore_GetSuggestions);
            ((System.ComponentModel.ISupportInitialize)(this.extIntellassistCore)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(aDisposing);
        }

        const string STR_GETSTATEMENT = "get";
        const string STR_SETSTATEMENT = "set";

        /// <summary>
        /// Per-request state written at the top of extIntellassistCore_GetSuggestions and read by
        /// the filter methods, so those methods are only meaningful during that handler.
        /// </summary>
        private bool _IntellassistIsCaseSensitive;
        private bool _NoValueToCompareAgainst;
        private string _ValueToMatch;
        private string _RightText;
        private int _MinSuggestionLength;
        private int _RightTextLength;

        /// <summary>
        /// Rejects null elements, null names and names containing '[' or '.'. The name is lowered
        /// when matching is case-insensitive, so it compares against the equally lowered
        /// _ValueToMatch and _RightText.
        /// </summary>
        private bool GetSuggestion(LanguageElement identifier, out string compareName)
        {
            if (identifier == null)
            {
                compareName = "";
                return false;
            }
            compareName = identifier.Name;
            if (compareName == null)
                return false;
            if (compareName.IndexOf('[') >= 0 || compareName.IndexOf('.') >= 0)
                return false;

            if (!_IntellassistIsCaseSensitive)
                compareName = compareName.ToLower();

            return true;
        }

        /// <summary>
        /// Any typed text longer than three characters passes at once. Shorter text inside a
        /// property but outside its accessors is rejected when it is a prefix of "get" or "set".
        /// For example, "ge" gives "get".IndexOf("ge") == 0, so false.
        /// </summary>
        private bool ContextIsSatisfied()
        {
            // Filter get; and set;
            string testString = _ValueToMatch.ToLower();
            if (testString != null && testString.Length > STR_GETSTATEMENT.Length && testString.Length > STR_SETSTATEMENT.Length)
                return true;
            if (CodeRush.Source != null && CodeRush.Source.ActiveProperty != null && CodeRush.Source.ActivePropertyAccessor == null)
                // Filter "get" and "set"
                if (STR_GETSTATEMENT.IndexOf(testString) == 0 || STR_SETSTATEMENT.IndexOf(testString) == 0)
                    return false;
                else
                    return true;
            return true;
        }

        private bool SuggestionIsAppropriate(string suggestion)
        {

            // && binds tighter than ||, so an empty prefix skips the length, prefix and context
            // tests, but the right-text test always applies. With prefix "fo" and right text "ar",
            // the minimum is 4: "foobar" (6) passes, while "foar" (4) fails the strict length
            // check.
            return (_NoValueToCompareAgainst || suggestion.Length > _MinSuggestionLength && suggestion.StartsWith(_ValueToMatch) && ContextIsSatisfied()) &&
                   (_RightTextLength == 0 || suggestion.EndsWith(_RightText));
        }

        /// <summary>
        /// Returns null unless the class is partial and its project resolves it by full name.
        /// Symbol sync is disabled only around the lookup and re-enabled in finally, even if the
        /// lookup throws.
        /// </summary>
        private List<IdentifierList> GetPartialClassIdentifierList(Class activeClass)
        {
            if (activeClass == null || !activeClass.IsPartial)
                return null;
            IProjectElement aProject = activeClass.Project;
            if (aProject == null)
                return null;
            IElement resultsElement = null;
            aProject.SourceModel.DisableSymbolsSync();
            try
            {
                resultsElement = aProject.FindElementByFullName(activeClass.FullName);
            }
            finally
            {
                aProject.SourceModel.EnableSymbolsSync();
            }
            if (resultsElement == null)
                return null;

            LanguageElementCollection classes = LanguageElementRestorer.ConvertToLanguageElements(resultsElement);
            if (classes == null || classes.Count == 0)
                return null;

            List<IdentifierList> result = new List<IdentifierList>();
            // Skips the active part, which is already covered by CodeRush.Source.Identifiers. Each
            // other non-empty part yields an IdentifierList anchored at the end position of its
            // last child node.
            foreach (LanguageElement aClass in classes)
            {
                if (aClass == activeClass)
                    continue;
                int count = aClass.NodeCount;
                if (count == 0)
                    continue;
                LanguageElement lastNode = (LanguageElement)aClass.Nodes[count - 1];
                result.Add(new IdentifierList(lastNode, lastNode.EndLine, lastNode.EndOffset));
            }
            return result;
        }

        /// <summary>
        /// Duplicate lookup uses the element's original-case Name. A repeated name raises that
        /// suggestion's RepeatCount instead of adding a second entry, and the accept handler reads
        /// this count.
        /// </summary>
        private void FillSuggestionsList(GetIntellassistSuggestionsEventArgs ea, System.Collections.IEnumerable enumerator)
        {
            string compareName;
            foreach (LanguageElement element in enumerator)
            {
                if ((GetSuggestion(element, out compareName)) && SuggestionIsAppropriate(compareName))
                {
                    int index = ea.StandardPriorityList.IndexOf(element.Name);
                    if (index >= 0)
                        ea.StandardPriorityList[index].RepeatCount++;
                    else
                    {
                        IntellassistSuggestion suggestion = new IntellassistSuggestion(element.Name);
                        suggestion.Hint = string.Format("{0} - {1}", element.ParentPath, element.Name);
                        suggestion.ImageIndex = element.GetImageIndex();
                        suggestion.CustomData = new LanguageElementData(element);
                        ea.StandardPriorityList.Add(suggestion);
                    }
                }
            }
        }

        private void extIntellassistCore_GetSuggestions(GetIntellassistSuggestionsEventArgs ea)
        {
            // Returns no suggestions when there is no active file or view, or when the selection
            // is in Smart mode.
            if (CodeRush.Source.ActiveFileNode == null)
                return;
            TextView text = CodeRush.TextViews.Active;
            if (text == null)
                return;
            if (text.Selection.Mode == TextSelectionMode.Smart)
                return;

            _ValueToMatch = ea.ValueToMatch;
            _RightText = ea.TextToRight;
            if (_RightText == null)
                _RightText = "";
            _IntellassistIsCaseSensitive = ea.CaseSensitive;
            if (!_IntellassistIsCaseSensitive)
            {
                // Both inputs are lowered once here, and GetSuggestion lowers each candidate, so
                // all later comparisons are case-insensitive in this mode.
                _ValueToMatch = _ValueToMatch.ToLower();
                _RightText = _RightText.ToLower();
            }
            _RightTextLength = _RightText.Length;
            // A suggestion must be longer than the prefix and right text combined, so it must add
            // at least one character between them.
            _MinSuggestionLength = _ValueToMatch.Length + _RightTextLength;
            _NoValueToCompareAgainst = _ValueToMatch == null || _ValueToMatch.Length == 0;

            FillSuggestionsList(ea, CodeRush.Source.Identifiers);

            Class aClass = CodeRush.Source.ActiveClass;
            List<IdentifierList> partialElements = GetPartialClassIdentifierList(aClass);
            if (partialElements != null)
            {
                foreach (IdentifierList elements in partialElements)
                {
                    if (elements == null)
                        continue;
                    FillSuggestionsList(ea, elements);
                }
            }

            // Interface names are plain strings and carry no LanguageElementData, so the accept
            // handler inserts nothing extra for them.
            LanguageElement element = CodeRush.Source.Active;
            if (element == null)
                return;
            Class declaringType = element.GetDeclaringType();
            if (declaringType == null)
                return;
            if (declaringType.Implements != null)
            {
                foreach (string interfaceName in declaringType.Implements)
                {
                    string compareInterfaceName = _IntellassistIsCaseSensitive ? interfaceName : interfaceName.ToLower();
                    // The filter uses the lowered copy, but the duplicate check and the inserted
                    // suggestion use the name as declared.
                    if (SuggestionIsAppropriate(compareInterfaceName) && ea.StandardPriorityList.IndexOf(interfaceName) < 0)
                    {
                        string hint = string.Format("{0} (implemented by {1}).", interfaceName, declaringType.Name);
                        ea.StandardPriorityList.Add(new IntellassistSuggestion(interfaceName, hint, 27));
                    }
                }
            }
        }

        private void extIntellassistCore_SuggestionAccepted(SuggestionAcceptedEventArgs ea)
        {
            // Acts only on suggestions built by FillSuggestionsList, which attach
            // LanguageElementData.
            if (ea.AcceptedSuggestion.CustomData is LanguageElementData == false)
                return;
            string extraText = "";
            bool insertParens = false;

            string regionHeader = CodeRush.Language.GetRegionHeader("").Trim();
            int caret = CodeRush.Caret.Line;
            // A caret line starting with the language's region header counts as non-code, like
            // comments and strings, so no parentheses are added there automatically.
            bool insideRegionHeader = CodeRush.Documents.ActiveTextDocument.GetLine(caret).TrimStart().StartsWith(regionHeader);
            bool insideCode = !CodeRush.Source.InsideComment && CodeRush.Source.ActiveString == null && !insideRegionHeader;
            LanguageElementData data = (LanguageElementData)ea.AcceptedSuggestion.CustomData;
            string rightText = CodeRush.Caret.RightText;
            if (rightText == null)
                rightText = "";
            rightText = rightText.Trim();
            string suffix = "";
            // Enter always adds parentheses and Dot appends a period. Any other key adds
            // parentheses only for a method in code when the trimmed text after the caret does not
            // already start with "(".
            if (ea.AcceptKey == AcceptKey.Enter)
                insertParens = true;
            else if (ea.AcceptKey == AcceptKey.Dot)
            {
                extraText = ".";
                if (CodeRush.VSSettings.TextEditor.ActiveLanguage.AutoListMembers)
                    suffix = "Edit.CompleteWord";
            }
            else if (data.IsMethod && insideCode && rightText.StartsWith("(") == false)
                insertParens = true;

            if (insertParens)
            {
                string extraNewLines = "";
                // A marker and cursor are placed inside the parentheses when the method takes
                // parameters or its name matched more than one element.
                bool insertMarker = data.IsMethod && (data.ParamCount > 0 || ea.AcceptedSuggestion.RepeatCount > 0);
                // A semicolon is appended only in non-Basic languages, in code, when nothing
                // follows the caret on the line.
                if (insideCode && !CodeRush.Language.IsBasic)
                    if (rightText == "")
                        extraNewLines = ";";
                string parameters;
                if (insertMarker)
                    parameters = "(«Marker(15)»«Cursor»)";
                else
                    parameters = "()";
                extraText = parameters + extraNewLines;
                if (CodeRush.VSSettings.TextEditor.ActiveLanguage.AutoListParams)
                    suffix = "Edit.ParameterInfo";
            }

            // The parameter-info or complete-word command runs after insertion, and only when the
            // matching Visual Studio auto-list setting is on.
            if (extraText != "")
                CodeRush.TextExpansions.Insert(extraText);
            if (suffix != "")
                CodeRush.Command.Execute(suffix);
        }
    }
}
