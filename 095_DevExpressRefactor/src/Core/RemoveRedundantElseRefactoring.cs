/*
 * Removes the else keyword, and any block delimiters around its body, from an if/else, so that the
 * else body runs after the if at the same level. TestAvailability offers this only with no
 * selection, never for else-if, and only when the caret is on the if header or the else keyword.
 * It also needs the if body to end in a flow break, or the if/else to be the last code in its loop
 * or member, or the else to be empty. Apply first stores the document, the active element and a
 * caret target in fields. It then builds a change collection, runs it through a CodeReplacer,
 * deletes any recorded lines left blank, reformats the if/else and moves the caret. The preview
 * methods build the same changes but never run them.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.Refactor.Core {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    using Replacement = DevExpress.CodeRush.Core.Replacement;
    /// <summary>
    /// The private fields hold per-call state: they are set by InitializeVariables at the start of
    /// Apply and cleared by FreeVariables in its finally block, so other methods should only read
    /// them during Apply.
    /// </summary>
    public class RemoveRedundantElseRefactoring : BaseRefactoring {
        /// <summary>
        /// In Basic, removing Else leaves the if block without a terminator, so this text plus a
        /// line break is inserted where the Else started.
        /// </summary>
        private const string STR_EndIfKeyword = "End If";
        private TextDocument _Document;
        private LanguageElement _ActiveElement;
        private string _ActiveLanguage;
        private EditPoint _CaretPos;
        /// <summary>
        /// GetCaretPos reads the else block, so it must run here, before any edit removes that
        /// else.
        /// </summary>
        void InitializeVariables(RefactoringContext context) {
            _Document = context.Document;
            _ActiveElement = context.CodeActive;
            _ActiveLanguage = CodeRush.Language.Active;
            _CaretPos = GetCaretPos(_ActiveElement, _Document);
        }
        void FreeVariables() {
            _Document = null;
            _ActiveElement = null;
            _CaretPos = null;
            _ActiveLanguage = string.Empty;
        }
        /// <summary>
        /// True when the caret lies in the range from the start of the if up to the start of its
        /// condition, that is, on the keyword and opening parenthesis. An if with no condition
        /// expression accepts any non-empty caret.
        /// </summary>
        bool CaretOnIfStatement(SourcePoint caret, If aIf) {
            if (aIf == null || caret.IsEmpty)
                return false;
            if (aIf.Expression == null)
                return true;
            SourceRange checkRange = new SourceRange(aIf.Range.Start, aIf.Expression.Range.Start);
            return checkRange.Contains(caret);
        }
        /// <summary>
        /// The accepted range covers only the first four characters of the else, the length of the
        /// keyword. An else with no child nodes accepts any non-empty caret.
        /// </summary>
        bool CaretOnElseStatement(SourcePoint caret, Else aElse) {
            if (aElse == null || caret.IsEmpty)
                return false;
            if (aElse.NodeCount == 0)
                return true;
            string name = "else";
            SourcePoint p = aElse.Range.Start.OffsetPoint(0, name.Length);
            SourceRange checkRange = new SourceRange(aElse.Range.Start,
              p);
            return checkRange.Contains(caret);
        }
        /// <summary>
        /// An else maps to the if before it through its previous sibling; any other element type
        /// gives null.
        /// </summary>
        If GetValidIfStatement(LanguageElement element) {
            if (element == null)
                return null;
            if (element is If)
                return (If)element;
            if (element is Else) {
                Else elseStatement = (Else)element;
                return (If)elseStatement.PreviousSibling;
            }
            return null;
        }
        Else GetValidElseStatement() {
            return GetValidElseStatement(_ActiveElement);
        }
        /// <summary>
        /// For an if, the result is its else only when that else is a plain Else, because the
        /// as-cast yields null otherwise.
        /// </summary>
        Else GetValidElseStatement(LanguageElement element) {
            if (element == null)
                return null;
            if (element is If)
                return ((If)element).ElseStatement as Else;
            if (element is Else)
                return (Else)element;
            return null;
        }
        /// <summary>
        /// The caret target is the start of the else body's code. It is null when there is no plain
        /// else, no document, or an empty body range, and PlaceCaret then does nothing.
        /// </summary>
        EditPoint GetCaretPos(LanguageElement element, TextDocument document) {
            Else aElse = GetValidElseStatement(element);
            if (aElse == null || document == null)
                return null;
            SourceRange blockRange = aElse.BlockCodeRange;
            if (blockRange.IsEmpty)
                return null;
            return CodeRush.EditPoints.New(document, blockRange.Start);
        }
        /// <summary>
        /// Walks up the enclosing parenting statements. It returns true on reaching null, a method,
        /// property, event or accessor. It skips ifs that have no else and keeps climbing through
        /// Else parents. It stops at any other statement, including an if with an else, and returns
        /// true only when the language reports that this statement needs no block start or end
        /// point.
        /// </summary>
        bool HasOnlyIfOrElseParents(LanguageElement element) {
            if (element == null)
                return false;
            LanguageElement parent = element;
            do {
                parent = parent.GetParentParentingStatement();
                if (parent == null || 
                  parent is Method || 
                  parent is Property || parent is PropertyAccessor ||
                  parent is Event || parent is EventAccessor)
                    return true;
                if ((parent is If) && !((If)parent).HasElseStatement)
                    continue;
                if (!(parent is Else))
                    break;
            }
            while (true);
            BlockInformationArgs info = CodeRush.Language.GetBlockNecessityInformation(parent as ParentingStatement);
            if (info.BlockStartPoint.IsEmpty && info.BlockEndPoint.IsEmpty)
                return true;
            return false;
        }
        /// <summary>
        /// Follows the last child at each level down to a leaf, so the result is the final node
        /// inside the element's subtree.
        /// </summary>
        LanguageElement GetLastDippest(LanguageElement element) {
            if (element == null)
                return null;
            if (element.NodeCount == 0)
                return element;
            return GetLastDippest(element.LastChild);
        }
        /// <summary>
        /// True when nothing inside the enclosing loop or member follows the whole if/else. The
        /// check takes the deepest last node of the else and looks at its next node: either there
        /// is none, or it lies outside that scope. Returns false when there is no scope or no plain
        /// else.
        /// </summary>
        bool ElementIsLastInBlock(If element) {
            if (element == null)
                return false;
            LanguageElement parent = GetParentScope(element);
            if (parent == null)
                return false;
            Else elseStatement = element.ElseStatement as Else;
            if (elseStatement == null)
                return false;
            LanguageElement dippest = GetLastDippest(elseStatement);
            LanguageElement next = dippest.NextNode;
            return next == null || !next.IsParentedBy(parent);
        }
        /// <summary>The nearest loop or member around the element; the file when there is neither.</summary>
        LanguageElement GetParentLoopOrMethod(LanguageElement element) {
            // The search starts at the element's parent, so a loop or member passed in is not
            // returned for itself.
            for (LanguageElement parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent) {
                if (parent.IsLoop || parent is Member || parent is SourceFile)
                    return parent;
            }
            return null;
        }
        /// <summary>
        /// A file-level scope counts only for JavaScript files. Elsewhere null is returned, which
        /// makes ElementIsLastInBlock false and GetBreakForElement null.
        /// </summary>
        LanguageElement GetParentScope(LanguageElement element) {
            LanguageElement loop = GetParentLoopOrMethod(element);
            if (loop is SourceFile && !SourceModelUtils.IsJavaScriptFile((SourceFile)loop))
                return null;
            return loop;
        }
        /// <summary>
        /// A null element is not empty; empty means no detail nodes and no child nodes at all.
        /// </summary>
        bool ElementIsEmpty(LanguageElement e) {
            return e != null && e.DetailNodeCount == 0 && e.NodeCount == 0;
        }
        /// <summary>
        /// Builds the value a return statement must carry: null for anything that is not a method
        /// or property accessor, for setters, and for members whose type is null, empty or "void"
        /// in any letter case. A getter takes the type of its property, and the text comes from
        /// DefaultValueGenerator as a snippet expression.
        /// </summary>
        Expression GetReturnExpression(LanguageElement parent) {
            if (!(parent is Method) && !(parent is PropertyAccessor))
                return null;
            if (parent is Set)
                return null;
            if (parent is Get)
                parent = parent.GetParentProperty();
            string memberType = (parent as Member).MemberType;
            if (!(memberType == null || memberType == string.Empty) && memberType.ToLower() != "void") {
                string expression = DefaultValueGenerator.GenerateDefaultValueForType(memberType);
                return new SnippetExpression(expression);
            }
            return null;
        }
        /// <summary>
        /// A scope with no return value (void method, setter) gets a bare return; otherwise the
        /// return carries the generated default value.
        /// </summary>
        Return BuildReturnStatement(LanguageElement scope) {
            if (scope == null)
                return null;
            Expression expression = GetReturnExpression(scope);
            if (expression == null)
                return new Return();
            return new Return(expression);
        }
        /// <summary>
        /// Picks the statement that makes the if branch leave before reaching the former else body.
        /// Methods, accessors and anonymous methods get a return. Any other scope, which means a
        /// loop or a JavaScript file, gets a continue. Null means there is no usable scope.
        /// </summary>
        LanguageElement GetBreakForElement(LanguageElement element) {
            if (element == null)
                return null;
            LanguageElement scope = GetParentScope(element);
            if (scope == null)
                return null;
            if (scope is Method || scope is Accessor || scope is AnonymousMethodExpression)
                return BuildReturnStatement(scope);
            else
                return new Continue();
        }

        /// <summary>
        /// Unions the ranges of all text changes that delete text, meaning a real range whose new
        /// text trims to nothing. Insertions at a point and non-SetTextChange items are ignored. A
        /// null or empty collection gives SourceRange.Empty.
        /// </summary>
        SourceRange GetTotalRange(Replacement.ChangeCollection changes) {
            SourceRange totalRange = SourceRange.Empty;
            if (changes == null || changes.Count == 0)
                return totalRange;
            for (int i = 0; i < changes.Count; i++) {
                Replacement.SetTextChange currentChange = changes[i] as Replacement.SetTextChange;
                if (currentChange != null) {
                    if (!currentChange.Range.IsEmpty && !currentChange.Range.IsPoint) {
                        string changeText = currentChange.NewText.Trim();
                        if (CodeRush.StrUtil.IsNullOrEmpty(changeText)) {
                            if (totalRange.IsEmpty)
                                totalRange = currentChange.Range;
                            else
                                totalRange = SourceRange.Union(totalRange, currentChange.Range);
                        }
                    }
                }
            }
            return totalRange;
        }

        /// <summary>
        /// Collects the pieces of the else to delete so that its body stays in place. These are the
        /// four keyword characters and, for a brace-delimited block, the opening and closing
        /// delimiters. For Basic they also include the text from the end of the body code to the
        /// end of the else, which holds the old block terminator.
        /// </summary>
        SourceRangeCollection GetElseStatementBlockRanges(Else element) {
            SourceRangeCollection ranges = new SourceRangeCollection();
            if (element == null)
                return ranges;
            SourceRange blockRange = element.BlockCodeRange;
            if (!blockRange.IsEmpty) {
                SourcePoint s = element.Range.Start;
                SourcePoint p = s.OffsetPoint(0, "else".Length);
                ranges.Add(new SourceRange(s, p));
                // Delimited blocks return here, so the Basic terminator range below is added only
                // for blocks without delimiters.
                if (element.BlockType == DelimiterBlockType.BlockDelimiter) {
                    if (!element.BlockStart.IsEmpty)
                        ranges.Add(element.BlockStart);
                    if (!element.BlockEnd.IsEmpty)
                        ranges.Add(element.BlockEnd);
                    return ranges;
                }
                if (CodeRush.Language.IsBasic) {
                    ranges.Add(new SourceRange(blockRange.End, element.Range.End));
                    return ranges;
                }
                return ranges;
            }
            // An else whose body range is empty has nothing to keep, so its whole logical range is
            // deleted.
            ranges.Add(element.Range.LogicalRange);
            return ranges;
        }
        /// <summary>
        /// Empty and point ranges are skipped. Every range that is deleted also has its lines
        /// recorded in linesForDelete, so that RemoveElseStatement can later remove the lines these
        /// deletions leave blank.
        /// </summary>
        Replacement.ChangeCollection GetElseStatementBlockChanges(Replacement.DocChangeElement docElement, Else element, List<SourceRange> linesForDelete) {
            Replacement.ChangeCollection changes = new Replacement.ChangeCollection();
            if (element == null)
                return changes;
            SourceRangeCollection ranges = GetElseStatementBlockRanges(element);
            Replacement.SetTextChange removeElseChange;
            for (int i = 0; i < ranges.Count; i++) {
                SourceRange ifStatementBlockRange = ranges[i];
                if (ifStatementBlockRange.IsEmpty || ifStatementBlockRange.IsPoint)
                    continue;
                SetLinesForDelete(linesForDelete, ifStatementBlockRange);
                removeElseChange = new Replacement.SetTextChange(docElement, ifStatementBlockRange, string.Empty);
                removeElseChange.PushStartBorder = true;
                removeElseChange.PushEndBorder = false;
                changes.Add(removeElseChange);
            }
            return changes;
        }
        /// <summary>
        /// Once the else keyword is gone, its body becomes extra statements of the enclosing
        /// statement. So the language is asked what block start and end that parent needs, and any
        /// reported tag is inserted at its point. Nothing is inserted when the else has no
        /// children, has no parenting statement, or no point is reported.
        /// </summary>
        Replacement.ChangeCollection GetIfStatementBlockChanges(Replacement.DocChangeElement docElement, Else element) {
            Replacement.ChangeCollection changes = new Replacement.ChangeCollection();
            if (docElement == null || element == null)
                return changes;
            if (element.NodeCount == 0)
                return changes;
            ParentingStatement parentStatement = element.GetParentParentingStatement();
            if (parentStatement == null)
                return changes;

            BlockInformationArgs info = CodeRush.Language.GetBlockNecessityInformation(parentStatement);
            if (info.BlockStartPoint.IsEmpty && info.BlockEndPoint.IsEmpty)
                return changes;

            Replacement.SetTextChange currentChange;
            if (!info.BlockStartPoint.IsEmpty && info.BlockStartTag != string.Empty) {
                currentChange = new Replacement.IndentionInsertTextChange(docElement, info.BlockStartPoint, info.BlockStartTag);
                currentChange.PushStartBorder = false;
                currentChange.PushEndBorder = false;
                changes.Add(currentChange);
            }

            if (!info.BlockEndPoint.IsEmpty && info.BlockEndTag != string.Empty) {
                currentChange = new Replacement.IndentionInsertTextChange(docElement, info.BlockEndPoint, info.BlockEndTag);
                currentChange.PushStartBorder = true;
                currentChange.PushEndBorder = true;
                changes.Add(currentChange);
            }

            return changes;
        }
        /// <summary>
        /// Only nodes that are CodeElement instances count; a null list counts as zero.
        /// </summary>
        private int GetCodeElementsCount(NodeList nodes) {
            if (nodes == null)
                return 0;
            int result = 0;
            for (int i = 0, count = nodes.Count; i < count; i++)
                if (nodes[i] is CodeElement)
                    result++;
            return result;
        }
        /// <summary>
        /// Adds a return or continue at the end of the if body, so that the if branch does not fall
        /// through into the former else body. It does this only when the else holds code and the if
        /// body does not already break flow. Delimiters reported as needed for the if are inserted
        /// around it, since the body then holds one more statement.
        /// </summary>
        Replacement.ChangeCollection GetIfStatementCodeChanges(Replacement.DocChangeElement docElement, Else element) {
            Replacement.ChangeCollection changes = new Replacement.ChangeCollection();
            if (element == null || GetCodeElementsCount(element.Nodes) == 0)
                return changes;
            If ifStatement = element.PreviousCodeSibling as If;
            if (ifStatement == null || ElementHasFlowBreak(ifStatement))
                return changes;
            LanguageElement codeElement = GetBreakForElement(ifStatement);
            if (codeElement == null)
                return changes;

            BlockInformationArgs info = CodeRush.Language.GetBlockNecessityInformation(ifStatement);

            Replacement.SetTextChange currentChange;
            if (!info.BlockStartPoint.IsEmpty && info.BlockStartTag != string.Empty) {
                currentChange = new Replacement.IndentionInsertTextChange(docElement, info.BlockStartPoint, info.BlockStartTag);
                currentChange.PushStartBorder = false;
                currentChange.PushEndBorder = false;
                changes.Add(currentChange);
            }

            // The insertion point is the end of the body code; an if with empty body code falls
            // back to the start of its closing delimiter.
            SourcePoint p = ifStatement.BlockCodeRange.End;
            if (p.IsEmpty)
                p = ifStatement.BlockEnd.Start;
            if (!p.IsEmpty) {
                string codeStr = CodeRush.Language.GenerateElement(codeElement);
                codeStr = codeStr.Trim();
                currentChange = new Replacement.IndentionInsertTextChange(docElement, p, codeStr);
                currentChange.PushStartBorder = false;
                currentChange.PushEndBorder = false;
                // When the insertion point is exactly where the else begins, no line terminator is
                // appended; otherwise one is added so the new statement ends its own line.
                if (p == element.Range.Start)
                    ((Replacement.IndentionInsertTextChange)currentChange).EndTerminatorOptions = Replacement.LineTerminatorOptions.None;
                else
                    ((Replacement.IndentionInsertTextChange)currentChange).EndTerminatorOptions = Replacement.LineTerminatorOptions.AppendLineTerminator;
                changes.Add(currentChange);
            }

            if (!info.BlockEndPoint.IsEmpty && info.BlockEndTag != string.Empty) {
                currentChange = new Replacement.IndentionInsertTextChange(docElement, info.BlockEndPoint, info.BlockEndTag);
                currentChange.PushStartBorder = true;
                currentChange.PushEndBorder = true;
                changes.Add(currentChange);
            }
            return changes;
        }

        /// <summary>
        /// True when the else holds exactly one child and is the last child of its parent, with
        /// that child being either a continue inside a for, while, do or foreach, or a return with
        /// no value. Example: an else containing only "continue;" at the end of a loop body. Such a
        /// statement changes nothing, so the whole else can be deleted with its child.
        /// </summary>
        bool CanRemoveWithChildren(Else element) {
            if (element.NodeCount != 1)
                return false;
            LanguageElement child = element.Nodes[0] as LanguageElement;
            if ((child is Continue && IsValidLoop(element.Parent)) || (child is Return && ((Return)child).Expression == null)) {
                LanguageElement parent = element.Parent;
                if (parent == null)
                    return false;
                return (parent.LastChild == element);
            }

            return false;
        }
        /// <summary>
        /// Ranges start at the else. For a block with a terminator they end before the terminator,
        /// so the terminator is kept; with no delimiters they end after the last child. Otherwise
        /// the full else range is used. An else with no delimiters and no children gives null.
        /// </summary>
        Replacement.SetTextChange GetEleseReplacementChange(Replacement.DocChangeElement docElement, Else element, List<SourceRange> linesForDelete) {
            SourcePoint start = element.Range.Start;
            SourcePoint end = element.Range.End;

            if (element.BlockType == DelimiterBlockType.BlockTerminator)
                end = element.BlockEnd.Start;
            else if (element.BlockType == DelimiterBlockType.None) {
                LanguageElement lastChild = element.LastChild;
                if (lastChild != null) {
                    end = element.LastChild.Range.End;
                }
                else
                    return null;
            }
            SourceRange rang = new SourceRange(start, end);
            SetLinesForDelete(linesForDelete, rang);
            return new Replacement.SetTextChange(docElement, rang, string.Empty);
        }
        /// <summary>
        /// Matches only on the start line of each stored range and reports the first match.
        /// </summary>
        private static bool ContainsLine(List<SourceRange> linesForDelete, int line) {
            SourceRange dummy;
            return ContainsLine(linesForDelete, line, out dummy);
        }
        private static bool ContainsLine(List<SourceRange> linesForDelete, int line, out SourceRange range) {
            range = SourceRange.Empty;
            foreach (SourceRange r in linesForDelete) {
                SourcePoint start = r.Start;
                if (start.Line == line) {
                    range = r;
                    return true;
                }
            }
            return false;
        }
        private void SetLinesForDelete(List<SourceRange> linesForDelete, SourceRange rangeToDelete) {
            if (linesForDelete == null || rangeToDelete == SourceRange.Empty)
                return;
            int startLine = rangeToDelete.Start.Line;
            int endLine = rangeToDelete.End.Line;
            for (int i = startLine; i <= endLine; i++) {
                if (!ContainsLine(linesForDelete, i))
                    linesForDelete.Add(new SourceRange(i, 1, i, 1));
            }
        }
        /// <summary>
        /// Used for previews, which need the changes but not the list of lines to clean up.
        /// </summary>
        Replacement.ChangeCollection GetChangeCollection(Replacement.DocChangeElement docElement, Else element) {
            List<SourceRange> linesToDelete = new List<SourceRange>();
            return GetChangeCollection(docElement, element, out linesToDelete);
        }
        /// <summary>
        /// When CanRemoveWithChildren holds, a single deletion of the whole else is returned.
        /// Otherwise the changes are added in this order: delimiters for the enclosing statement,
        /// the break and delimiters for the if, the else deletions, and for Basic the End If
        /// insertion. Only the deletions record lines in linesForDelete.
        /// </summary>
        Replacement.ChangeCollection GetChangeCollection(Replacement.DocChangeElement docElement, Else element, out List<SourceRange> linesForDelete) {
            Replacement.ChangeCollection changes = new Replacement.ChangeCollection();
            linesForDelete = new List<SourceRange>();
            if (CanRemoveWithChildren(element)) {
                Replacement.SetTextChange removeElseChange = GetEleseReplacementChange(docElement, element, linesForDelete);
                changes.Add(removeElseChange);
                return changes;
            }
            Replacement.ChangeCollection ifStatementBlockChanges = GetIfStatementBlockChanges(docElement, element);
            for (int i = 0; i < ifStatementBlockChanges.Count; i++)
                changes.Add(ifStatementBlockChanges[i]);
            Replacement.ChangeCollection ifStatementCodeChanges = GetIfStatementCodeChanges(docElement, element);
            for (int i = 0; i < ifStatementCodeChanges.Count; i++)
                changes.Add(ifStatementCodeChanges[i]);

            Replacement.ChangeCollection elseStatementBlockChanges = GetElseStatementBlockChanges(docElement, element, linesForDelete);
            for (int i = 0; i < elseStatementBlockChanges.Count; i++)
                changes.Add(elseStatementBlockChanges[i]);

            if (CodeRush.Language.IsBasic) {
                Replacement.InsertTextChange endIfChange = new Replacement.InsertTextChange(docElement, element.Range.Start, STR_EndIfKeyword + "\r\n");
                changes.Add(endIfChange);
            }
            return changes;
        }

        bool IsValidLoop(LanguageElement element) {
            return element != null && (element is For || element is While || element is Do || element is ForEach);
        }
        /// <summary>
        /// Lines are visited from the bottom up, so deleting one does not shift the numbers of
        /// lines still to be checked. Only recorded lines that are blank after trimming are
        /// deleted.
        /// </summary>
        private static void DeleteEmptyLines(TextDocument document, SourceRange range, List<SourceRange> linesForDelete) {
            if (range.IsEmpty)
                return;
            range = range.LogicalRange;
            for (int i = range.End.Line; i >= range.Start.Line; i--) {
                if (!ContainsLine(linesForDelete, i))
                    continue;
                string lineText = document.GetLine(i);
                if (lineText != null)
                    lineText = lineText.Trim();
                if (CodeRush.StrUtil.IsNullOrEmpty(lineText))
                    document.DeleteLine(i);
            }
        }
        /// <summary>
        /// The change range and each recorded line are bound to the document before the edits run,
        /// so they can be used on the edited text afterwards. The bindings are removed and blank
        /// lines deleted in the finally block, but only when the change range is not empty.
        /// </summary>
        void RemoveElseStatement(Else element) {
            if (element == null)
                return;
            CodeReplacer replacer = new CodeReplacer();
            Replacement.DocChangeElement docElement = new Replacement.DocChangeElement(_Document);
            List<SourceRange> linesForDelete;
            Replacement.ChangeCollection changes = GetChangeCollection(docElement, element, out linesForDelete);
            for (int i = 0; i < changes.Count; i++)
                docElement.AddChange(changes[i]);
            replacer.AddChangeElement(docElement);
            SourceRange docElementRange = docElement.GetChangesRange();
            if (!docElementRange.IsEmpty)
                docElementRange.BindToCode(_Document);
            // Each range is written back after binding so that the list holds the bound ranges
            // that the cleanup later reads.
            for (int i = 0; i < linesForDelete.Count; i++) {
                SourceRange r = linesForDelete[i];
                r.BindToCode(_Document);
                linesForDelete[i] = r;
            }
            try {
                replacer.ExecuteAllChanges();
            }
            finally {
                if (!docElementRange.IsEmpty) {
                    docElementRange.RemoveAllBindings();
                    for (int i = 0; i < linesForDelete.Count; i++) {
                        SourceRange r = linesForDelete[i];
                        r.RemoveAllBindings();
                        linesForDelete[i] = r;
                    }
                    DeleteEmptyLines(_Document, docElementRange, linesForDelete);
                }
            }
        }
        /// <summary>
        /// The region to reformat runs from the start of the if to the end of its else; empty when
        /// either is missing or the else is not a plain Else.
        /// </summary>
        SourceRange GetFormatRange() {
            If element = GetValidIfStatement(_ActiveElement);
            if (element == null)
                return SourceRange.Empty;
            Else elseStatement = element.ElseStatement as Else;
            if (elseStatement == null)
                return SourceRange.Empty;
            return new SourceRange(element.Range.Start, elseStatement.Range.End);
        }
        void PlaceCaret() {
            if (_CaretPos == null)
                return;
            CodeRush.Caret.MoveTo(_CaretPos.ToSourcePoint());
        }
        /// <summary>
        /// The format range is bound before the edit so it can be used on the edited text.
        /// Formatting and unbinding happen in finally, so they run even if the removal throws.
        /// </summary>
        void ApplyRefactoring(If element) {
            if (element == null || !element.HasElseStatement)
                return;
            SourceRange formatRange = GetFormatRange();
            if (!formatRange.IsEmpty)
                formatRange.BindToCode(_Document);
            try {
                Else elseStatement = element.ElseStatement as Else;
                RemoveElseStatement(elseStatement);
            }
            finally {
                if (!formatRange.IsEmpty) {
                    _Document.Format(formatRange);
                    formatRange.RemoveBinding();
                }
            }
        }
        /// <summary>
        /// Only the C# and Basic language IDs are accepted.
        /// </summary>
        public override bool LanguageSupported(string languageID) {
            return (languageID == "CSharp") || (languageID == "Basic");
        }
        protected override bool IsAvailable(RefactoringContext context) {
            return TestAvailability(context);
        }
        /// <summary>
        /// InitializeVariables must come first, because GetCaretPos reads the else before it is
        /// removed. PlaceCaret runs after the edits, and FreeVariables always runs to clear the
        /// fields.
        /// </summary>
        protected override void Apply(RefactoringContext context) {
            InitializeVariables(context);
            try {
                ApplyRefactoring(GetValidIfStatement(context.CodeActive));
                PlaceCaret();
            }
            finally {
                FreeVariables();
            }
        }
        /// <summary>
        /// Builds the same changes Apply would make, including the inserted break and delimiters,
        /// and only shows them. No blank-line cleanup is done.
        /// </summary>
        protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview) 
        {
            wantPaintPreview = false;
            If element = GetValidIfStatement(ea.CodeActive);
            if (element == null || element.ElseStatement == null)
            {
                return;
            }

            Replacement.DocChangeElement docElement = new Replacement.DocChangeElement(ea.TextDocument);
            Replacement.ChangeCollection changes = GetChangeCollection(docElement, element.ElseStatement as Else);
            this.AddCodePreviewWindows(ea, changes);
            this.AddPreviewItems(ea, changes); 
        }

        /// <summary>
        /// Shows only the else deletions and, for Basic, the End If insertion, without the break
        /// and delimiter insertions that GetChangeCollection would add.
        /// </summary>
        public void PrepareForRemoveElsePreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview)
        {
            wantPaintPreview = false;
            If element = GetValidIfStatement(ea.CodeActive);
            if (element == null || element.ElseStatement == null)
                return;
            Replacement.DocChangeElement docElement = new Replacement.DocChangeElement(ea.TextDocument);
            Replacement.ChangeCollection changes = GetChangesForRemoveElse(docElement, element.ElseStatement as Else);
            AddPreviewItems(ea, changes);
        }
        Replacement.ChangeCollection GetChangesForRemoveElse(Replacement.DocChangeElement docElement, Else element)
        {
            Replacement.ChangeCollection changes = new Replacement.ChangeCollection();
            List<SourceRange> linesToDelete = new List<SourceRange>();
            Replacement.ChangeCollection elseStatementBlockChanges = GetElseStatementBlockChanges(docElement, element, linesToDelete);
            for (int i = 0; i < elseStatementBlockChanges.Count; i++)
                changes.Add(elseStatementBlockChanges[i]);
            if (CodeRush.Language.IsBasic) {
                Replacement.InsertTextChange endIfChange = new Replacement.InsertTextChange(docElement, element.Range.Start, STR_EndIfKeyword + "\r\n");
                changes.Add(endIfChange);
            }
            return changes;
        }
        /// <summary>
        /// Break, continue, return and throw all stop the current iteration or member; any other
        /// flow-break kind returns false.
        /// </summary>
        bool ElementBreaksIteration(FlowBreakElementType flowBreak) {
            return (flowBreak == FlowBreakElementType.Break ||
              flowBreak == FlowBreakElementType.Continue ||
              flowBreak == FlowBreakElementType.Return ||
              flowBreak == FlowBreakElementType.Throw);
        }
        /// <summary>
        /// Runs flow-break analysis over the element's child nodes, which for an if is its body,
        /// with the else being its sibling. It is true only when the analysis reports a break of
        /// one of the four kinds above.
        /// </summary>
        public bool ElementHasFlowBreak(LanguageElement element) {
            if (element == null)
                return false;
            FlowBreakElementType flowBreak;
            FlowBreakAnalysisResult detectBreakResult = FlowBreakAnalysis.Detect(element.Nodes, out flowBreak);
            bool hasBreak = detectBreakResult == FlowBreakAnalysisResult.Breaked;
            if (!hasBreak || !ElementBreaksIteration(flowBreak))
                return false;
            return true;
        }
        /// <summary>
        /// The default mode accepts the caret on either the if or the else.
        /// </summary>
        public bool TestAvailability(RefactoringContext context) {
            return TestAvailability(context, RemoveElseAvailabilityMode.OnBothStatements);
        }
        /// <summary>
        /// Both statement paths accept the same three reasons: the if body breaks flow, the if/else
        /// is last in its scope, or the else is empty. Else-if is rejected whether the active
        /// element is one or the if's else is one. WithOrWithoutBraces is treated the same as
        /// OnBothStatements.
        /// </summary>
        public bool TestAvailability(RefactoringContext context, RemoveElseAvailabilityMode availabilityMode) {
            if (context == null)
                return false;
            if (context.SelectionExists)
                return false;
            if (availabilityMode == RemoveElseAvailabilityMode.WithOrWithoutBraces)
                availabilityMode = RemoveElseAvailabilityMode.OnBothStatements;
            If element = context.CodeActive as If;
            if (element is ElseIf)
                return false;
            if (element != null && element.HasElseStatement && element.ElseStatement is ElseIf)
                return false;

            if (element != null && CaretOnIfStatement(context.CaretPoint, element)) {
                if (availabilityMode == RemoveElseAvailabilityMode.OnIfStatement || availabilityMode == RemoveElseAvailabilityMode.OnBothStatements) {
                    if (element.IsOneLine)
                        return false;
                    if (!element.HasElseStatement)
                        return false;
                    return ElementHasFlowBreak(element) || ElementIsLastInBlock(element) || ElementIsEmpty(element.ElseStatement);
                }
            }
            // Reached also when the caret is on an if but the mode allows only the else, in which
            // case the active element is not an Else and the result is false.
            Else elseStatement = context.CodeActive as Else;
            if (elseStatement != null && CaretOnElseStatement(context.CaretPoint, elseStatement)) {
                if (availabilityMode == RemoveElseAvailabilityMode.OnElseStatement || availabilityMode == RemoveElseAvailabilityMode.OnBothStatements) {
                    element = elseStatement.PreviousSibling as If;
                    if (element == null)
                        return false;
                    return ElementHasFlowBreak(element) || ElementIsLastInBlock(element) || ElementIsEmpty(elseStatement);
                }
            }
            return false;
        }
        /// <summary>
        /// Caption and Name return the same UI text.
        /// </summary>
        public override string Caption 
        {
            get { return UI.RemoveRedundantElse.Name; }
        }
        public override string Description 
        {
            get { return UI.RemoveRedundantElse.Description; }
        }
        public override string Name 
        {
            get { return UI.RemoveRedundantElse.Name; }
        }
    }
}
