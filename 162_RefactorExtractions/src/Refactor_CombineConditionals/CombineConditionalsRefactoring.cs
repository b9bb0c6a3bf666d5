/*
 * Implements a CodeRush refactoring that replaces several if statements with one if whose
 * condition joins all of their conditions with short-circuit OR. The set of ifs always comes from
 * the same choice: the conditionals found in a valid selection if there are at least two,
 * otherwise the helper's matches for the active if. IsAvailable, PrepareForPreview and Apply each
 * repeat that choice rather than keep shared state, so they agree only while the view, selection
 * and code stay the same. Apply deletes every matched if and its else. It then inserts the
 * generated text at the start of the first one, and finally removes blank lines and formats the
 * affected area.
 */
using System;
using System.Collections.Generic;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_CombineConditionals {
    /// <summary>
    /// Combines conditions in if statements
    /// </summary>
    public class CombineConditionalsRefactoring : BaseRefactoring {
        /// <summary>
        /// Only its length (2) is used, to size the caret hot zone and the fallback preview range
        /// that start at the beginning of an if.
        /// </summary>
        private string _IfKeyWord = "if";

        public CombineConditionalsRefactoring() : base() { }

        /// <summary>
        /// Covers just the keyword at the start of the if, on the same line and shifted by the
        /// keyword length. For an if at 10:5 the range is 10:5 to 10:7. Returns Empty for null so
        /// callers can test IsEmpty.
        /// </summary>
        public SourceRange GetAvailabilityRange(If conditional) {
            if(conditional == null)
                return SourceRange.Empty;
            SourcePoint start = conditional.Range.Start;
            SourcePoint end = start.OffsetPoint(0, _IfKeyWord.Length);
            return new SourceRange(start, end);
        }

        /// <summary>
        /// True only when the caret lies inside the keyword range. A null conditional yields an
        /// empty range and so false.
        /// </summary>
        private bool GetCaretAvailbility(If conditional, SourcePoint caret) {
            SourceRange ifKeyWordRange = GetAvailabilityRange(conditional);
            return !ifKeyWordRange.IsEmpty && ifKeyWordRange.Contains(caret);
        }

        /// <summary>
        /// Walks up from the parent, so el itself is never the answer, and stops at the nearest
        /// DelimiterCapableBlock or AnonymousMethodExpression. Returns Empty when el is null or
        /// neither kind of ancestor exists.
        /// </summary>
        private SourceRange GetParentBlockRange(LanguageElement el) {
            if(el == null)
                return SourceRange.Empty;
            LanguageElement parent = el.Parent;
            while(parent != null) {
                if(parent is DelimiterCapableBlock || parent is AnonymousMethodExpression)
                    break;
                parent = parent.Parent;
            }

            DelimiterCapableBlock block = parent as DelimiterCapableBlock;
            if(block != null) {
                // For blocks it is range inside delimiters { }
                if(block.HasDelimitedBlock && block.BlockType == DelimiterBlockType.SingleDelimited)
                    return new SourceRange(block.BlockStart.End, block.BlockEnd.Start);
                else
                    return block.BlockCodeRange;
            }
            
            AnonymousMethodExpression method = parent as AnonymousMethodExpression;
            if(method != null) {
                // Unlike the block case, this range includes the anonymous method's delimiters
                // themselves.
                return new SourceRange(method.BlockStart.Start, method.BlockEnd.End);
            }
            return SourceRange.Empty;
        }

        /// <summary>
        /// Builds the bounding range from the smallest start and the largest end, so the order of
        /// the array does not matter. Entries must be non-null, or reading Range throws.
        /// </summary>
        private SourceRange GetTotalRange(If[] elements) {
            if(elements == null || elements.Length == 0)
                return SourceRange.Empty;
            SourcePoint start = elements[0].Range.Start;
            SourcePoint end = elements[0].Range.End;
            int count = elements.Length;
            for(int i = 0; i < count; i++) {
                if(elements[i].Range.Start < start)
                    start = elements[i].Range.Start;
                if(elements[i].Range.End > end)
                    end = elements[i].Range.End;
            }
            return new SourceRange(start, end);
        }

        /// <summary>
        /// Returns true when any node that the selection touches within the active member lies even
        /// partly outside range. That means the selection reaches code beyond the combined ifs.
        /// Returns false when there is no active member or the lookup yields nothing.
        /// </summary>
        private bool SelectionIntersectsNodes(SourceRange range, TextViewSelection textViewSelection) {
            LanguageElement activeMethodPropertyOrEvent = CodeRush.Source.ActiveMethodPropertyOrEvent;
            if(activeMethodPropertyOrEvent == null)
                return false;
            SourceRange selectionRange = textViewSelection.LogicalRange;
            LanguageElement[] elements = SourceModelUtils.GetNodesAffectedByRange(activeMethodPropertyOrEvent, selectionRange);
            if(elements == null)
                return false;
            int count = elements.Length;
            for(int i = 0; i < count; i++)
                if(!range.Contains(elements[i].Range))
                    return true;
            return false;
        }

        /// <summary>
        /// True when the selection leaves the block that encloses the active if.
        /// </summary>
        private bool SelectionIntersectsParent(TextView view, LanguageElement codeActive) {
            SourceRange parentRange = GetParentBlockRange(ActiveConditional(view, codeActive));
            // Incase parent doesn't exists and current if statement is not called from within the method statements
            if(parentRange.IsEmpty)
                return false;
            SourceRange selectionRange = view.Selection.LogicalRange;
            return !parentRange.Contains(selectionRange);
        }

        /// <summary>
        /// Convenience overload for callers that need only the yes/no answer.
        /// </summary>
        private bool GetSelectionAvailbility(TextView view, LanguageElement codeActive) {
            If[] elements;
            return GetSelectionAvailbility(view, codeActive, out elements);
        }

        /// <summary>
        /// The conditionals out value is set even when the method returns false, for example to a
        /// one-element array. Callers on the fallback path overwrite it, so it matters only when
        /// true is returned.
        /// </summary>
        private bool GetSelectionAvailbility(TextView view, LanguageElement codeActive, out If[] conditionals) {
            conditionals = null;
            if(view == null || !view.Selection.Exists)
                return false;
            conditionals = ConditionalsHelper.GetEqualConditonsInSelection(view.Selection);
            if(conditionals == null || conditionals.Length <= 1)
                return false;
            // Both checks must pass: the selection may touch no node outside the combined ifs and
            // may not extend past their enclosing block.
            return !SelectionIntersectsNodes(GetTotalRange(conditionals), view.Selection) && !SelectionIntersectsParent(view, codeActive);
        }

        /// <summary>
        /// The range highlighted in the preview is the condition expression. It falls back to the
        /// keyword range when the if has no expression.
        /// </summary>
        private SourceRange GetRangeToPreview(If conditional) {
            if(conditional == null)
                return SourceRange.Empty;
            SourcePoint start = conditional.Range.Start;
            SourcePoint end = start.OffsetPoint(0, _IfKeyWord.Length);
            
            if(conditional.Expression != null) {
                start = conditional.Expression.Range.Start;
                end = conditional.Expression.Range.End;
            }
            return new SourceRange(start, end);
        }

        /// <summary>
        /// Uses the selection set when it is valid. Otherwise it falls back to the helper's matches
        /// for the active if. The replace, expansion and repaint overloads repeat this same
        /// fallback.
        /// </summary>
        private SourceRangeCollection GetRangesToPreview(TextView view, LanguageElement codeActive) {
            If[] conditionals = null;
            if(GetSelectionAvailbility(view, codeActive, out conditionals))
                return GetRangesToPreview(conditionals);
            conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional(view, codeActive));
            return GetRangesToPreview(conditionals);
        }

        private SourceRangeCollection GetRangesToPreview(LanguageElement[] elements) {
            SourceRangeCollection ranges = new SourceRangeCollection(null);
            if(elements == null || elements.Length == 0) 
                return ranges;
            int count = elements.Length;
            for(int i = 0; i < count; i++) {
                // Elements that are not If map to an empty range and are skipped, so the result
                // can be shorter than the input.
                SourceRange range = GetRangeToPreview(elements[i] as If);
                if(!range.IsEmpty)
                    ranges.Add(range);
            }
            return ranges;
        }

        private SourceRangeCollection GetRangesToReplace(TextView view, LanguageElement codeActive) {
            If[] conditionals = null;
            if(GetSelectionAvailbility(view, codeActive, out conditionals))
                return GetRangesToReplace(conditionals);
            conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional(view, codeActive));
            return GetRangesToReplace(conditionals);
        }

        /// <summary>
        /// Adds each if's own range and then, as a separate entry, its else range, in element
        /// order. The first entry is therefore elements[0].Range, and GetChanges uses its start as
        /// the insertion point.
        /// </summary>
        private SourceRangeCollection GetRangesToReplace(LanguageElement[] elements) {
            SourceRangeCollection ranges = new SourceRangeCollection(null);
            if(elements == null || elements.Length == 0)
                return ranges;
            for(int i = 0; i < elements.Length; i++) {
                // Entries must be non-null; unlike the preview overload, this loop does not filter
                // out non-If elements.
                ranges.Add(elements[i].Range);
                If conditional = elements[i] as If;
                if(conditional != null && conditional.ElseStatement != null)
                    ranges.Add(conditional.ElseStatement.Range);
            }
            return ranges;
        }

        private string GetExpansionToPreview(TextView view, LanguageElement codeActive) {
            If[] conditionals = null;
            if(GetSelectionAvailbility(view, codeActive, out conditionals))
                return GetExpansionToPreview(conditionals);
            conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional(view, codeActive));
            return GetExpansionToPreview(conditionals);
        }

        /// <summary>
        /// The preview text is only the combined condition, not the whole if statement. Returns
        /// empty when nothing can be combined.
        /// </summary>
        private string GetExpansionToPreview(If[] conditionals) {
            if(conditionals == null || conditionals.Length == 0) 
                return string.Empty;
            Expression expression = CombineExpressions(conditionals);
            if(expression == null) 
                return string.Empty;

            return CodeRush.Language.GenerateElement(expression);
        }

        /// <summary>
        /// Clones each condition for use in the new tree. Ifs without an expression are skipped, so
        /// the collection can be smaller than the array.
        /// </summary>
        private ExpressionCollection GetConbinedExpressions(If[] elements) {
            ExpressionCollection conditions = new ExpressionCollection();
            if(elements == null || elements.Length == 0) 
                return conditions;
            int count = elements.Length;
            for(int i = 0; i < count; i++)
                if(elements[i].Expression != null)
                    conditions.Add(elements[i].Expression.Clone() as Expression);
            return conditions;
        }

        /// <summary>
        /// Wrapping keeps each original condition's own precedence once it is joined with ||. For
        /// example "a &amp;&amp; b" and "c" become "(a &amp;&amp; b) || (c)".
        /// </summary>
        private Expression MakeParenthesized(Expression expr) {
            if(expr == null)
                return null;
            return new ParenthesizedExpression(expr);
        }

        /// <summary>
        /// Builds a left-nested chain: conditions a, b, c become ((a) || (b)) || (c). The result
        /// then goes to the helper's simplification. Returns null when there are no conditions.
        /// </summary>
        private Expression CombineExpressions(If[] elements) {
            ExpressionCollection conditions = GetConbinedExpressions(elements);
            if(conditions == null || conditions.Count == 0) 
                return null;
            
            Expression combinedExpression = MakeParenthesized(conditions[0]);
            
            for(int i = 1; i < conditions.Count; i++) {
                Expression other = MakeParenthesized(conditions[i]);
                combinedExpression = new LogicalOperation(combinedExpression, LogicalOperator.ShortCircuitOr, other);
            }
            return ConditionalsHelper.GetSimplifiedExpressionIfNeeded(combinedExpression);
        }

        /// <summary>
        /// Clones the first if of the set and swaps in the combined condition, so the statement and
        /// body that survive come from that first if.
        /// </summary>
        private If GetCombinedConditional(If[] elements) {
            if(elements == null || elements.Length == 0)
                return null;
            If firstConditional = elements[0];
            if(firstConditional == null)
                return null;
            If result = firstConditional.Clone() as If;
            result.Expression = CombineExpressions(elements);
            return result;
        }

        /// <summary>
        /// If only whitespace follows the range on its end line, moves the end to offset 1 of the
        /// next line so the leftover line break is also covered.
        /// </summary>
        private void ExpandRangeIfNeeded(TextDocument document, ref SourceRange rangeToDelete) {
            int endLine = rangeToDelete.End.Line;
            SourceRange endLineRange = document.GetLineRange(endLine);
            SourceRange endLineCodePart = new SourceRange(rangeToDelete.End, endLineRange.End);
            string codeAfterRange = document.GetText(endLineCodePart.LogicalRange).Trim();
            if(!string.IsNullOrEmpty(codeAfterRange))
                return;
            rangeToDelete.End.Line++;
            rangeToDelete.End.Offset = 1;
        }

        /// <summary>
        /// Each range becomes a FileChange with empty replacement text, which is a deletion.
        /// Nothing is added when there is no active document or source file, or when the range list
        /// is empty.
        /// </summary>
        private void FillDeletions(FileChangeCollection changes, SourceRangeCollection ranges) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            SourceFile sourceFile = CodeRush.Source.ActiveSourceFile;
            if(document == null || sourceFile == null || ranges == null || ranges.Count == 0)
                return;
            int count = ranges.Count;
            for(int i = 0; i < count; i++) {
                FileChange removeChange = new FileChange(sourceFile.FilePath, ranges[i], string.Empty);
                changes.Add(removeChange);
            }
        }

        /// <summary>
        /// A line that comes back null counts as empty, as does one made only of whitespace.
        /// </summary>
        private bool LineIsEmpty(TextDocument document, int line) {
            string lineText = document.GetLine(line);
            if(lineText == null)
                return true;
            lineText = lineText.Trim();
            return string.IsNullOrEmpty(lineText);
        }

        /// <summary>
        /// Walks from the last line back to the first so that deleting a line never shifts the
        /// numbers of lines still to be checked.
        /// </summary>
        private void ClearEmptyLines(TextDocument document, SourceRange range) {
            if(document == null || range.IsEmpty)
                return;
            int startLine = range.Start.Line;
            int endLine = range.End.Line;
            for(int i = endLine; i >= startLine; i--)
                if(LineIsEmpty(document, i))
                    document.DeleteLine(i);
        }

        /// <summary>
        /// Queues a deletion for every range, then one insertion of expansion at an empty range at
        /// the start of the first range. changesRange runs from the first entry's start to the last
        /// entry's end, which spans the edited area when the entries are in document order. Returns
        /// null for empty input or no active source file.
        /// </summary>
        private FileChangeCollection GetChanges(SourceRangeCollection rangesToReplace, string expansion, out SourceRange changesRange) {
            changesRange = SourceRange.Empty;
            if(rangesToReplace == null || rangesToReplace.Count == 0 || expansion == null || expansion.Length == 0)
                return null;
            SourceFile sourceFile = CodeRush.Source.ActiveSourceFile;
            if(sourceFile == null)
                return null;
            
            FileChangeCollection fileChanges = new FileChangeCollection();

            FillDeletions(fileChanges, rangesToReplace);
            
            SourcePoint replacementPoint = rangesToReplace[0].Start;
            FileChange replaceChange = new FileChange(sourceFile.FilePath, new SourceRange(replacementPoint), expansion);
            fileChanges.Add(replaceChange);
            changesRange = new SourceRange(rangesToReplace[0].Start, rangesToReplace[rangesToReplace.Count - 1].End);
            return fileChanges;
        }

        /// <summary>
        /// Returns Empty when either edit point is missing.
        /// </summary>
        private SourceRange GetRange(EditPoint start, EditPoint end) {
            if(start == null || end == null)
                return SourceRange.Empty;
            return new SourceRange(start.ToSourcePoint(), end.ToSourcePoint());
        }

        /// <summary>
        /// The edit points are created before the changes are applied. The end point tracks changes
        /// so it follows the shifting text, while the start point stays where the insertion
        /// happens. Afterwards the pair brackets the new code for blank-line removal and
        /// formatting. The indent output of CreateEditPoint is read twice and then ignored.
        /// </summary>
        private void ReplaceWithNewExpansion(SourceRangeCollection rangesToReplace, string expansion, TextView view, TextDocument document) {
            SourceRange changesRange;
            FileChangeCollection fileChanges = GetChanges(rangesToReplace, expansion, out changesRange);
            if(fileChanges == null || fileChanges.Count == 0)
                return;
            if(document == null || view == null)
                return;
            int indent = 0;
            EditPoint start = document.CreateEditPoint(changesRange.Start.Line, changesRange.Start.Offset, "CombineConditionals format start point", out indent);
            EditPoint end = document.CreateEditPoint(changesRange.End.Line, changesRange.End.Offset, "CombineConditionals format end point", out indent);
            start.SetOption(EditPointOptions.TrackChanges, false);
            end.SetOption(EditPointOptions.TrackChanges, true);
            // The finally block still removes the binding, places the caret at the start and
            // formats the area when applying or clearing lines throws.
            try {
                CodeRush.File.ApplyChanges(fileChanges, false);
                ClearEmptyLines(document, GetRange(start, end));
            } finally {
                changesRange.RemoveBinding();
                view.Caret.MoveTo(start.ToSourcePoint());
                document.Format(GetRange(start, end));
            }
        }

        /// <summary>
        /// Collects clones of every Comment among the nodes yielded by enumerating the element.
        /// Returns an empty collection when there are none and null for a null element.
        /// </summary>
        private CommentCollection GetComments(LanguageElement element) {
            if(element == null)
                return null;
            CommentCollection comments = new CommentCollection();
            foreach(LanguageElement node in element) {
                Comment comment = node as Comment;
                if(comment != null) {
                    Comment res = comment.Clone() as Comment;
                    if(res != null)
                        comments.Add(res);
                }
            }
            return comments;
        }

        /// <summary>
        /// Starts at index 1, so comments of the first conditional are not collected here. Returns
        /// null for fewer than two conditionals.
        /// </summary>
        private CommentCollection GetComments(If[] elements) {
            if(elements == null || elements.Length < 2)
                return null;
            CommentCollection comments = new CommentCollection();
            int count = elements.Length;
            for(int i = 1; i < count; i++) {
                CommentCollection tmp = GetComments(elements[i]);
                if(tmp != null && tmp.Count > 0)
                    comments.AddRange(tmp);
            }
            return comments;
        }

        /// <summary>
        /// Output order is: the combined if forced onto multiple lines, then a multi-line clone of
        /// the active if's else if it has one, then the other ifs' comments. The result is
        /// generated and trimmed. The else always comes from the active if, not from the first if
        /// of the set. Returns empty when there is no active if or nothing combines.
        /// </summary>
        private string GetNewExpansion(TextView view, LanguageElement codeActive) {
            If originalConditional = ActiveConditional(view, codeActive);
            if(originalConditional == null)
                return string.Empty;
            If combinedConditional = null;
            If[] conditionals = null;
            if(GetSelectionAvailbility(view, codeActive, out conditionals)) {
                combinedConditional = GetCombinedConditional(conditionals);
            } else {
                conditionals = ConditionalsHelper.GetSiblingEqualConditionals(originalConditional);
                combinedConditional = GetCombinedConditional(conditionals);
            }
            if(combinedConditional == null)
                return string.Empty;
            combinedConditional.IsOneLine = false;
            Else elseBlock = null;
            if(ActiveConditional(view, codeActive).HasElseStatement) {
                elseBlock = originalConditional.ElseStatement.Clone() as Else;
                elseBlock.IsOneLine = false;
            }
            CommentCollection comments = GetComments(conditionals);

            ElementList result = new ElementList();
            result.AddNode(combinedConditional);
            if(elseBlock != null)
                result.AddNode(elseBlock);
            if(comments != null)
                result.AddNodes(comments);
            return CodeRush.Language.GenerateElement(result).Trim();
        }

        /// <summary>
        /// Both the ranges and the new text are read from the current tree before any edit is made,
        /// because applying the changes invalidates that tree.
        /// </summary>
        private void ConbineConditionals(TextView view, TextDocument document, LanguageElement codeActive) {
            SourceRangeCollection rangesToReplace = GetRangesToReplace(view, codeActive);
            string newExpansion = GetNewExpansion(view, codeActive);
            ReplaceWithNewExpansion(rangesToReplace, newExpansion, view, document);
        }

        /// <summary>
        /// The bounding range of the chosen set. It is empty when no set is found, and that stops
        /// the preview.
        /// </summary>
        private SourceRange GetRepaintRange(TextView view, LanguageElement codeActive) {
            If[] conditionals = null;
            if(GetSelectionAvailbility(view, codeActive, out conditionals))
                return GetTotalRange(conditionals);
            conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional(view, codeActive));
            return GetTotalRange(conditionals);
        }

        /// <summary>
        /// Places the combined condition text at the start of the first highlighted range, which is
        /// normally the first condition expression.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea) {
            SourceRangeCollection rangesToReplace = GetRangesToPreview(ea.TextView, ea.CodeActive);
            string newExpansion = GetExpansionToPreview(ea.TextView, ea.CodeActive);
            if(rangesToReplace == null || rangesToReplace.Count == 0 || newExpansion == null || newExpansion.Length == 0)
                return;
            SourcePoint start = rangesToReplace[0].LogicalRange.Start;
            if(start.IsEmpty)
                return;
            ea.AddCodePreview(start, newExpansion);
        }

        /// <summary>
        /// Marks every condition expression, or keyword range, that the refactoring will move.
        /// </summary>
        private void AddPreviewItems(PrepareContentPreviewEventArgs ea) {
            SourceRangeCollection rangesToReplace = GetRangesToPreview(ea.TextView, ea.CodeActive);
            if(rangesToReplace == null || rangesToReplace.Count == 0)
                return;
            for(int i = 0; i < rangesToReplace.Count; i++)
                ea.AddBrushStrokeHighlighter(rangesToReplace[i], RefactorColors.MoveCode);
        }

        /// <summary>
        /// When a selection exists, the first selected node replaces codeActive. The result is that
        /// node if it is an If, otherwise its nearest If ancestor. view must not be null.
        /// </summary>
        private If ActiveConditional(TextView view, LanguageElement codeActive) {
            if(view.Selection.Exists) {
                LanguageElement[] selectedNodes = CodeRush.Source.GetSelectedNodes();
                if(selectedNodes != null && selectedNodes.Length > 0)
                    codeActive = selectedNodes[0];
            }
            if(codeActive == null)
                return null;
            if(codeActive is If)
                return (If)codeActive;
            return codeActive.GetParent(LanguageElementType.If) as If;
        }

        /// <summary>
        /// With a selection, availability depends only on the selection checks. Without one, the
        /// caret must sit on the active if's keyword and the helper must return at least two
        /// matches.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context) {
            if(context.View == null)
                return false;
            if(context.View.Selection.Exists)
                return GetSelectionAvailbility(context.View, context.CodeActive);
            
            If conditional = ActiveConditional(context.View, context.CodeActive);
            if(conditional == null)
                return false;
            if(!GetCaretAvailbility(conditional, context.CaretPoint))
                return false;
            If[] matchedConditionals = ConditionalsHelper.GetSiblingEqualConditionals(conditional);
            if(matchedConditionals != null && matchedConditionals.Length > 1)
                return true;
            return false;
        }

        protected override void Apply(RefactoringContext context) {
            ConbineConditionals(context.View, context.Document, context.CodeActive);
        }

        /// <summary>
        /// wantPaintPreview is always false. The code preview and highlights are added only when a
        /// non-empty set of conditionals is found.
        /// </summary>
        protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview) {
            wantPaintPreview = false;
            SourceRange repaintRange = GetRepaintRange(ea.TextView, ea.CodeActive);
            if(repaintRange.IsEmpty) return;
            CreateCodePreviewWindow(ea);
            AddPreviewItems(ea);
        }

        /// <summary>
        /// Caption and Name return the same UI string.
        /// </summary>
        public override string Caption {
            get { return UI.CombineConditionals.Name; }
        }

        public override string Description {
            get { return UI.CombineConditionals.Description; }
        }

        public override string Name {
            get { return UI.CombineConditionals.Name; }
        }
    }
}
