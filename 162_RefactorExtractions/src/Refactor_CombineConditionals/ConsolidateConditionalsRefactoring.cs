/*
 * Offers a refactoring that merges a chain of nested if statements, where each outer if holds only
 * the next one, into a single if whose condition joins every condition with short-circuit AND.
 * Availability, apply and preview all start from the if around the caret and gather the chain with
 * GetStatementsToConsolidate, sorted outermost first. Apply works on clones: it builds the new if
 * from the joined conditions and the innermost body, then replaces the outermost statement's text
 * with the generated code. Preview shows the first generated line at the top of the outermost if
 * and highlights each condition in the chain.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using Refactor = DevExpress.Refactor;

namespace Refactor_CombineConditionals {
    public class ConsolidateConditionalsRefactoring : BaseRefactoring {
        public ConsolidateConditionalsRefactoring () : base () {
        }
        /// <summary>
        /// Rejects any real text selection, then requires the caret to sit from the start of the if
        /// up to, but not on, the first character of its condition, which is roughly on the if
        /// keyword or its opening parenthesis.
        /// </summary>
        private bool IsValidSelection(If activeIf, TextViewSelection selection, SourcePoint caret) {
            if (activeIf == null || selection == null)
                return false;
            if (selection.Exists)
                return false;
            Expression expression = activeIf.Expression;
            if (expression == null)
                return false;
            SourcePoint expressionEnd = expression.Range.Start;
            SourceRange ifKeywordRange = new SourceRange(activeIf.Range.Start, expressionEnd);
            return ifKeywordRange.Contains(caret) && expressionEnd != caret;
        }
        /// <summary>
        /// The chain must have at least two ifs, and only the last, innermost one may have an else.
        /// Checking from Count - 2 down skips that last entry, so for [outer, inner] only outer is
        /// tested.
        /// </summary>
        private bool ValidIfStatements(LanguageElementCollection ifStatements) {
            if (ifStatements == null || ifStatements.Count < 2) {
                return false;
            }
            for (int i = ifStatements.Count - 2; i >= 0; i--) {
                if (((If) ifStatements[i]).HasElseStatement) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Gates run in order: an if must enclose the caret, the caret must be on its keyword, and
        /// the uncloned chain must pass ValidIfStatements.
        /// </summary>
        private RefactoringAvailability GetAvailability(RefactoringContext context) {
            If activeIf = GetActiveIfStatement(context.Element);
            if (activeIf == null) {
                return RefactoringAvailability.None;
            }
            if (!IsValidSelection(activeIf, context.View.Selection, context.Caret.SourcePoint)) {
                return RefactoringAvailability.None;
            }
            LanguageElementCollection ifStatements = GetStatementsToConsolidate(activeIf, false);
            if (!ValidIfStatements(ifStatements)) {
                return RefactoringAvailability.None;
            }
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// The clone is given the original's file node as its parent.
        /// </summary>
        private LanguageElement CloneElement(LanguageElement element) {
            if (element == null)
                return null;
            LanguageElement clone = element.Clone() as LanguageElement;
            clone.SetParent(element.FileNode);
            return clone;
        }
        /// <summary>
        /// Appends every if reached by repeated GetNextIfStatement steps in one direction, stopping
        /// at the first null, so the active if itself is not added here.
        /// </summary>
        private void FindIfStatementsToConsolidate(LanguageElementCollection result, If activeIf, bool clone, SearchDirection direction) {
            if (result == null || activeIf == null)
                return;
            If ifStatement = GetNextIfStatement(activeIf, direction);
            while (ifStatement != null) {
                result.Add(clone ? CloneElement(ifStatement) : ifStatement);
                ifStatement = GetNextIfStatement(ifStatement, direction);
            }
        }
        private If GetActiveIfStatement(LanguageElement element) {
            if (element == null)
                return null;
            if (element is If)
                return (If) element;
            return element.GetParent(LanguageElementType.If) as If;
        }
        /// <summary>
        /// Up yields the enclosing if only when that if has exactly one child node, which must then
        /// be the active if. Down yields the sole child only when it is itself an if, because the
        /// "as" cast gives null otherwise. Any other shape ends the chain.
        /// </summary>
        private If GetNextIfStatement(If activeIf, SearchDirection direction) {
            if (activeIf == null)
                return null;
            switch (direction) {
                case SearchDirection.Up:
                    If parentIf = activeIf.Parent as If;
                    if (parentIf != null && parentIf.NodeCount == 1) {
                        return parentIf;
                    }
                    break;
                case SearchDirection.Down:
                    if (activeIf.NodeCount == 1) {
                        return activeIf.Nodes[0] as If;
                    }
                    break;
            }
            return null;
        }
        /// <summary>
        /// Needs at least two entries, since indexes 0 and 1 are read unconditionally. Each
        /// condition is parenthesized and folded to the left, so conditions a, b, c become ((a)
        /// &amp;&amp; (b)) &amp;&amp; (c) before the helper may simplify the result.
        /// </summary>
        private Expression GetNewConditionalExpression(LanguageElementCollection ifStatements) {
            if (ifStatements == null)
                return null;
            ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
            Expression leftOperand = new ParenthesizedExpression(((If)ifStatements[0]).Expression);
            Expression rightOperand = new ParenthesizedExpression(((If) ifStatements[1]).Expression);
            LogicalOperation op = elementBuilder.BuildLogicalOperation(leftOperand, LogicalOperator.ShortCircuitAnd, rightOperand);
            for (int i = 2; i < ifStatements.Count; i ++) {
                op = elementBuilder.BuildLogicalOperation(op, LogicalOperator.ShortCircuitAnd, new ParenthesizedExpression(((If) ifStatements[i]).Expression));
            }
            return ConditionalsHelper.GetSimplifiedExpressionIfNeeded(op);
        }
        /// <summary>
        /// The new if gets the joined condition and cloned copies of the statements inside the
        /// last, innermost if of the sorted list. The trailing line break of the generated text is
        /// removed before it replaces the old code.
        /// </summary>
        private string GetNewConditionalCode(TextDocument document, If activeIf, LanguageElementCollection ifStatements) {
            if (activeIf == null || ifStatements == null)
                return string.Empty;
            Expression newExpression = GetNewConditionalExpression(ifStatements);
            If adjustedIfStatement = (If) ifStatements[ifStatements.Count - 1];
            LanguageElementCollection statementNodes = GetStatementNodes(document, adjustedIfStatement);
            If newIf = new If(newExpression, statementNodes);
            string newConditionalCode = CodeRush.Language.GenerateElement(newIf);
            return CodeRush.StrUtil.RemoveLastLineTerminator(newConditionalCode);
        }
        /// <summary>
        /// Each child of the if is cloned, so the new if does not take nodes from the existing
        /// tree.
        /// </summary>
        private LanguageElementCollection GetStatementNodes(TextDocument document, If ifStatement) {
            LanguageElementCollection result = new LanguageElementCollection();
            if (ifStatement == null)
                return result;
            for(int i = 0; i < ifStatement.NodeCount; i++) {
                LanguageElement node =  (LanguageElement) ifStatement.Nodes[i];
                result.Add((LanguageElement) node.Clone());
            }
            return result;
        }
        /// <summary>
        /// Collects the active if, then its qualifying ancestors, then its qualifying descendants.
        /// Sorting by start position puts them outermost first: with the caret on the middle of
        /// outer, middle and inner, the order added is middle, outer, inner and the sorted order is
        /// outer, middle, inner.
        /// </summary>
        private LanguageElementCollection GetStatementsToConsolidate(If activeIf, bool clone) {
            LanguageElementCollection result = new LanguageElementCollection();
            if (activeIf == null)
                return result;
            result.Add(clone ? CloneElement(activeIf) : activeIf);
            FindIfStatementsToConsolidate(result, activeIf, clone, SearchDirection.Up);
            FindIfStatementsToConsolidate(result, activeIf, clone, SearchDirection.Down);
            result.Sort(new SourceRangeSorter());
            return result;
        }
        /// <summary>
        /// Deletes the old range before inserting at its start, so the new text takes the old
        /// text's place. Nothing changes when the code is empty. The inserted text is formatted and
        /// the caret moves to its start.
        /// </summary>
        private void ReplaceConditional(TextDocument document, SourceRange activeIfRange, string newConditionalCode) {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(newConditionalCode))
                return;
            document.DeleteText(activeIfRange);
            SourceRange insertedRange = document.InsertText(activeIfRange.Start, newConditionalCode);
            insertedRange = document.Format(insertedRange);
            CodeRush.Caret.MoveTo(insertedRange.Start);
        }
        private void ConsolidateConditionals(TextDocument document, If activeIf, LanguageElementCollection ifStatements) {
            if (document == null || activeIf == null || ifStatements == null)
                return;
            string newConditional = GetNewConditionalCode(document, activeIf, ifStatements);
            // The first, outermost if's range spans the whole nested chain, so replacing it
            // removes every merged statement at once.
            SourceRange ifKeywordRange = ifStatements[0].Range;
            ReplaceConditional(document, ifKeywordRange, newConditional);
        }
        /// <summary>
        /// Missing input is logged with a stack trace rather than thrown.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, If activeIf) {
            if (document == null) {
                Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (activeIf == null) {
                Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active If statement is null.");
                return;
            }
            LanguageElementCollection result = GetStatementsToConsolidate(activeIf, true);
            ConsolidateConditionals(document, activeIf, result);
        }
        /// <summary>
        /// Only the first non-empty line of the generated code is shown, which is normally the
        /// merged if header. The loop walks up the chain and keeps the top of the last if visited,
        /// which is the outermost one.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, If activeIf) {
            LanguageElementCollection result = GetStatementsToConsolidate(activeIf, true);
            string newConditionalCode = GetNewConditionalCode(ea.TextDocument, activeIf, result);
            if (CodeRush.StrUtil.IsNullOrEmpty(newConditionalCode))
                return;
            string[] lines = newConditionalCode.Split(new string[] {
                                                                           "\r\n", "\r", "\n"
                                                                   }, StringSplitOptions.RemoveEmptyEntries);
            if (lines != null && lines.Length > 0) {
                newConditionalCode = lines[0];
            }
            If ifStatement = activeIf;
            SourcePoint point = SourcePoint.Empty;
            while(ifStatement != null) {
                point = ifStatement.Range.Top;
                ifStatement = GetNextIfStatement(ifStatement, SearchDirection.Up);
            }
            ea.AddCodePreview(point, newConditionalCode);
        }
        private void AddPreviewitems(PrepareContentPreviewEventArgs ea, SourceRangeCollection expressionRanges) {
            if (expressionRanges == null)
                return;
            foreach (SourceRange range in expressionRanges) {
                ea.AddBrushStrokeHighlighter(range, RefactorColors.MoveCode);
            }
        }
        /// <summary>
        /// Only the Available result enables the refactoring; None and any other value disable it.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context) {
            if (GetAvailability(context) != RefactoringAvailability.Available)
                return false;
            return true;
        }
        protected override void Apply(RefactoringContext context) {
            If activeIf = GetActiveIfStatement(context.Element);
            ApplyRefactoring(context.Document, activeIf);
        }
        /// <summary>
        /// The preview adds a code preview and highlighters but keeps wantPaintPreview false.
        /// Condition ranges come from the cloned chain, and ifs without a condition are skipped.
        /// </summary>
        protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview) {
            wantPaintPreview = false;
            If activeIf = GetActiveIfStatement(ea.Element);
            LanguageElementCollection result = GetStatementsToConsolidate(activeIf, true);
            if (result == null)
                return;
            SourceRangeCollection expressionRanges = new SourceRangeCollection();
            foreach (If item in result) {
                Expression expression = item.Expression;
                if (expression != null) {
                    expressionRanges.Add(expression.Range);
                }
            }
            CreateCodePreviewWindow(ea, activeIf);
            AddPreviewitems(ea, expressionRanges);
        }
        /// <summary>
        /// Caption and Description come from the ConsolidateConditionals resources, while Name
        /// comes from CombineConditionals.
        /// </summary>
        public override string Caption {
            get {
                return DevExpress.Refactor.Core.UI.ConsolidateConditionals.Name;
            }
        }
        public override string Description { 
            get { 
                return DevExpress.Refactor.Core.UI.ConsolidateConditionals.Description;
            } 
        }
        public override string Name {
            get {
                return DevExpress.Refactor.Core.UI.CombineConditionals.Name;
            }
        }
    }
}
