/*
 * Provides two Visual Basic refactorings on If statements. Collapse turns a block If that holds
 * one statement, plus an optional Else that holds one statement, into single-line form. Expand
 * turns a single-line If into block form. The constructor's InitializeComponent call creates both
 * providers and hooks their events to the handlers below, and each handler passes a fixed
 * RefactoringMode into shared helpers. The availability check finds the If around the element,
 * then tests its shape and the caret or selection. Apply and preview both build replacement text
 * with ChangeIfStatement: apply deletes the statement's full range and inserts the text as an
 * expansion, while preview shows it over a strikethrough of the old range.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using System;

namespace Refactor_VBSpecific {
    public partial class CollapseExpandConditionalPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
        /// <summary>
        /// Chooses which transformation the shared helpers perform; every helper branches only on
        /// Collapse versus anything else.
        /// </summary>
        public enum RefactoringMode {
            Collapse,
            Expand
        }

        public CollapseExpandConditionalPlugIn() {
            InitializeComponent();
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// For Collapse, the If must be a block with exactly one child. If that child is itself an
        /// If, it must pass the same test recursively, so an already one-line nested If blocks the
        /// collapse. Any Else must be of element type Else with exactly one child. For example, "If
        /// x Then / y = 1 / End If" passes, but a body with two statements has NodeCount 2 and
        /// fails. Expand only requires the If to be one-line already.
        /// </summary>
        private bool IsAvailableOnIfStatement(If ifStatement, RefactoringMode mode) {
            if(ifStatement == null)
                return false;
            if(mode == RefactoringMode.Collapse) {
                if(ifStatement.NodeCount != 1)
                    return false;
                if(ifStatement.IsOneLine)
                    return false;
                If nestedIfStatement = ifStatement.Nodes[0] as If;
                if(nestedIfStatement != null && !IsAvailableOnIfStatement(nestedIfStatement, mode))
                    return false;
                if(ifStatement.HasElseStatement) {
                    Else elseStatement = ifStatement.ElseStatement as Else;
                    if(elseStatement == null)
                        return false;
                    if(elseStatement.ElementType != LanguageElementType.Else)
                        return false;
                    if(elseStatement.NodeCount != 1)
                        return false;
                }
            } else {
                if(!ifStatement.IsOneLine)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// The shape test runs first; the caret or selection test runs only on an If that
        /// qualifies.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea, RefactoringMode mode) {
            If ifStatement = GetActiveIfStatement(ea.Element);
            if(!IsAvailableOnIfStatement(ifStatement, mode))
                return false;
            if(!IsValidSelection(ifStatement, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;
            return true;
        }
        /// <summary>
        /// Marks the event handled only for the "Basic" language ID.
        /// </summary>
        private void IsLanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled =  ea.LanguageID == "Basic";
        }
        /// <summary>
        /// Without a selection, the caret must lie between the statement start and a point just
        /// before the condition, which is the If keyword area. With a selection, it must equal the
        /// whole statement range exactly, including any Else.
        /// </summary>
        private bool IsValidSelection(If ifStatement, bool selectionExists, SourceRange selectionRange, SourcePoint caretPos) {
            if(ifStatement == null)
                return false;
            if(!selectionExists) {
                SourceRange allowedCaretRange = new SourceRange(ifStatement.Range.Start, ifStatement.Expression.Range.Start.OffsetPoint(0, -1));
                return allowedCaretRange.Contains(caretPos);
            } else {
                return GetStatementFullRange(ifStatement) == selectionRange;
            }
        }
        /// <summary>
        /// Lookup order: the element itself, then its nearest If ancestor. If neither is found, an
        /// Else element or an element inside an Else resolves to the code sibling just before that
        /// Else. This shows that an Else sits beside its If, not under it.
        /// </summary>
        private If GetActiveIfStatement(LanguageElement element) {
            if(element == null)
                return null;
            If ifStatement = element as If;
            if(ifStatement == null)
                ifStatement = element.GetParent(LanguageElementType.If) as If;
            if(ifStatement == null && element is Else)
                ifStatement = ((element as Else).PreviousCodeSibling as If);
            if(ifStatement == null) {
                Else elseStatement = element.GetParent(LanguageElementType.Else) as Else;
                if(elseStatement != null)
                    ifStatement = (elseStatement.PreviousCodeSibling as If);
            }
            return ifStatement;
        }
        /// <summary>
        /// Because the Else is a sibling, the full statement spans from the If start to the Else
        /// end. This range drives selection matching, deletion and the preview strikethrough.
        /// </summary>
        private SourceRange GetStatementFullRange(If ifStatement) {
            if(ifStatement.HasElseStatement)
                return new SourceRange(ifStatement.Range.Start, ifStatement.ElseStatement.Range.End);
            return ifStatement.Range;
        }
        /// <summary>
        /// Works on clones, so the parsed tree of the document is left as it is, and returns the
        /// text for both apply (isPreview false) and preview.
        /// </summary>
        private string ChangeIfStatement(If activeIfStatement, RefactoringMode mode, bool isPreview) {
            ElementList newStatements = new ElementList();
            If newIfStatement = activeIfStatement.Clone() as If;
            // For Collapse this is true; for Expand it is false.
            newIfStatement.IsOneLine = mode == RefactoringMode.Collapse;
            CommentCollection comments = new CommentCollection();
            // Expand appends a caret snippet as an extra child, so after insertion the caret lands
            // inside the new block body.
            if(mode == RefactoringMode.Expand)
                newIfStatement.AddNode(new SnippetCodeStatement(TextCommands.Caret));
            else {
                // A one-line If cannot carry comments inside it, so comment detail nodes are
                // copied out here and written after the generated code.
                System.Collections.Generic.List<LanguageElement> commentNodes = new System.Collections.Generic.List<LanguageElement>();
                foreach(LanguageElement item in newIfStatement.DetailNodes)
                    if(item is Comment) {
                        comments.Add(item.Clone() as Comment);
                        // Detail nodes are gathered here and removed after the loop, so the
                        // collection being enumerated is not changed.
                        commentNodes.Add(item);
                    }
                foreach(LanguageElement item in commentNodes)
                    newIfStatement.RemoveDetailNode(item);
                // Availability already required each nested If to hold a single child, so it can
                // safely be forced to one-line as well.
                foreach(LanguageElement item in newIfStatement.Nodes) {
                    If nestedIf = item as If;
                    if(nestedIf != null)
                        nestedIf.IsOneLine = true;
                }
            }
            newStatements.AddNode(newIfStatement);
            // The Else is cloned separately and given the same one-line setting, so both halves of
            // the statement are generated together.
            if(activeIfStatement.HasElseStatement) {
                Else newElseStatement = activeIfStatement.ElseStatement.Clone() as Else;
                newElseStatement.IsOneLine = mode == RefactoringMode.Collapse;
                newStatements.AddNode(newElseStatement);
            }
            string result = CodeRush.CodeMod.GenerateCode(newStatements, true);
            // Only when applying a collapse, the generated code is wrapped in caret and
            // block-anchor markers for the expansion insert; comments are appended after the
            // anchor, outside that span.
            if(!isPreview && mode == RefactoringMode.Collapse)
                result = TextCommands.Caret + result + TextCommands.BlockAnchor;
            if(comments.Count > 0)
                foreach(Comment comment in comments) {
                    result += CodeRush.Language.GenerateElement(comment);
                }
            // Collapsed output is flattened onto one line by ClearCodeString.
            if(mode == CollapseExpandConditionalPlugIn.RefactoringMode.Collapse)
                result = ClearCodeString(result);
            return result;
        }

        /// <summary>
        /// Splits on CRLF and tab, drops empty pieces, and rejoins them with single tabs. For
        /// example, "a\r\n\t\tb" becomes "a\tb". Null or empty input gives an empty string.
        /// </summary>
        private string ClearCodeString(string codeString) {
            if(string.IsNullOrEmpty(codeString))
                return string.Empty;
            string[] splittedString = codeString.Split(new string[]{"\r\n", "\t"}, StringSplitOptions.RemoveEmptyEntries);
            // An empty array occurs only when the input consists entirely of separators, such as
            // "\t\r\n". Removing the CRLFs then leaves just "\t".
            if(splittedString == null || splittedString.Length == 0)
                return codeString.Replace("\r\n", string.Empty);
            return string.Join("\t", splittedString);
        }

        /// <summary>
        /// The new text is generated before the deletion, while the element still matches the
        /// document. The range is copied and its start is taken before DeleteText, so the insertion
        /// goes at the statement's original start.
        /// </summary>
        private void ApplyRefactoring(TextDocument textDocument, LanguageElement element, RefactoringMode mode) {
            If activeIfStatement = GetActiveIfStatement(element);
            if(activeIfStatement == null) return;
            string newCodeString = ChangeIfStatement(activeIfStatement, mode, false);
            SourceRange statementFullRange = GetStatementFullRange(activeIfStatement).Clone();
            SourcePoint insertPos = statementFullRange.Start;
            textDocument.DeleteText(statementFullRange);
            // Inserting as a text expansion lets the caret and block-anchor markers embedded by
            // ChangeIfStatement take effect.
            CodeRush.TextExpansions.Insert(textDocument, insertPos, newCodeString, false, true);
        }

        #region Visual Basic
        /// <summary>
        /// Every handler in this region only forwards to a shared helper with a fixed mode.
        /// </summary>
        private void rpCollapseConditional_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea, RefactoringMode.Collapse);
        }
        private void rpCollapseConditional_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, RefactoringMode.Collapse);
        }
        private void rpCollapseConditional_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled =  ea.LanguageID == "Basic";
        }
        private void rpCollapseConditional_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, RefactoringMode.Collapse);
        }
        private void rpExpandConditional_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea, RefactoringMode.Expand);
        }
        private void rpExpandConditional_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, RefactoringMode.Expand);
        }
        private void rpExpandConditional_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            IsLanguageSupported(ea);
        }
        private void rpExpandConditional_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, RefactoringMode.Expand);
        }
        /// <summary>
        /// With isPreview true, the collapse markers are never added. RemoveTagsForPreview strips
        /// any remaining markers, such as the caret snippet from Expand, before the text is shown
        /// at the statement start.
        /// </summary>
        private void PreparePreview(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea, RefactoringMode mode) {
            If activeIfStatement = GetActiveIfStatement(ea.Element);
            if(activeIfStatement == null) return;
            string newCodeString = ChangeIfStatement(activeIfStatement, mode, true);
            SourceRange statementFullRange = GetStatementFullRange(activeIfStatement);
            CodeRush.StrUtil.RemoveTagsForPreview(ref newCodeString);
            ea.AddCodePreview(statementFullRange.Start, newCodeString);
            ea.AddStrikethrough(statementFullRange);
        }
        #endregion Visual Basic
    }
}
