/*
 * Wraps code issue providers so that each forwards its language check and its issue check to a
 * language filter and a searcher, and builds the edits that fill in a switch over an enum. A
 * wrapper subscribes to the provider's two events when it is built and detaches them in Clear.
 * Language subclasses answer the language check by comparing the language ID, and the structure
 * wrapper hands the issue check to its searcher. For switch edits, the helper finds the switch,
 * adds cases to an ElementBuilder, turns the builder's generated text into an insertion at a
 * chosen point, then applies it as one undo step, deleting an old range first when one is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StaticAnalysisTools.StandAlone;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.ZenmeRix.TextBuffers;

namespace CR_CodeIssueUI {
    public partial class CodeIssueProviders : StandardPlugIn
    {
        /// <summary>
        /// One pending edit: text to insert at a point, the undo caption to record it under, and
        /// whether the inserted range is reformatted afterwards.
        /// </summary>
        private class SimpleCodeInsertion {
            private string _ActionName;
            private bool _FormatRange;
            private SourcePoint _Location;
            private string _Code;

            /// <summary>
            /// ActionName and FormatRange keep their defaults (null, false) unless set, as
            /// GetCodeInsertionAtPoint does through an object initializer.
            /// </summary>
            public SimpleCodeInsertion(SourcePoint location, string code) {
                _Location = location;
                _Code = code;
            }

            public SourcePoint Location { get { return _Location; } }
            public string Code { get { return _Code; } }
            public string ActionName { get { return _ActionName; } set { _ActionName = value; } }
            public bool FormatRange { get { return _FormatRange; } set { _FormatRange = value; } }
        }
        /// <summary>
        /// Builds and applies the text that adds missing enum cases or a default case to a switch.
        /// Each Get…Change method fills the passed builder first and only then generates its code,
        /// so the builder should start empty and must not be reused between calls.
        /// </summary>
        private class DeclareMissingCaseStatementsHelper : BaseSwitchCodeIssueSearcher {
            /// <summary>
            /// Queues a default case with a break in the builder; it needs no code position because
            /// placement is chosen later by GetCodeInsertionAfterLastChild.
            /// </summary>
            private void AddMissingDefaultCaseStatement(ElementBuilder builder, Switch switchStmt) {
                if (switchStmt == null || builder == null)
                    return;
                LanguageElement codeLastChild = null;
                // With no usable block, the default case is nested in a new block so the generated
                // text supplies its own braces.
                if (!IsSwitchHasCorrectBlock(switchStmt))
                    codeLastChild = builder.AddBlock(null);
                Case addedCase = builder.AddCase(codeLastChild, string.Empty);
                addedCase.IsDefault = true;
                builder.AddBreak(addedCase);
            }
            /// <summary>
            /// Picks the insertion point for a default case. It goes after the last code child when
            /// there is one; otherwise it goes after the closing parenthesis when the switch lacks
            /// a usable block, or just before the block's end when the block exists but is empty.
            /// </summary>
            private SimpleCodeInsertion GetCodeInsertionAfterLastChild(string actionName, TextDocument document, Switch switchStmt, ElementBuilder builder) {
                LanguageElement codeLastChild = switchStmt.GetLastCodeChild();
                if (codeLastChild != null)
                    return GetCodeInsertionAfterElement(actionName, document, codeLastChild, builder);
                
                SourcePoint insertionPoint = SourcePoint.Empty;
                if (!IsSwitchHasCorrectBlock(switchStmt))
                    insertionPoint = switchStmt.ParensRange.End;
                else
                    insertionPoint = switchStmt.BlockEnd.Start;
                return GetCodeInsertionAtPoint(actionName, document, insertionPoint, builder);
            }
            /// <summary>
            /// Inserts right after the element's range end; a null element yields no insertion.
            /// </summary>
            private SimpleCodeInsertion GetCodeInsertionAfterElement(string actionName, TextDocument document, LanguageElement element, ElementBuilder builder) {
                if (element == null)
                    return null;
                return GetCodeInsertionAtPoint(actionName, document, element.Range.End, builder);
            }
            private SimpleCodeInsertion GetCodeInsertionAtPoint(string actionName, TextDocument document, SourcePoint point, ElementBuilder builder) {
                // An empty point means there is nowhere to insert, so the caller gets null and
                // ApplyCodeInsertion then does nothing.
                if (point.IsEmpty)
                    return null;
                // All content queued in the builder so far is rendered here into a single string.
                string insertionText = builder.GenerateCode();
                return new SimpleCodeInsertion(point, insertionText) { ActionName = actionName, FormatRange = true };
            }
            /// <summary>
            /// Normalizes the line breaks around inserted text to its surroundings: one trailing
            /// terminator is dropped, then a CRLF is added at the start or end only where the
            /// document position asks for one and the text lacks it.
            /// </summary>
            private string AddLineTerminatorsIfNeeded(TextDocument document, SourcePoint insertionPoint, string text) {
                if (CodeRush.StrUtil.EndsWithLineTerminator(text))
                    text = CodeRush.StrUtil.RemoveTrailingLineTerminator(text);

                if (CodeRush.StrUtil.IsStartLineTerminatorNeeded(document, insertionPoint) && !CodeRush.StrUtil.StartsWithLineTerminator(text))
                    text = "\r\n" + text;

                if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(document, insertionPoint) && !CodeRush.StrUtil.EndsWithLineTerminator(text))
                    text += "\r\n";
                return text;
            }
            /// <summary>
            /// Applies an insertion inside a single undo group so the delete, insert and format
            /// undo together. The delete runs first; the delete range from
            /// GetDeclareMissingCaseStatementsChange starts at the insertion point, so removing it
            /// leaves that point valid.
            /// </summary>
            private void ApplyCodeInsertion(TextDocument document, SimpleCodeInsertion codeInsertion, SourceRange deleteRange) {
                if (document == null || codeInsertion == null)
                    return;
                CodeRush.UndoStack.BeginUpdate(codeInsertion.ActionName);
                try {
                    if (!deleteRange.IsEmpty)
                        document.DeleteText(deleteRange);
                    SourcePoint placeToInsert = codeInsertion.Location;
                    string codeToInsert = AddLineTerminatorsIfNeeded(document, placeToInsert, codeInsertion.Code);
                    SourceRange insertRange = document.InsertText(placeToInsert, codeToInsert);
                    if (codeInsertion.FormatRange) {
                        // The end is moved by OffsetPoint(1, 0) before formatting, widening the
                        // formatted range past the inserted text.
                        insertRange.End = insertRange.End.OffsetPoint(1, 0);
                        document.Format(insertRange, true);
                    }
                } finally {
                    CodeRush.UndoStack.EndUpdate();
                }
            }
            /// <summary>
            /// The override has an empty body, so running this helper as a searcher reports no
            /// issues.
            /// </summary>
            protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt) {
            }
            /// <summary>
            /// Resolves the switch for an element: either the element is the switch itself or it
            /// sits inside the switch's expression. An element in the switch body, or a switch with
            /// no expression, gives null.
            /// </summary>
            public Switch GetSwitchStatement(LanguageElement element) {
                if (element == null)
                    return null;
                Switch switchStmt = element as Switch;
                if (switchStmt == null) {
                    switchStmt = element.GetParent(LanguageElementType.Switch) as Switch;
                    if (switchStmt == null || switchStmt.Expression == null)
                        return null;
                    // A caret inside the expression counts, for example within the parentheses of
                    // switch (color), but one inside a case below does not.
                    if (!switchStmt.Expression.Range.Contains(element.Range))
                        return null;
                }
                // A switch whose block range is empty is rejected whichever way it was found.
                if (switchStmt != null && switchStmt.BlockRange.IsEmpty)
                    return null;
                return switchStmt;
            }
            /// <summary>
            /// Copies the base searcher's missing members into a list of enum elements; null from
            /// the base stays null, and each member is cast to IEnumElement.
            /// </summary>
            public IEnumerable<IEnumElement> GetMissingCases(ISwitchStatement switchStmt) {
                List<IEnumElement> result = new List<IEnumElement>();
                IEnumerable<IMemberElement> missingEnumElements = GetMissingEnumElements(switchStmt);
                if (missingEnumElements == null)
                    return null;
                foreach (IEnumElement missingElement in missingEnumElements)
                    result.Add(missingElement);
                return result;
            }
            /// <summary>
            /// True only when the element resolves to a switch and at least one enum member has no
            /// case; a null or empty result both give false.
            /// </summary>
            public bool CanDeclareMissingCaseStatements(LanguageElement element) {
                Switch switchStmt = GetSwitchStatement(element);
                if (switchStmt == null)
                    return false;
                IEnumerable<IEnumElement> missingElements = GetMissingCases(switchStmt);
                if (missingElements == null)
                    return false;
                List<IEnumElement> missingElementList = new List<IEnumElement>(missingElements);
                if (missingElementList.Count == 0)
                    return false;
                return true;
            }
            /// <summary>
            /// A block counts as usable only when it exists and its code range spans at least one
            /// position, so empty braces or a missing block both give false.
            /// </summary>
            private bool IsSwitchHasCorrectBlock(Switch switchStmt) {
                if (switchStmt == null)
                    return false;
                return switchStmt.HasBlock && switchStmt.BlockCodeRange.Start < switchStmt.BlockCodeRange.End;
            }
            /// <summary>
            /// Builds the missing-case insertion, and through deleteRange also the text to remove
            /// first; deleteRange stays empty unless a trailing empty case is replaced. Without a
            /// usable block, a new block holding all missing cases goes after the closing
            /// parenthesis.
            /// </summary>
            public SimpleCodeInsertion GetDeclareMissingCaseStatementsChange(string actionName, TextDocument document, LanguageElement element, ElementBuilder builder, out SourceRange deleteRange) {
                deleteRange = SourceRange.Empty;
                if (element == null)
                    return null;
                Switch switchStmt = GetSwitchStatement(element);
                if (switchStmt == null)
                    return null;
                SourcePoint insertionPoint = SourcePoint.Empty;
                if (!IsSwitchHasCorrectBlock(switchStmt)) {
                    insertionPoint = switchStmt.ParensRange.End;
                    Block block = builder.AddBlock(null);
                    AddMissingCasesToBuilder(switchStmt, builder, block);
                    return GetCodeInsertionAtPoint(actionName, document, insertionPoint, builder);
                }
                // By default the new cases go just before the closing brace; the steps below may
                // move them.
                insertionPoint = switchStmt.BlockEnd.Start;
                LanguageElement codeLastChild = switchStmt.GetLastCodeChild();
                Case caseLastChild = codeLastChild as Case;
                // A last case with no statements, such as a bare case Red:, is replaced: it is
                // deleted and, if it has a label, rebuilt with a break at its own start, ahead of
                // the new cases. The search then steps back to the case before it, or to none.
                if (caseLastChild != null && caseLastChild.Nodes.Count == 0) {
                    insertionPoint = new SourcePoint(caseLastChild.StartLine, caseLastChild.StartOffset);
                    deleteRange = caseLastChild.Range;
                    if (caseLastChild.Expression != null) {
                        Case emptyCase = builder.AddCase(null, caseLastChild.Expression);
                        builder.AddBreak(emptyCase);
                    }
                    if (caseLastChild.PreviousCodeSibling != null && caseLastChild.PreviousCodeSibling is Case) {
                        codeLastChild = caseLastChild.PreviousCodeSibling;
                        caseLastChild = codeLastChild as Case;
                    } else {
                        codeLastChild = null;
                        caseLastChild = null;
                    }
                }
                // Missing cases are queued after any rebuilt case, so the rebuilt one comes first
                // in the generated text.
                AddMissingCasesToBuilder(switchStmt, builder, null);
                // When the last case is default, the new cases are placed after the case before
                // it, keeping default last. For example, case A: break; default: break; with B
                // missing inserts case B after case A.
                if (caseLastChild != null && caseLastChild.IsDefault && caseLastChild.PreviousCodeSibling != null)
                    codeLastChild = caseLastChild.PreviousCodeSibling;

                if (codeLastChild != null) {
                    // A moved insertion point means an empty case is being replaced, so the text
                    // goes at that case's start rather than after the previous case.
                    if (insertionPoint != switchStmt.BlockEnd.Start) {
                        return GetCodeInsertionAtPoint(actionName, document, insertionPoint, builder);
                    } else {
                        return GetCodeInsertionAfterElement(actionName, document, codeLastChild, builder);
                    }
                } else
                    return GetCodeInsertionAtPoint(actionName, document, insertionPoint, builder);
            }
            /// <summary>
            /// Adds one case with a break per missing member under the given parent, or at top
            /// level when parent is null. The enum reference is built once from the first member's
            /// parent type and simplified for the source file, so every label uses the same prefix.
            /// </summary>
            private void AddMissingCasesToBuilder(Switch switchStmt, ElementBuilder builder, LanguageElement parent) {
                SourceFile sourceModel = switchStmt.FileNode;
                IEnumerable<IEnumElement> missingCases = GetMissingCases(switchStmt);
                ILanguageService language = ParserServices.LanguageService;
                TypeReferenceExpression complexEnumReference = null;
                IEnumerationElement enumElement = null;
                foreach (IEnumElement missingCase in missingCases) {
                    if (enumElement == null) {
                        enumElement = missingCase.ParentType as IEnumerationElement;
                        complexEnumReference = SourceModelUtils.CreateTypeReferenceExpression(enumElement);
                        complexEnumReference.SetParent(switchStmt);
                        complexEnumReference = SourceModelUtils.SimplifyTypeReference(sourceModel, complexEnumReference);
                    }
                    // With a type access operator of ".", a missing Green of enum Color whose
                    // reference simplifies to Color gives the label Color.Green.
                    string caseLabel = complexEnumReference.FullSignature + language.TypeAccessOperator + missingCase.Name;
                    Case newCase = builder.AddCase(parent, caseLabel);
                    builder.AddBreak(newCase);
                }
            }
            /// <summary>
            /// Builds the missing-case change and applies it; a null change leaves the document
            /// untouched.
            /// </summary>
            public void DeclareMissingCaseStatements(string actionName, TextDocument document, LanguageElement element, ElementBuilder builder) {
                SourceRange deleteRange;
                SimpleCodeInsertion codeInsertion = GetDeclareMissingCaseStatementsChange(actionName, document, element, builder, out deleteRange);
                ApplyCodeInsertion(document, codeInsertion, deleteRange);
            }
            /// <summary>
            /// True only when the element resolves to a switch that the base searcher reports as
            /// missing its else clause.
            /// </summary>
            public bool CanDeclareMissingDefaultCaseStatement(LanguageElement element) {
                Switch switchStmt = GetSwitchStatement(element);
                if (switchStmt == null)
                    return false;
                return SwitchMissesElseClause(switchStmt);
            }
            /// <summary>
            /// The switch is resolved here without a null check; AddMissingDefaultCaseStatement
            /// ignores a null switch, but GetCodeInsertionAfterLastChild then uses it.
            /// </summary>
            public SimpleCodeInsertion GetDeclareMissingDefaultCaseStatementChange(string actionName, TextDocument document, LanguageElement element, ElementBuilder builder) {
                if (element == null)
                    return null;
                Switch switchStmt = GetSwitchStatement(element);
                AddMissingDefaultCaseStatement(builder, switchStmt);
                return GetCodeInsertionAfterLastChild(actionName, document, switchStmt, builder);
            }
            /// <summary>
            /// No delete range is passed, because adding a default case only inserts text.
            /// </summary>
            public void DeclareMissingDefaultCaseStatement(string actionName, TextDocument document, LanguageElement element, ElementBuilder builder) {
                SimpleCodeInsertion codeInsertion = GetDeclareMissingDefaultCaseStatementChange(actionName, document, element, builder);
                ApplyCodeInsertion(document, codeInsertion, SourceRange.Empty);
            }
        }

        /// <summary>
        /// Lazily yields the provider of each non-null wrapper in _Wrappers; a null _Wrappers
        /// yields nothing.
        /// </summary>
        private IEnumerable<CodeIssueProvider> CodeIssueProviderList
        {
            get
            {
                if (_Wrappers != null)
                {
                    foreach (CodeIssueWrapperBase wrapper in _Wrappers)
                    {
                        if (wrapper == null)
                            continue;
                        yield return wrapper.Provider;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hooks a provider's CheckCodeIssues and LanguageSupported events to overridable methods that
    /// do nothing by default. The subscription is made in the constructor and lasts until Clear is
    /// called.
    /// </summary>
    internal class CodeIssueWrapperBase
    {
        private CodeIssueProvider _Provider;

        public CodeIssueWrapperBase(CodeIssueProvider provider) : this(provider, null) { }
        /// <summary>
        /// A null provider throws; a null or empty name keeps the provider's current ProviderName.
        /// </summary>
        public CodeIssueWrapperBase(CodeIssueProvider provider, string providerName)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            _Provider = provider;
            if (_Provider != null && !String.IsNullOrEmpty(providerName))
                provider.ProviderName = providerName;
            _Provider.CheckCodeIssues += ehProvider_CheckCodeIssues;
            _Provider.LanguageSupported += ehProvider_LanguageSupported;
        }

        protected virtual void OnCheckLanguage(LanguageSupportedEventArgs ea) { }
        protected virtual void OnCheckCodeIssues(CheckCodeIssuesEventArgs ea) { }

        /// <summary>
        /// Detaches both handlers; calling it twice is harmless because removing a handler that is
        /// not attached does nothing.
        /// </summary>
        public void Clear()
        {
            _Provider.CheckCodeIssues -= ehProvider_CheckCodeIssues;
            _Provider.LanguageSupported -= ehProvider_LanguageSupported;
        }

        private void ehProvider_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            OnCheckLanguage(ea);
        }
        private void ehProvider_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            OnCheckCodeIssues(ea);
        }

        public CodeIssueProvider Provider { get { return _Provider; } }
    }

    /// <summary>
    /// Routes the issue check to a searcher; with a null searcher the check does nothing.
    /// </summary>
    internal class StructureCodeIssueWrapper : CodeIssueWrapperBase
    {
        private BaseCodeIssueSearcher _Searcher;

        public StructureCodeIssueWrapper(CodeIssueProvider provider, BaseCodeIssueSearcher searcher) : this(provider, null, searcher) { }
        public StructureCodeIssueWrapper(CodeIssueProvider provider, string providerName, BaseCodeIssueSearcher searcher) : base(provider, providerName)
        {
            _Searcher = searcher;
        }

        protected override void OnCheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            if (_Searcher == null)
                return;
            _Searcher.CheckCodeIssues(ea);
        }
    }

    /// <summary>
    /// Answers the language check by setting Handled from LanguageIsSupported; the override is
    /// sealed, so subclasses only choose which language IDs match.
    /// </summary>
    internal abstract class LanguageBasedCodeIssueWrapper : StructureCodeIssueWrapper
    {
        protected abstract bool LanguageIsSupported(string languageID);

        public LanguageBasedCodeIssueWrapper(CodeIssueProvider provider, BaseCodeIssueSearcher searcher) : base(provider, searcher) { }
        public LanguageBasedCodeIssueWrapper(CodeIssueProvider provider, string providerName, BaseCodeIssueSearcher searcher) : base(provider, providerName, searcher) { }

        protected sealed override void OnCheckLanguage(LanguageSupportedEventArgs ea)
        {
            ea.Handled = LanguageIsSupported(ea.LanguageID);
        }
    }
    /// <summary>
    /// Matches only the language ID "CSharp", compared exactly and case-sensitively.
    /// </summary>
    internal class CSharpCodeIssueWrapper : LanguageBasedCodeIssueWrapper
    {
        public CSharpCodeIssueWrapper(CodeIssueProvider provider, BaseCodeIssueSearcher searcher) : base(provider, searcher) { }
        public CSharpCodeIssueWrapper(CodeIssueProvider provider, string providerName, BaseCodeIssueSearcher searcher) : base(provider, providerName, searcher) { }

        protected override bool LanguageIsSupported(string languageID)
        {
            return languageID == "CSharp";
        }
    }
    /// <summary>
    /// Matches "CSharp" and "Basic"; subclasses can widen this through base.LanguageIsSupported.
    /// </summary>
    internal class CSharpOrVbCodeIssueWrapper : LanguageBasedCodeIssueWrapper
    {
        public CSharpOrVbCodeIssueWrapper(CodeIssueProvider provider, BaseCodeIssueSearcher searcher) : base(provider, null, searcher) { }
        public CSharpOrVbCodeIssueWrapper(CodeIssueProvider provider, string providerName, BaseCodeIssueSearcher searcher) : base(provider, providerName, searcher) { }

        protected override bool LanguageIsSupported(string languageID)
        {
            return languageID == "CSharp" || languageID == "Basic";
        }
    }

    /// <summary>
    /// Matches pages and scripts by the IDs "HTML", "HTML/XML" and "JavaScript".
    /// </summary>
    internal class MarkupCodeIssueWrapper : LanguageBasedCodeIssueWrapper
    {
        public MarkupCodeIssueWrapper(CodeIssueProvider provider, BaseCodeIssueSearcher searcher) : base(provider, searcher) { }
        public MarkupCodeIssueWrapper(CodeIssueProvider provider, string providerName, BaseCodeIssueSearcher searcher) : base(provider, providerName, searcher) { }

        protected override bool LanguageIsSupported(string languageID)
        {
            // ASP.NET pages are "HTML", plain pages (.htm, .html) "HTML/XML", as 106's script searcher takes them.
            return languageID == "HTML" ||
                   languageID == "HTML/XML" ||
                   languageID == "JavaScript";
        }
    }

    /// <summary>
    /// Matches only the language ID "XAML".
    /// </summary>
    internal class XamlCodeIssueWrapper : LanguageBasedCodeIssueWrapper
    {
        public XamlCodeIssueWrapper(CodeIssueProvider provider, BaseCodeIssueSearcher searcher) : base(provider, searcher) { }
        public XamlCodeIssueWrapper(CodeIssueProvider provider, string providerName, BaseCodeIssueSearcher searcher) : base(provider, providerName, searcher) { }

        protected override bool LanguageIsSupported(string languageID)
        {
            return languageID == "XAML";
        }
    }
    /// <summary>
    /// Extends the C# and Visual Basic match with "JavaScript", giving three accepted IDs.
    /// </summary>
    internal class DotNETLanguageCodeIssueWrapper : CSharpOrVbCodeIssueWrapper
    {
        public DotNETLanguageCodeIssueWrapper(CodeIssueProvider provider, BaseCodeIssueSearcher searcher) : base(provider, null, searcher) { }
        public DotNETLanguageCodeIssueWrapper(CodeIssueProvider provider, string providerName, BaseCodeIssueSearcher searcher) : base(provider, providerName, searcher) { }
        protected override bool LanguageIsSupported(string languageID)
        {
            return base.LanguageIsSupported(languageID) || languageID == "JavaScript";
        }
    }
}
