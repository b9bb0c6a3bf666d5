/*
 * Swaps the branches of an if/else statement: it inverts and simplifies the condition, makes the
 * old else body the body of a new if, and moves the old if body into a new else. IsAvailable
 * allows this only when the caret sits on the if keyword, an Else follows, nothing is selected,
 * and no compiler directive lies inside the statement. Apply works out the span to replace with
 * GetTargetRange, builds the reversed element with ReverseConditional, and replaces that span with
 * the generated text. Ordinary code copies each branch body as a text snippet, keeping its
 * comments. In ASP files where the if has no CodeEmbedding ancestor, the nodes are deep-cloned
 * instead, and FictiveAspComment nodes are rewritten into snippets carrying "<%" and "%>" markers.
 * PrepareForPreview stores the else and the condition range in fields for the preview painting.
 */
#region Using Directives
using System;
using System.Collections;
using System.Drawing;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

using static DevExpress.Refactor.Core.UI;
#endregion


namespace DevExpress.Refactor.Core {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class ReverseConditionalRefactoring : BaseRefactoring {
        /// <summary>
        /// The Else found by the last PrepareForPreview call; it is reset to null at the start of
        /// each call.
        /// </summary>
        Else _ElsePreview;
        /// <summary>
        /// Multiplier applied by NewPoint to integer offsets.
        /// </summary>
        private float _ScalingFactor;
        /// <summary>
        /// Range of the original condition, which the preview strikes through; empty when the if
        /// has no expression.
        /// </summary>
        SourceRange _ExpressionRange;
        If ActiveIf {
            // The as-cast yields null when the active code element is not an If.
            get { return CodeRush.Source.CodeActive as If; }
        }
        /// <summary>
        /// Inverts a clone rather than the parsed expression, then simplifies the inverted result;
        /// a null expression gives null.
        /// </summary>
        Expression InvertExpression(Expression expression) {
            if (expression == null)
                return null;
            Expression clone = expression.Clone() as Expression;
            Expression tmp = clone.Invert();
            return tmp.Simplify();
        }
        /// <summary>
        /// Turns one node into a text snippet. A node that completes a previous one returns null,
        /// because the node before it already absorbed its text. Statements become
        /// SnippetCodeStatement. Support elements become an inline SnippetCodeElement or a
        /// SnippetCodeStatementBlock. Any other kind yields null.
        /// </summary>
        ISnippetCodeElement GetSnippetElement(TextDocument document, LanguageElement node) {
            if (document == null || node == null)
                return null;
            ISnippetCodeElement result = null;
            if (node.CompletesPrevious)
                return null;
            bool support = node is SupportElement;
            SourceRange range = node.Range;
            LanguageElement next;
            // Widens the range over following siblings that complete this node; for a support node
            // it stops at the first follower that is not also a support element.
            for (next = node.NextCodeSibling; (next != null) && next.CompletesPrevious; next = next.NextCodeSibling) {
                if (support && !(next is SupportElement))
                    break;
                range.End = next.Range.End;
            }

            string code = document.GetText(range);
            if (SourceModelUtils.IsStatement(node))
                result = new SnippetCodeStatement(code, false);
            else if (node is SupportElement) {
                LanguageElement nextLineNode = node.NextSibling;
                // A support element followed by a sibling on its own end line stays inline;
                // otherwise it is emitted as its own block.
                if (nextLineNode != null && nextLineNode.StartLine == node.EndLine)
                    result = new SnippetCodeElement(code);
                else
                    result = new SnippetCodeStatementBlock(code);
            }
            return result;
        }
        /// <summary>
        /// FictiveAspComment nodes are kept as parsed elements so the ASP passes can find and mark
        /// them later; every other node becomes a snippet, and nodes that yield no snippet are
        /// dropped.
        /// </summary>
        LanguageElementCollection GetSnippetStatements(TextDocument document, NodeList nodes) {
            LanguageElementCollection result = new LanguageElementCollection();
            if (document == null || nodes == null)
                return result;
            int count = nodes.Count;
            for (int i = 0; i < count; i++) {
                LanguageElement node = nodes[i] as LanguageElement;
                if (node != null) {
                    if (node is FictiveAspComment)
                        result.Add(node);
                    else {
                        ISnippetCodeElement snippetStatement = GetSnippetElement(document, node);
                        if (snippetStatement != null)
                            ((NodeList)result).Add(snippetStatement);
                    }
                }
            }
            return result;
        }
        LanguageElement GetSnippetCodeElement(RefactoringContext context, SourceRange range, Comment comment) {
            return GetSnippetCodeElement(context, range, comment, false);
        }
        /// <summary>
        /// When a comment starts on the line where the range ends, the range is stretched to the
        /// comment's end, so a trailing comment on an unbraced body moves together with its code.
        /// </summary>
        LanguageElement GetSnippetCodeElement(RefactoringContext context, SourceRange range, Comment comment, bool needsBlock) {
            if (comment != null && range.End.Line == comment.StartLine)
                range.End = comment.Range.End;
            string code = context.Document.GetText(range);
            return new SnippetCodeStatement(code, false, needsBlock);
        }
        /// <summary>
        /// Walks backwards so RemoveAt never shifts an entry that has not yet been checked; an
        /// empty range removes nothing.
        /// </summary>
        void RemoveCommentsInRange(CommentCollection comments, SourceRange range) {
            if (comments == null || range.IsEmpty)
                return;
            int count = comments.Count;
            for (int i = count - 1; i >= 0; i--) {
                if (range.Contains(comments[i].Range))
                    comments.RemoveAt(i);
            }
        }
        /// <summary>
        /// Keeps only comments lying wholly inside the range; an empty range leaves the collection
        /// untouched.
        /// </summary>
        void RemoveCommentsOutsideRange(CommentCollection comments, SourceRange range) {
            if (comments == null || range.IsEmpty)
                return;
            int count = comments.Count;
            for (int i = count - 1; i >= 0; i--) {
                if (!range.Contains(comments[i].Range))
                    comments.RemoveAt(i);
            }
        }
        /// <summary>
        /// Builds the new else body from the old if. Comments inside the if statement but outside
        /// its code block are copied first. Then comes the block body, either as one text snippet
        /// or, in ASP mode, node by node. A body of more than one node is asked to be braced.
        /// </summary>
        LanguageElementCollection GetTrueSnippetStatements(RefactoringContext context, If target, bool isInsideAspNuggets) {
            LanguageElementCollection nodes = new LanguageElementCollection();

            SourceRange stmtRange = target.Range;
            SourceRange range = BlockHelper.GetCodeBlockRange(target);

            CommentCollection comments = SourceModelUtils.GetComments(target);
            // The trailing comment is found before the filters run and is passed on, so the body
            // snippet's range can stretch over it.
            Comment lastComment = GetLastNodeComment(target, comments);
            RemoveCommentsOutsideRange(comments, stmtRange);
            RemoveCommentsInRange(comments, range);

            nodes.Add(GetSnippetStatements(context.Document, comments));

            if (isInsideAspNuggets)
                nodes.Add(GetSnippetStatements(context.Document, target.Nodes));
            else
                nodes.Add(GetSnippetCodeElement(context, range, lastComment, target.NodeCount > 1));
            return nodes;
        }
        /// <summary>
        /// Follows an else-if chain to its end. Example: for "else if (b) x; else if (c) y; else
        /// z;" the else holding If(b) recurses into the else holding If(c), then into the final
        /// else, whose first child z is not an If, so that final else is returned.
        /// </summary>
        Else GetLastElse(Else el) {
            if (el == null)
                return null;
            DelimiterCapableBlock block = el.GetFirstCodeChild() as DelimiterCapableBlock;
            if (block == null)
                return el;
            if (!(block is If))
                return el;
            If tmpIf = (If)block;
            if (tmpIf.HasElseStatement)
                return GetLastElse(tmpIf.ElseStatement as Else);
            return el;
        }
        /// <summary>
        /// True when the last else of the chain is unbraced and holds an If with no else of its
        /// own. Placed unbraced under the new if, that inner if would capture the new else, so
        /// braces are forced.
        /// </summary>
        bool ElseNeedsBlock(Else el) {
            if (el == null)
                return false;
            Else lastElse = GetLastElse(el);
            if (lastElse == null)
                return false;
            DelimiterCapableBlock block = lastElse.GetFirstCodeChild() as DelimiterCapableBlock;
            return ((block != null) && (block is If) && !lastElse.HasDelimitedBlock && !((If)block).HasElseStatement);
        }
        /// <summary>
        /// Finds a trailing comment, but only for an unbraced block whose last child is not a
        /// support element. It scans from the end and returns the last comment starting on the line
        /// where that child ends.
        /// </summary>
        Comment GetLastNodeComment(DelimiterCapableBlock block, CommentCollection comments) {
            if (comments == null || comments.Count == 0)
                return null;
            if (block.HasDelimitedBlock)
                return null;
            LanguageElement lastChild = block.LastChild;
            if (lastChild == null || (lastChild is SupportElement))
                return null;
            int count = comments.Count;
            for (int i = count - 1; i >= 0; i--) {
                Comment element = comments[i];
                if (element != null && lastChild.EndLine == element.StartLine)
                    return element;
            }
            return null;
        }
        /// <summary>
        /// Builds the new if body from the old else; it returns an empty collection when the else
        /// is not a ParentingStatement.
        /// </summary>
        LanguageElementCollection GetFalseSnippetStatements(RefactoringContext context, If target, bool isInsideAspNuggets) {
            LanguageElementCollection nodes = new LanguageElementCollection();
            ParentingStatement elseStatement = target.ElseStatement as ParentingStatement;
            if (elseStatement == null)
                return new LanguageElementCollection();
            bool needsBlock = false;
            if (!elseStatement.HasDelimitedBlock)
                needsBlock = this.ElseNeedsBlock(elseStatement as Else);
            // A body of several statements is copied as one snippet, which is braced only when asked.
            needsBlock |= elseStatement.NodeCount > 1;
            SourceRange stmtRange = elseStatement.Range;
            SourceRange range = BlockHelper.GetCodeBlockRange(elseStatement);

            CommentCollection comments = SourceModelUtils.GetComments(elseStatement);
            Comment lastComment = GetLastNodeComment(elseStatement, comments);
            RemoveCommentsOutsideRange(comments, stmtRange);
            RemoveCommentsInRange(comments, range);

            nodes.Add(GetSnippetStatements(context.Document, comments));

            // In ASP mode the cloned-in nodes are wrapped in a Block with forced delimiters when
            // bracing is needed, since there is no snippet text to carry braces.
            if (isInsideAspNuggets) {
                LanguageElementCollection falseElements = GetSnippetStatements(context.Document, elseStatement.Nodes);
                if (needsBlock) {
                    Block block = new Block();
                    block.ForceDelimiters = true;
                    block.AddNodes(falseElements);
                    nodes.Add(block);
                }
                else {
                    nodes.Add(falseElements);
                }
            }
            else {
                // The cast holds because GetSnippetCodeElement always creates a
                // SnippetCodeStatement.
                SnippetCodeStatement snippets = (SnippetCodeStatement)GetSnippetCodeElement(context, range, lastComment, needsBlock);
                // A whitespace-only else body adds nothing, which leaves the new if empty.
                if (!string.IsNullOrEmpty(snippets.Code.Trim()))
                    nodes.Add(snippets);
            }
            return nodes;
        }
        /// <summary>
        /// Collects what lies between the if and its else, such as comments, by walking siblings
        /// until an Else or ElseIf. The trailing comment already copied with the if body is
        /// skipped, and the walk stops if a node returns itself as its next sibling.
        /// </summary>
        LanguageElementCollection GetSupportNodesBetweenIfElse(TextDocument document, If target) {
            if (document == null || target == null)
                return new LanguageElementCollection();
            CommentCollection comments = SourceModelUtils.GetComments(target);
            Comment lastComment = GetLastNodeComment(target, comments);
            LanguageElementCollection nodes = new LanguageElementCollection();
            LanguageElement node = target.NextSibling;
            while (node != null && !(node is Else || node is ElseIf)) {
                if (lastComment != node) {
                    ISnippetCodeElement codeElement = GetSnippetElement(document, node);
                    if (codeElement != null)
                        ((NodeList)nodes).Add(codeElement);
                }
                LanguageElement tmp = node.NextSibling;
                if (tmp == node)
                    break;
                node = tmp;
            }
            return nodes;
        }
        LanguageElement ReverseConditional(RefactoringContext context, If target) {
            ElementList codeElement = new ElementList();
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            Expression expression = InvertExpression(target.Expression);
            // Decides the path: ASP mode rebuilds from parsed nodes, any other file from copied
            // text.
            bool inside = IsInsideAspNuggets(target.FileNode, target);
            if (!inside) {
                If nIf = builder.BuildIf(expression);
                // The old else body goes under the new if built from the inverted expression, and
                // the old if body goes under the new else.
                nIf.AddNodes(GetFalseSnippetStatements(context, target, inside));
                Else nEl = builder.BuildElse();
                nEl.AddNodes(GetTrueSnippetStatements(context, target, inside));
                codeElement.AddNode(nIf);
                // Nodes that sat between the if and the else keep that position, now between the
                // new if and the new else.
                codeElement.AddNodes(GetSupportNodesBetweenIfElse(context.Document, target));
                codeElement.AddNode(nEl);
            } else {
                Else el = target.ElseStatement as Else;
                If nIf = builder.BuildIf(expression);
                Else nEl = builder.BuildElse();

                // Decides the same dangling-else bracing as GetFalseSnippetStatements.
                bool needsBlock = ElseNeedsBlock(el);
                NodeList ifNodes = target.Nodes;
                NodeList elseNodes = el.Nodes;
                LanguageElementCollection ifStatements = new LanguageElementCollection();
                ifStatements.AddRange(ifNodes);
                LanguageElementCollection elseStatements = new LanguageElementCollection();
                elseStatements.AddRange(elseNodes);
                // Deep copies are edited below, renamed and replaced, so the document's parsed
                // tree is left as it is.
                ifStatements = ifStatements.DeepClone() as LanguageElementCollection;
                elseStatements = elseStatements.DeepClone() as LanguageElementCollection;

                bool needClose;
                LanguageElement lastChild;
                if (needsBlock) {
                    Block block = new Block();
                    block.ForceDelimiters = true;
                    block.AddNodes(elseStatements);
                    nIf.AddNode(block);
                }
                else {
                    nIf.AddNodes(elseStatements);
                }
                nEl.AddNodes(ifStatements);
                codeElement.AddNode(nIf);
                codeElement.AddNodes(GetSupportNodesBetweenIfElse(context.Document, target));
                codeElement.AddNode(nEl);
                // Computed from the original if; when true, the marker pass starts as if outside a
                // nugget and a closing "%>" may be appended.
                needClose = NeedToCloseAspNugget(target);
                ProcessAspStatements(null, codeElement.Nodes, !needClose);
                lastChild = nEl.LastChild;
                // Descends to the deepest last child of the new else, so the code knows whether
                // the output ends in an ASP marker node.
                while ((lastChild != null) && ((lastChild is Statement) && (lastChild.NodeCount > 0)))
                    lastChild = lastChild.LastChild;
                ReplaceAspStatements(codeElement, codeElement.Nodes);
                // Closes the nugget with "%>" unless the output already ends with a marker node.
                if (needClose && lastChild != null && !(lastChild is FictiveAspComment))
                    codeElement.AddNode(new SnippetCodeElement("%>"));
            }
            return codeElement;
        }
        bool IsInsideAspNuggets(SourceFile fileNode, LanguageElement target) {
            // True for an ASP file when the element has no CodeEmbedding ancestor.
            return (fileNode != null) && fileNode.IsAspFile && target.GetParent(LanguageElementType.CodeEmbedding) == null;
        }
        /// <summary>
        /// True in ASP mode when the end of the else is not strictly inside an AspCodeEmbedding. A
        /// position equal to the embedding's start or end counts as outside, so the rebuilt code
        /// must close its nugget itself.
        /// </summary>
        bool NeedToCloseAspNugget(If target) {
            if (target == null)
                return false;
            if (target.ElseStatement == null)
                return false;
            SourceFile fileNode = target.FileNode;
            if (!IsInsideAspNuggets(fileNode, target))
                return false;
            SourcePoint pos = target.ElseStatement.Range.End;
            LanguageElement node = fileNode.GetNodeAt(pos);
            if (!(node is AspCodeEmbedding))
                return true;
            return (pos <= node.Range.Start) || (pos >= node.Range.End);
        }
        /// <summary>
        /// An opening "&lt;%" is needed after a marker node when code follows it. For the last
        /// child of a parent, NextNode is checked instead. When nothing follows at all, the outer
        /// insideAspNugget state decides.
        /// </summary>
        bool NeedToOpenAspNugget(LanguageElement parent, LanguageElement node, LanguageElement next, bool insideAspNugget) {
            bool result = false;
            if (next == null) {//last child in block
                if (parent != null) {
                    LanguageElement tmp = node.NextNode;
                    if (tmp == null) {
                        result = insideAspNugget;
                    }
                    else if (!(tmp is FictiveAspComment))
                        result = true;
                }
            }
            else if (!(next is FictiveAspComment))
                result = true;
            return result;
        }
        /// <summary>
        /// A closing "%&gt;" is needed before a marker node when code precedes it, or when it is
        /// the first child of a non-marker parent; at top level with no predecessor, none is added.
        /// </summary>
        bool NeedToCloseAspNugget(LanguageElement parent, LanguageElement previous) {
            bool result = false;
            if (previous == null) {
                if (parent != null && !(parent is FictiveAspComment)) {
                    result = true;
                }
            }
            else if (!(previous is FictiveAspComment))
                result = true;
            return result;
        }
        /// <summary>
        /// Recursively decorates every FictiveAspComment by prefixing "%&gt;" and suffixing "&lt;%"
        /// to its Name, as its neighbours require; non-marker nodes are descended into.
        /// </summary>
        void ProcessAspStatements(LanguageElement parent, NodeList nodes, bool insideAspNugget) {
            if (nodes == null)
                return;
            int count = nodes.Count;
            for (int i = 0; i < count; i++) {
                LanguageElement statement = nodes[i] as LanguageElement;
                if (statement != null) {
                    if (!(statement is FictiveAspComment)) {
                        ProcessAspStatements(statement, statement.Nodes, insideAspNugget);
                    }
                    else {
                        LanguageElement prev = i == 0 ? null : nodes[i - 1] as LanguageElement;
                        LanguageElement next = i == count - 1 ? null : nodes[i + 1] as LanguageElement;
                        var needOpen = NeedToOpenAspNugget(parent, statement, next, insideAspNugget);
                        bool needClose = NeedToCloseAspNugget(parent, prev);
                        if (needClose)
                            statement.Name = "%>" + statement.Name;
                        if (needOpen)
                            statement.Name = statement.Name + "<%";
                    }
                }

            }
        }
        /// <summary>
        /// Swaps each marked FictiveAspComment for a SnippetCodeStatement holding its decorated
        /// Name. Detail nodes go through ReplaceDetailNode, others through ReplaceNode.
        /// </summary>
        void ReplaceAspStatements(LanguageElement parent, NodeList nodes) {
            if (nodes == null)
                return;
            int count = nodes.Count;
            ArrayList array = nodes.ToArrayList(); //make a copy, we will be changing child list in the loop
            for (int i = 0; i < count; i++) {
                LanguageElement statement = array[i] as LanguageElement;
                if (statement == null || !(statement is FictiveAspComment)) {
                    ReplaceAspStatements(statement, statement.Nodes);
                    continue;
                }
                SnippetCodeStatement newStm = new SnippetCodeStatement(statement.Name, false, false);
                if (statement.IsDetailNode)
                    parent.ReplaceDetailNode(statement, newStm);
                else
                    parent.ReplaceNode(statement, newStm);
            }
        }
        /// <summary>
        /// The replaced span runs from the if start to the end of the else, its last child, or its
        /// trailing comment, whichever ends last. This way the text deleted matches what the
        /// snippets copied.
        /// </summary>
        SourceRange GetTargetRange(If target) {
            SourceRange result = target.Range;
            SourcePoint start = result.Start;
            Else elseTarget = target.ElseStatement as Else;
            if (elseTarget == null)
                return result;
            SourcePoint end = elseTarget.Range.End;
            LanguageElement lastTarget = elseTarget.LastChild;
            if ((lastTarget != null) && (lastTarget.Range.End > end))
                end = lastTarget.Range.End;
            CommentCollection comments = SourceModelUtils.GetComments(elseTarget);
            Comment lastComment = GetLastNodeComment(elseTarget, comments);
            if ((lastComment != null) && (lastComment.Range.End > end))
                end = lastComment.Range.End;
            return new SourceRange(start, end);
        }
        /// <summary>
        /// Any compiler directive lying wholly between the if start and the else end blocks the
        /// refactoring, since swapping branches would move code across it.
        /// </summary>
        bool BreaksCompilerDirectives(If activeIf) {
            if (activeIf == null)
                return false;
            Statement elseStatement = activeIf.ElseStatement;
            if (elseStatement == null)
                return false;
            SourceFile sourceFile = activeIf.FileNode;
            if (sourceFile == null)
                return false;
            SourceRange range = new SourceRange(activeIf.Range.Start, elseStatement.Range.End);
            foreach (CompilerDirective directive in sourceFile.CompilerDirectives) {
                if (range.Contains(directive.Range))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Scales integer offsets by _ScalingFactor, updates the caller's point and returns it.
        /// Example: factor 1.5, point (10,10), delta (2,4) gives (13,16).
        /// </summary>
        public PointF NewPoint(ref PointF point, int deltaX, int deltaY) {
            point = new PointF(point.X + deltaX * _ScalingFactor,
                                point.Y + deltaY * _ScalingFactor);
            return point;
        }
        public override bool LanguageSupported(string languageID) {
            return (languageID == "CSharp") ||
                    (languageID == "Basic") ||
                    (languageID == "C/C++") ||
                    (languageID == "JavaScript");
        }
        /// <summary>
        /// Every check must pass. The refactoring is refused in Razor views and embeddings, for
        /// ElseIf, with a selection, without a condition, when the if is not followed by an Else,
        /// inside one-line parents, or across directives.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context) {
            if (context == null)
                return false;
            bool isRazorView = DevExpress.CodeRush.Core.CodeRush.Language.IsRazorView;
            if (isRazorView || context.Element is AspCodeEmbedding)
                return false;
            var activeIf = context.CodeActive as If;
            if (activeIf == null)
                return false;
            if (activeIf is ElseIf)
                return false;
            if (context.Selection != null && context.Selection.Exists)
                return false;
            if (activeIf.Expression == null)
                return false;
            // The caret must be on the if line at or before the condition start, that is, on the
            // keyword.
            if (context.Caret.Line != activeIf.StartLine)
                return false;
            if (context.Caret.Offset > activeIf.Expression.StartOffset)
                return false;
            var elseStatement = activeIf.NextCodeSibling;
            if (!(elseStatement is Else))
                return false;
            If parentIf = activeIf.Parent as If;
            if (parentIf != null && parentIf.IsOneLine)
                return false;
            Else parentElse = activeIf.Parent as Else;
            if (parentElse != null && parentElse.IsOneLine)
                return false;
            if (BreaksCompilerDirectives(activeIf))
                return false;
            return true;
        }

        /// <summary>
        /// Does nothing when no If is active.
        /// </summary>
        protected override void Apply(RefactoringContext context) {
            If activeIf = this.ActiveIf;
            if (activeIf == null)
                return;
            SourceRange targetRange = GetTargetRange(activeIf);
            LanguageElement reverseIf = ReverseConditional(context, activeIf);
            string code = CodeRush.Language.GenerateElement(reverseIf);
            // The deleted span ends at the statement's last character, so a trailing line
            // terminator in the generated code would add a blank line.
            if (CodeRush.StrUtil.EndsWithLineTerminator(code))
                code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
            // The view position is saved before editing and restored after the caret moves, so the
            // scroll position is kept.
            ViewPosition position = context.View.GetPosition();
            TextDocument document = context.Document;
            document.DeleteText(targetRange);
            // InsertText returns the range of the new text, which is then used for formatting and
            // caret placement.
            targetRange = document.InsertText(targetRange.Start, code);
            context.Document.Format(targetRange, false);

            CodeRush.Caret.MoveTo(targetRange.Start);
            position.Restore();
        }
        /// <summary>
        /// Paints nothing unless an Else follows the active if.
        /// </summary>
        protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview) {
            wantPaintPreview = false;
            _ElsePreview = null;
            If activeIf = this.ActiveIf;
            if (activeIf == null)
                return;
            LanguageElement stmt = activeIf.NextCodeSibling;
            if (!(stmt is Else))
                return;
            wantPaintPreview = true;
            _ExpressionRange = SourceRange.Empty;
            if (activeIf != null && activeIf.Expression != null)
                _ExpressionRange = activeIf.Expression.Range;
            _ElsePreview = stmt as Else;

            If theIf = this.ActiveIf;
            if (theIf == null || theIf.Expression == null)
                return;
            Expression expression = InvertExpression(theIf.Expression);
            string expText = CodeRush.Language.GenerateElement(expression);
            // Shows the inverted condition text at the top of the original expression.
            ea.AddCodePreview(theIf.Expression.Range.Top, expText);
            if (_ElsePreview == null)
                return;
            // Marks the else as swapped and strikes through the old condition.
            ea.AddReverseArrows(_ElsePreview.Range.Start);
            ea.AddStrikethrough(_ExpressionRange);
        }
        public override string Caption { get { return UI.ReverseConditional.Name; } }
        public override string Description { get { return UI.ReverseConditional.Description; } }
        public override string Name { get { return UI.ReverseConditional.Name; } }
    }
}
