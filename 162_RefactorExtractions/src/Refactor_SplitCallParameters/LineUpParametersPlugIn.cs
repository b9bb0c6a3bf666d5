/*
 * Offers a refactoring that puts a member's parameters, or a call's arguments, onto one line. The
 * availability check starts at the element under the caret and climbs through its parents to the
 * first one whose parameters are not yet chained line to line. It stores a clone of that element
 * in _Active and sets the menu captions. Apply repeats the same search, regenerates the element
 * from a clone while keeping a method body's original text, and replaces the old text with it. The
 * preview reads _Active, so it relies on an availability check having run first.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;
using System;
using System.ComponentModel;

namespace Refactor_SplitCallParameters {
    public class LineUpParametersPlugIn : StandardPlugIn {
        #region Fields
        /// <summary>
        /// Provider whose availability, preview and apply events are wired to this class's handlers
        /// in InitializeComponent.
        /// </summary>
        private RefactoringProvider rpLineUp;
        private IContainer components;
        /// <summary>
        /// Clone of the element chosen by the last successful availability check, read only by the
        /// preview handler; it is reset to null at the start of every check.
        /// </summary>
        private LanguageElement _Active;
        #endregion

        #region Constructors
        public LineUpParametersPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion

        public void LoadUserInterfaceText() {
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer setup; ActionHintText starts empty here and is overwritten on every successful
        /// check by SetupDisplayMenu.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpLineUp = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpLineUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpLineUp
            // 
            this.rpLineUp.ActionHintText = "";
            this.rpLineUp.AutoActivate = true;
            this.rpLineUp.AutoUndo = true;
            this.rpLineUp.Description = "Moves parameter declarations up so they all exist on the same line.";
            this.rpLineUp.ProviderName = "Line-up Parameters";
            this.rpLineUp.Register = true;
            this.rpLineUp.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpLineUp_CheckAvailability);
            this.rpLineUp.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpLineUp_PreparePreview);
            this.rpLineUp.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpLineUp_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpLineUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns true only when lining up would change something, so an already lined-up list is
        /// not offered. It is false for null or empty input and for any list containing an
        /// anonymous method expression.
        /// </summary>
        private bool AreValidParameters(LanguageElement active, LanguageElementCollection parameters) {
            if (active == null || parameters == null || parameters.Count == 0)
                return false;
            var activeRange = active.Range;
            int targetLine;
            foreach (LanguageElement parameter in parameters)
                if (parameter as AnonymousMethodExpression != null)
                    return false;
            var rangeFirst = ParamsHelper.GetFirstParamRange(parameters);
            targetLine = rangeFirst.Start.Line;
            // If the line the parameters should start on differs from the first parameter's line,
            // the list needs moving. Otherwise the loop below checks the chaining.
            if (ParamsHelper.GetTargetParamsLine(active) != targetLine)
                return true;
            foreach (LanguageElement parameter in parameters) {
                if (parameter.StartLine != targetLine)
                    return true;
                targetLine = parameter.EndLine;
            }
            return false;
        }
        /// <summary>
        /// Depth-first search through both Nodes and DetailNodes that stops at the first query
        /// expression or query operator at any depth.
        /// </summary>
        private bool FromExpresionExistInNodes(NodeList nodes) {
            if (nodes == null)
                return false;
            foreach (LanguageElement element in nodes) {
                if (element as QueryExpression != null)
                    return true;
                if (element.ElementType == LanguageElementType.QueryOperator)
                    return true;
                if (FromExpresionExistInNodes(element.Nodes))
                    return true;
                if (FromExpresionExistInNodes(element.DetailNodes))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Members get the parameter captions; any other element, such as a call, gets the argument
        /// captions. The provider's own hint text is updated to match.
        /// </summary>
        private void SetupDisplayMenu(CheckAvailabilityEventArgs ea, LanguageElement active) {
            if (active == null)
                return;
            if (active as Member != null) {
                ea.MenuCaption = UI.LineUpParameters.Name;
                ea.HintCaption = UI.LineUpParameters.Name;
                ea.HintText = UI.LineUpParameters.Description;
                rpLineUp.ActionHintText = UI.LineUpParameters.Name;
            } else {
                ea.MenuCaption = LineUpArguments.Name;
                ea.HintCaption = LineUpArguments.Name;
                ea.HintText = LineUpArguments.Description;
                rpLineUp.ActionHintText = LineUpArguments.Name;
            }
        }
        /// <summary>
        /// Shared by GetAvailability and ApplyRefactoring, so both accept an element by the same
        /// checks: selection, a non-empty parameter list, the AreValidParameters test, and a valid
        /// caret position within the active parameter.
        /// </summary>
        private bool IsPossibleToLineUpParameters(LanguageElement active, SourcePoint caret) {
            if (active == null)
                return false;
            if (!ParamsHelper.IsValidSelection(active, caret)) {
                return false;
            }
            LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);
            if (parameters == null || parameters.Count == 0)
                return false;
            if (!AreValidParameters(active, parameters))
                return false;
            if (!ParamsHelper.IsCaretPositionValid(ParamsHelper.GetActiveParameter(parameters, caret), caret))
                return false;
            return true;
        }
        /// <summary>
        /// Rejects extern members in Basic, elements with query syntax anywhere below them, and
        /// JavaScript object initializers. GetAvailability applies this only to the first element
        /// found, not to the parents it climbs to.
        /// </summary>
        private bool IsValidActiveElement(LanguageElement active) {
            if (active == null)
                return false;

            if (CodeRush.Language.IsBasic && active as Member != null && ((Member)active).IsExtern)
                return false;

            if (FromExpresionExistInNodes(active.Nodes))
                return false;
            if (FromExpresionExistInNodes(active.DetailNodes))
                return false;

            if (CodeRush.Language.IsJavaScript && active as ObjectInitializerExpression != null)
                return false;

            return true;
        }
        /// <summary>
        /// Never available while text is selected.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea.TextView.Selection.Exists)
                return RefactoringAvailability.None;
            LanguageElement active = ParamsHelper.GetActiveElement(ea.Element);
            if (active == null)
                return RefactoringAvailability.None;
            if (!IsValidActiveElement(active))
                return RefactoringAvailability.None;
            // Climbs from the innermost element outward and stops at the first one that qualifies.
            // The loop condition ends the climb when a parent is a JavaScript scope element, so
            // that element itself is never tested.
            do {
                if (IsPossibleToLineUpParameters(active, ea.Caret)) {
                    // A clone is kept so the preview highlights a snapshot of the chosen element.
                    _Active = (LanguageElement)active.Clone();
                    SetupDisplayMenu(ea, active);
                    return RefactoringAvailability.Enabled;
                }

                active = ParamsHelper.GetActiveElement(active.Parent);
            } while (active != null && (!LiteModelUtils.InJavaScript(active) || !ScriptScopeModel.IsScopeElement(active)));
            return RefactoringAvailability.None;
        }
        /// <summary>
        /// Converts every comment under the element to one-line form, searching both Nodes and
        /// DetailNodes.
        /// </summary>
        private void ConvertComments(LanguageElement element) {
            if (element == null)
                return;
            ConvertCommentsInNodes(element.Nodes);
            ConvertCommentsInNodes(element.DetailNodes);
        }
        private void ConvertCommentsInNodes(NodeList nodes) {
            if (nodes == null || nodes.Count == 0)
                return;
            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement node = (LanguageElement)nodes[i];
                var comment = node as Comment;
                // Comment nodes are converted but not searched further; all other nodes are
                // recursed into.
                if (comment != null) {
                    comment.CommentType = CommentType.OneLine;
                    continue;
                }
                ConvertComments(node);
            }
        }
        /// <summary>
        /// Only methods are changed. The signature is regenerated, while the body becomes a snippet
        /// holding the original document text, so the body's formatting is left as it was.
        /// </summary>
        private void ConvertMember(TextDocument document, LanguageElement newActive, LanguageElement active) {
            if (document == null || newActive == null || active == null)
                return;
            if (!(active is Method))
                return;
            bool shouldRemoveLastLineTerminator;
            Method member = (Method)active;
            // A method with default visibility gets Private set explicitly on the clone.
            if (member.IsDefaultVisibility)
                ((Method)newActive).Visibility = MemberVisibility.Private;
            SourceRange codeRange = GetMemberCodeRange(member, out shouldRemoveLastLineTerminator);
            // An empty body range leaves the clone's child nodes as they are.
            if (codeRange.IsEmpty)
                return;

            // The initializer and first comment are read from the original method before the
            // clone's nodes are cleared, and the initializer is added back first so it comes
            // before the body snippet.
            ConstructorInitializer init = member.Initializer;
            MoveFirstNodeComment(newActive, member, codeRange);
            newActive.RemoveAllNodes();
            if (init != null)
                newActive.AddNode(init);

            // A line break is appended, and a body that is only whitespace becomes empty. When the
            // range came from between the braces, the appended break is dropped and leading line
            // breaks are trimmed.
            string memberBodyText = document.GetText(codeRange) + "\r\n";
            if (memberBodyText.Trim() == string.Empty)
                memberBodyText = string.Empty;
            else if (shouldRemoveLastLineTerminator && CodeRush.StrUtil.EndsWithLineTerminator(memberBodyText)) {
                memberBodyText = CodeRush.StrUtil.RemoveLastLineTerminator(memberBodyText);
                memberBodyText = memberBodyText.TrimStart('\r', '\n');
            }
            newActive.AddNode(new SnippetCodeElement(memberBodyText));
        }
        /// <summary>
        /// Returns the caret's character offset inside the element's text, or -1 when the element
        /// is null, there is no active document, or the caret lies outside the element.
        /// </summary>
        private int GetCaretOffset(LanguageElement element) {
            int caretOffset = -1;
            if (element == null)
                return caretOffset;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return caretOffset;
            SourcePoint caret = CodeRush.Caret.SourcePoint;
            int caretLine = caret.Line;
            int elementStart = element.Range.Start.Line;
            int elementEnd = element.Range.End.Line;
            if (!element.Range.Contains(caret))
                return caretOffset;

            // The offset is counted over the element's text: full line lengths for each line
            // before the caret line, plus the caret column, minus the element's start column. The
            // loop includes the element's last line, so a caret there still adds its column.
            caretOffset = 0;
            for (int currLine = elementStart; currLine <= elementEnd; currLine++) {
                if (currLine == caretLine) {
                    caretOffset += caret.Offset;
                    break;
                }

                caretOffset += document.GetLineLength(currLine);
            }
            caretOffset -= element.StartOffset;

            return caretOffset;
        }
        /// <summary>
        /// Removes every trailing line terminator, not just one, when asked.
        /// </summary>
        private string GetElementCode(LanguageElement element, bool removeLineTerminator) {
            string code = CodeRush.Language.GenerateElement(element);
            if (removeLineTerminator) {
                while (CodeRush.StrUtil.EndsWithLineTerminator(code))
                    code = CodeRush.StrUtil.RemoveTrailingLineTerminator(code);
            }
            return code;
        }
        /// <summary>
        /// For Basic this returns BlockCodeRange and leaves the flag false. For other languages it
        /// returns the span from the end of the block start to the start of the block end, with the
        /// flag true.
        /// </summary>
        private SourceRange GetMemberCodeRange(Member member, out bool shouldRemoveLastLineTerminator) {
            shouldRemoveLastLineTerminator = false;
            if (member == null)
                return SourceRange.Empty;

            if (CodeRush.Language.IsBasic)
                return member.BlockCodeRange;

            shouldRemoveLastLineTerminator = true;
            return new SourceRange(member.BlockStart.End, member.BlockEnd.Start);
        }
        /// <summary>
        /// Works on a clone so the parsed tree of the document is not changed; comments are
        /// converted before the method body is replaced.
        /// </summary>
        private LanguageElement GetNewActiveElement(TextDocument document, LanguageElement active) {
            if (document == null || active == null)
                return null;
            LanguageElement newActive = (LanguageElement)active.Clone();
            ConvertComments(newActive);
            ConvertMember(document, newActive, active);
            return newActive;
        }
        /// <summary>
        /// Builds the replacement text with a caret marker in it.
        /// </summary>
        private string GetNewActiveElementCode(TextDocument document, LanguageElement active, SourceRange activeRange, LanguageElementCollection parameters) {
            if (document == null || active == null) {
                return string.Empty;
            }
            // Case clauses are regenerated as a list of the clauses, with the caret marker at the
            // front and one trailing terminator removed.
            if (active as CaseClause != null) {
                CaseClausesList newActive2 = new CaseClausesList();
                newActive2.Clauses.AddRange(parameters);
                return CodeRush.StrUtil.RemoveTrailingLineTerminator(TextCommands.Caret + CodeRush.Language.GenerateElement(newActive2));
            }
            LanguageElement newActive = GetNewActiveElement(document, active);
            if (newActive == null)
                return string.Empty;
            
            // The parent is set so the clone is generated in the context of the original element.
            newActive.SetParent(active.Parent);
            if (active as Method != null) {
                // A method with no body range, for example one without a code block, is generated
                // without a block.
                if (((Method)active).BlockCodeRange.IsEmpty)
                    ((Method)newActive).GenerateCodeBlock = false;
            }
                
            // When the caret lies outside the element, the marker goes before the name. Otherwise
            // it is inserted at the same character offset in the new text; if that offset is past
            // the end of the new text, no marker is added.
            int caretOffset = GetCaretOffset(active);
            if (caretOffset < 0)
                newActive.Name = TextCommands.Caret + newActive.Name;

            string newCode = GetElementCode(newActive, true);
            if (caretOffset >= 0 && caretOffset < newCode.Length)
                newCode = newCode.Insert(caretOffset, TextCommands.Caret);
            return newCode;
        }
        /// <summary>
        /// Spans from the first item's start to the last item's end; for case clauses only this
        /// span is replaced, not the whole element.
        /// </summary>
        private SourceRange GetParametersListRange(LanguageElementCollection parameters) {
            if (parameters == null || parameters.Count == 0)
                return SourceRange.Empty;
            LanguageElement start = parameters[0];
            LanguageElement end = (parameters[parameters.Count - 1]);
            return new SourceRange(start.Range.Start, end.Range.End);
        }
        /// <summary>
        /// Keeps a comment that sits right after the closing parenthesis of the signature. If the
        /// method's first child is a comment on that line and lies outside the body range, a
        /// one-line copy is added at the end of the clone's detail nodes.
        /// </summary>
        private void MoveFirstNodeComment(LanguageElement newActive, Method method, SourceRange codeRange) {
            if (newActive == null || method == null)
                return;
            if (method.NodeCount == 0)
                return;
            Comment first = method.Nodes[0] as Comment;
            if (first == null)
                return;
            if (first.StartLine == method.ParensRange.End.Line) {
                if (!first.Range.Intersects(codeRange)) {
                    Comment copy = (Comment)first.Clone();
                    copy.CommentType = CommentType.OneLine;
                    newActive.InsertDetailNode(newActive.DetailNodeCount, copy);
                }
            }
        }
        /// <summary>
        /// True when the next sibling is a comment ending on the same line the range ends on.
        /// </summary>
        private bool ShouldRemoveTerminator(LanguageElement active, SourceRange activeRange) {
            return active.NextSibling is Comment && activeRange.End.Line == active.NextSibling.EndLine;
        }
        /// <summary>
        /// Does nothing for empty code, so the text is never deleted without a replacement.
        /// Inserting through TextExpansions lets the caret marker in the code place the caret, and
        /// a multi-line range is scrolled into view.
        /// </summary>
        private void ReplaceActiveElement(TextDocument document, SourceRange activeRange, String newActiveCode) {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(newActiveCode))
                return;

            document.DeleteText(activeRange);
            CodeRush.TextExpansions.Insert(document, activeRange.Start, newActiveCode, false, true);
            if (activeRange.LineCount > 1)
                document.ActiveView.MakeVisible(activeRange);
        }
        /// <summary>
        /// Case clauses replace only their clause span; other elements replace a copy of their full
        /// range.
        /// </summary>
        private void LineUpParameters(TextDocument document, LanguageElement active, LanguageElementCollection parameters) {
            if (document == null || active == null || parameters == null)
                return;
            SourceRange activeRange;

            if (active as CaseClause != null)
                activeRange = GetParametersListRange(parameters);
            else
                activeRange = active.Range.Clone();
            // Generation and replacement both run inside the rule changer taken from the first
            // parameter's parent, or from the element itself when the list is empty.
            using (ParamsHelper.GetRuleChanger(parameters.Count > 0 ? parameters[0].Parent : active)) {
                string newActiveCode = GetNewActiveElementCode(document, active, activeRange, parameters);
                ReplaceActiveElement(document, activeRange, newActiveCode);
            }
        }
        /// <summary>
        /// Repeats the availability search from the element without relying on _Active. Each
        /// failure is logged and stops the action, and exceptions from the edit are logged rather
        /// than passed on.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement element, SourcePoint caret) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            LanguageElement active = ParamsHelper.GetActiveElement(element);
            while (active != null) {
                if (IsPossibleToLineUpParameters(active, caret)) {
                    break;
                }
                active = ParamsHelper.GetActiveElement(active.Parent);
            }
            if (active == null) {
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }
            LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);
            if (parameters == null || parameters.Count == 0) {
                Log.SendErrorWithStackTrace("Couldn't get parameters collection.");
                return;
            }
            try {
                LineUpParameters(document, active, parameters);
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        void InitializeFields() {
            _Active = null;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Clearing _Active first means a failed check leaves nothing stale for the preview to
        /// highlight.
        /// </summary>
        private void rpLineUp_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }

        private void rpLineUp_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, ea.Caret);
        }

        /// <summary>
        /// Highlights the parentheses of the element stored by the last availability check.
        /// </summary>
        private void rpLineUp_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            var parensRange = ParamsHelper.GetParensRange(_Active);
            ea.AddBrushStrokeHighlighter(parensRange);
        }
        #endregion
    }
}
