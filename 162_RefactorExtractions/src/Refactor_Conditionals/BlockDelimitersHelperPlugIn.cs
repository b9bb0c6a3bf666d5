/*
 * Registers two CodeRush refactorings: one removes the braces around a single statement or a Case
 * body, and the other wraps a statement or an expression-bodied lambda in braces. Each
 * availability handler first rejects unsupported languages and active selections. It then walks
 * the parsed element tree and refuses cases where the edit could change meaning, such as an
 * exposed variable, a label or an else-less if. The remove path deletes the closing brace before
 * the opening one and trims whitespace so nearby comments stay. The add path inserts the closing
 * text first, binds its range, then inserts the opener and formats the result.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Common;

namespace Refactor_Conditionals
{
    public class BlockDelimitersHelperPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Owns both refactoring providers, which are created with this container in
        /// InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveRedundantBlockDelimiters;
        private DevExpress.Refactor.Core.RefactoringProvider rpAddBlockDelimiters;

        #region UI text updater
        /// <summary>
        /// InitializeComponent must run first because it creates the providers whose text
        /// LoadUserInterfaceText then sets; swapping the calls would dereference null fields.
        /// </summary>
        public BlockDelimitersHelperPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Overwrites the literal descriptions, names and hints set in InitializeComponent with the
        /// strings from the UI resource classes, so the designer literals are only seen if this is
        /// skipped.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpRemoveRedundantBlockDelimiters.Description = DevExpress.Refactor.Core.UI.RemoveRedundantBlockDelimiters.Description;
            rpRemoveRedundantBlockDelimiters.DisplayName = DevExpress.Refactor.Core.UI.RemoveRedundantBlockDelimiters.Name;
            rpRemoveRedundantBlockDelimiters.ActionHintText = DevExpress.Refactor.Core.UI.RemoveRedundantBlockDelimiters.ActionHintText;
            rpAddBlockDelimiters.Description = DevExpress.Refactor.Core.UI.AddBlockDelimiters.Description;
            rpAddBlockDelimiters.DisplayName = DevExpress.Refactor.Core.UI.AddBlockDelimiters.Name;
            rpAddBlockDelimiters.ActionHintText = DevExpress.Refactor.Core.UI.AddBlockDelimiters.Name;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Creates both providers inside the container, sets their names and flags, and wires the
        /// CheckAvailability, Apply and LanguageSupported handlers; BeginInit and EndInit bracket
        /// the whole setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpRemoveRedundantBlockDelimiters = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpAddBlockDelimiters = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantBlockDelimiters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpAddBlockDelimiters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveRedundantBlockDelimiters
            // 
            this.rpRemoveRedundantBlockDelimiters.ActionHintText = "$Remove Block Delimiters";
            this.rpRemoveRedundantBlockDelimiters.AutoActivate = true;
            this.rpRemoveRedundantBlockDelimiters.AutoUndo = true;
            this.rpRemoveRedundantBlockDelimiters.Description = "$Removes these extra block delimiters.";
            this.rpRemoveRedundantBlockDelimiters.ProviderName = "Remove Redundant Block Delimiters";
            this.rpRemoveRedundantBlockDelimiters.Register = true;
            this.rpRemoveRedundantBlockDelimiters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveRedundantBlockDelimiters_CheckAvailability);
            this.rpRemoveRedundantBlockDelimiters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveRedundantBlockDelimiters_Apply);
            this.rpRemoveRedundantBlockDelimiters.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRemoveRedundantBlockDelimiters_LanguageSupported);
            // 
            // rpAddBlockDelimiters
            // 
            this.rpAddBlockDelimiters.ActionHintText = "$Add Block Delimiters";
            this.rpAddBlockDelimiters.AutoActivate = true;
            this.rpAddBlockDelimiters.AutoUndo = true;
            this.rpAddBlockDelimiters.Description = "$Embeds this statement inside block delimiters (e.g., \"{\" & \"}\" in C#).";
            this.rpAddBlockDelimiters.ProviderName = "Add Block Delimiters";
            this.rpAddBlockDelimiters.Register = true;
            this.rpAddBlockDelimiters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddBlockDelimiters_CheckAvailability);
            this.rpAddBlockDelimiters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddBlockDelimiters_Apply);
            this.rpAddBlockDelimiters.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpAddBlockDelimiters_LanguageSupported);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantBlockDelimiters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpAddBlockDelimiters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        #region PlugIn Members

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Handled starts false, so the language counts as supported only when the product manager
        /// allows this provider for it and IsLanguageSupported also accepts its ID.
        /// </summary>
        void rpRemoveRedundantBlockDelimiters_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = false;
            if (!ProductManager.IsLanguageSupported(rpRemoveRedundantBlockDelimiters.ProviderName, ea.LanguageID))
                return;
            ea.Handled = IsLanguageSupported(ea.LanguageID);
        }

        /// <summary>
        /// Availability defaults to NotAvailable and is raised only when the active language is
        /// supported and TestAvailabilityForRemoveDelimiters passes.
        /// </summary>
        private void rpRemoveRedundantBlockDelimiters_CheckAvailability(object sender, CheckAvailabilityEventArgs e)
        {
            e.Availability = RefactoringAvailability.NotAvailable;
            if (!IsLanguageSupported(CodeRush.Language.Active))
                return;
            if (TestAvailabilityForRemoveDelimiters(e))
                e.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// Counts only direct Comment nodes, not nested ones; a null element yields 0.
        /// </summary>
        int CountChildrenComments(LanguageElement element)
        {
            int value = 0;
            if (element == null)
                return value;

            for (int i = 0; i < element.NodeCount; i++)
            {
                if (element.Nodes[i] is Comment)
                    value++;
            }
            return value;
        }

        /// <summary>
        /// Detects the dangling-else case. Node must be an if without an else, and target is either
        /// an if with an else or sits inside an if whose else body has no braces. True means
        /// removing the braces around node could let that else pair with the wrong if, so the
        /// braces are needed.
        /// </summary>
        bool IsNestedConditional(LanguageElement node, LanguageElement target)
        {
            if(!(node is If))
                return false;

            If parent = node as If;
            if(parent.HasElseStatement)
                return false;

            if (target is If)
            {
                if (((If)target).HasElseStatement)
                    return true;
            }
            else
            {
                If nested = target.GetParent(LanguageElementType.If) as If;

                if(nested != null)
                    if (nested.HasElseStatement)
                        if (!nested.HasDelimitedBlock)
                            return true;
            }
            return false;
        }

        /// <summary>
        /// Searches node and its descendants depth-first for any if that IsNestedConditional flags
        /// against target. A descendant with its own braces ends the search on that branch, because
        /// those braces already keep its if and else paired.
        /// </summary>
        bool HasNestedConditional(LanguageElement node, LanguageElement target)
        {
            if (node == null)
                return false;

            if (IsNestedConditional(node, target))
                return true;

            if (node is DelimiterCapableBlock && ((DelimiterCapableBlock)node).HasDelimitedBlock)
            {
                return false;
            }

            int count = node.NodeCount;
            for (int i = 0; i < count; i++)
            {
                LanguageElement child = node.Nodes[i] as LanguageElement;
                if (HasNestedConditional(child, target))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Decides whether a block's braces can go without changing meaning. Case bodies and blocks
        /// directly under a Case qualify at once. Otherwise no direct child may be a variable
        /// declaration, since dropping braces would widen its scope, nor a label, nor the root of
        /// an else-less if that could capture an else. Example: an if whose braced body is a single
        /// call returns true.
        /// </summary>
        bool TestChildrenCodeElements(LanguageElement target)
        {
            int childrenCodeCount = CodeRush.Source.StatementCount(target);
            int childrenCommentCount = CountChildrenComments(target);
            if (target is Block && target.Parent is Case)
            {
                return true;  // Always remove block Delimeters from Case statements
            }
            if (target is Case)
                return true;

            // A non-Block target must hold exactly one statement, while a Block target skips this
            // count and goes straight to the child checks.
            if ((childrenCodeCount != 1) && !(target is Block))
                return false;

            int childCount = target.NodeCount;
            for (int i = 0; i < childCount; i++)
            {
                LanguageElement child = target.Nodes[i] as LanguageElement;
                if (child != null)
                {
                    if ((child is InitializedVariable) || (child is Variable))
                        return false;
                    if (child is Label)
                        return false;
                    if (HasNestedConditional(child, target))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Requires no selection and an element under the caret that is either a single-statement
        /// parent whose body is a braced block, or a bare Block. The caret must sit on the opening
        /// or closing brace, which is tested last.
        /// </summary>
        bool TestAvailabilityForRemoveDelimiters(CheckAvailabilityEventArgs ea)
        {
            if (ea.SelectionExists)
                return false;
            // Typing target as the base DelimiterCapableBlock lets the bare-Block fallback below
            // reuse the same variable.
            DelimiterCapableBlock target = ea.CodeActive as ParentToSingleStatement;
            if (target != null)
            {
                ParentToSingleStatement delimiterCapableBlock = (ParentToSingleStatement)target;
                if (!delimiterCapableBlock.HasBlock || !delimiterCapableBlock.HasDelimitedBlock)
                    return false;
            }
            else
            {
                target = ea.CodeActive as Block;
            }
            if (target == null)
                return false;
            // In a Razor view, a block whose parent is a method named FictiveMethod is refused.
            if (target.Parent != null
                && CodeRush.Language.IsRazorView
                && (target.Parent is Method) && (target.Parent.Name == "FictiveMethod"))
                return false;
            if (!TestChildrenCodeElements(target))
                return false;

            if (!target.BlockStart.Contains(ea.Caret))
                if (!target.BlockEnd.Contains(ea.Caret))
                    return false;
            return true;
        }


        /// <summary>
        /// Serves the add refactoring, with each condition explained inline. Ending with
        /// TestChildrenCodeElements on the parent means braces are only offered where removing them
        /// again would also be allowed.
        /// </summary>
        bool CanAddDelimitersInsideDelimiterCapableBlock(CheckAvailabilityEventArgs ea)
        {
            // If the element's statement node (the element itself where it is a statement) is a
            // variable or a statement...
            LanguageElement target = ea.CodeActive is IStatement ? ea.CodeActive : ea.CodeActive.GetParentStatementOrVariable();
            if (target == null)
                return false;
            if (target.IsDetailNode)
                return false;
            // ...and it starts at the caret
            if (target.Range.Start != ea.Caret)
                return false;
            // ...and it is not already a block...
            if (target is Block)
                return false;
            // ...and its parent is a ParentToSingleStatement or Case statement
            DelimiterCapableBlock parent = target.Parent as DelimiterCapableBlock;
            if (parent == null)
                return false;
            if (!((parent is ParentToSingleStatement) || (parent is Case)))
                return false;
            // ...and the parent is not already a block
            if (parent.HasDelimitedBlock)
                return false;
            // ...and the parent is not a combined block (e.g., if with an else)
            if (parent is ParentToSingleStatement && ((ParentToSingleStatement)parent).HasBlock)
                return false;
            // ...and any existing delimiters would not be redundant
            if (!TestChildrenCodeElements(parent))
                return false;

            return true;
        }

        /// <summary>
        /// Handles an expression-bodied lambda. Its first child must exist and not be a Statement,
        /// so the body is still an expression, and the caret must be exactly at that child's start
        /// or end.
        /// </summary>
        bool CanAddDelimitersInsideLambda(CheckAvailabilityEventArgs ea)
        {
            IAnonymousMethodExpression target = ea.CodeActive.GetParentAnonymousExpression();
            LambdaExpression lambda = target as LambdaExpression;
            if (lambda == null)
                return false;
            LanguageElement child = ((LanguageElement)lambda).FirstChild;
            if (child == null)
                return false;
            if (child is Statement)
                return false;
            return child.Range.Start == ea.Caret || child.Range.End == ea.Caret;
        }

        /// <summary>
        /// Rejects a null element, an element that completes a previous one, and any active
        /// selection. It then tries the statement case before the lambda case, and either one
        /// passing makes the refactoring available.
        /// </summary>
        bool TestAvailabilityForAddDelimiters(CheckAvailabilityEventArgs ea)
        {
            LanguageElement target = ea.CodeActive;
            if (target == null)
                return false;
            if (target.CompletesPrevious)
                return false;
            if (ea.TextView.Selection.Exists)
                return false;
            if (CanAddDelimitersInsideDelimiterCapableBlock(ea))
                return true;
            return CanAddDelimitersInsideLambda(ea);
        }

        /// <summary>
        /// Both outs start empty, so a null document yields two empty strings. The library call
        /// gives two strings around a point; the start point keeps only the first and the end point
        /// keeps only the second, so leftText comes from the start and rightText from the end.
        /// </summary>
        void GetSurroundingText(TextDocument document, SourceRange range, out string leftText, out string rightText)
        {
            leftText = "";
            rightText = "";

            if (document == null)
                return;
            string leftStatus;
            document.GetSurroundingText(range.Start, out leftText, out leftStatus);

            string rightStatus;
            document.GetSurroundingText(range.End, out rightStatus, out rightText);
        }

        /// <summary>
        /// True when the text on both sides of the range is whitespace only, meaning a brace stands
        /// alone on its line. A null document or SourceRange.Empty gives false, so the callers fall
        /// back to deleting just the brace characters.
        /// </summary>
        bool IsOnWholeLines(TextDocument document, SourceRange range)
        {
            if (document == null)
                return false;

            if (range == SourceRange.Empty)
                return false;

            string leftText = string.Empty;
            string rightText = string.Empty;

            GetSurroundingText(document, range, out leftText, out rightText);

            return ((leftText.Trim() == string.Empty) && (rightText.Trim() == string.Empty));
        }
        /// <summary>
        /// Returns the first direct child, in node order, whose whole range lies within range; it
        /// returns null when none does or when target is null.
        /// </summary>
        LanguageElement GetFirstBlockNode(LanguageElement target, SourceRange range)
        {
            if (target == null)
                return null;
            NodeList nodes = target.Nodes;
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = target.Nodes[i] as LanguageElement;
                if (range.Contains(node.Range))
                    return node;
            }
            return null;
        }


        /// <summary>
        /// Counts whitespace from the start up to the first other character: "  x" gives 2, a null
        /// or empty line gives 0, and an all-whitespace line gives its full length.
        /// </summary>
        int GetLeadingWhiteSpace(string line)
        {
            if ((line == null) || (line.Length == 0))
                return 0;

            int length = line.Length;
            int whitespaceCount = 0;
            for (int i = 0; i < length; i++)
            {
                if (!char.IsWhiteSpace(line[i]))
                    break;
                whitespaceCount++;
            }
            return whitespaceCount;
        }

        /// <summary>
        /// Strips one trailing line terminator first so the newline is not counted, then counts
        /// whitespace back from the end; "x  " followed by a newline gives 2.
        /// </summary>
        int GetTrailingWhiteSpace(string line)
        {
            if ((line == null) || (line.Length == 0))
                return 0;

            if (CodeRush.StrUtil.EndsWithLineTerminator(line))
                line = CodeRush.StrUtil.RemoveLastLineTerminator(line);

            int length = line.Length;
            int whitespaceCount = 0;
            for (int i = length - 1; i >= 0; i--)
            {
                if (!char.IsWhiteSpace(line[i]))
                    break;
                whitespaceCount++;
            }
            return whitespaceCount;
        }

        /// <summary>
        /// Moves start to just past the last non-blank line of the text between start and end, so a
        /// deletion from the result to a closing brace keeps trailing text such as a comment after
        /// the last statement. Lines are scanned from the bottom, and if all are blank, start is
        /// unchanged. The column is the line length minus trailing whitespace plus one, shifted by
        /// start.Offset on start's own line because that text begins mid-line.
        /// </summary>
        SourcePoint CorrectStartPoint(TextDocument document, SourcePoint start, SourcePoint end)
        {
            if (document == null)
                return start;
            string text = document.GetText(start, end);
            if ((text == null) || (text.Length == 0))
                return start;

            int lineCount = CodeRush.StrUtil.CountLines(text);

            int count = 0;
            for (int i = lineCount; i >= 1; i--)
            {
                count++;
                string currentLine = CodeRush.StrUtil.GetLineText(text, i);
                if (CodeRush.StrUtil.EndsWithLineTerminator(currentLine))
                    currentLine = CodeRush.StrUtil.RemoveLastLineTerminator(currentLine);
                if (currentLine.Trim().Length != 0)
                {
                    int whitespaceCount = currentLine.Length - GetTrailingWhiteSpace(currentLine) + 1;
                    if (whitespaceCount == 0)
                        whitespaceCount = 1;
                    // Count is how many lines up from the bottom the hit is. With a top line "  //
                    // c" and a blank bottom line, count is 2, lineNo is end.Line - 1, the column
                    // is 6 + 1 = 7, and on start's line it becomes start.Offset + 7.
                    int lineNo = end.Line - (count - 1);
                    if (lineNo == start.Line)
                        whitespaceCount = start.Offset + whitespaceCount;
                    start = new SourcePoint(lineNo, whitespaceCount);
                    break;
                }
            }
            return start;
        }
        /// <summary>
        /// Counterpart for opening braces. It scans the text between start and end from the top and
        /// moves end to the first non-blank line, at a column equal to that line's leading
        /// whitespace count (at least 1), so a deletion stops before a comment that precedes the
        /// first statement. If all lines are blank, end is unchanged; a null document returns
        /// start.
        /// </summary>
        SourcePoint CorrectEndPoint(TextDocument document, SourcePoint start, SourcePoint end)
        {
            if (document == null)
                return start;
            string text = document.GetText(start, end);
            if ((text == null) || (text.Length == 0))
                return end;
            int lineCount = CodeRush.StrUtil.CountLines(text);

            int count = 0;
            for (int i = 1; i <= lineCount; i++)
            {
                count++;
                string currentLine = CodeRush.StrUtil.GetLineText(text, i);
                if (currentLine.Trim().Length != 0)
                {
                    int whitespaceCount = GetLeadingWhiteSpace(currentLine);
                    if (whitespaceCount == 0)
                        whitespaceCount = 1;
                    // Text made of a blank line and then "    // c" hits on the second line: count
                    // is 2, lineNo is start.Line + 1, and the column is 4.
                    int lineNo = start.Line + (count - 1);
                    end = new SourcePoint(lineNo, whitespaceCount);
                    break;
                }
            }
            return end;
        }

        /// <summary>
        /// When the opening brace has its own line, this deletes from the brace up to the first
        /// child between the braces, or else the block's first child. CorrectEndPoint trims that
        /// end point, so the line break after the brace goes too. A brace that shares its line
        /// loses only its own characters.
        /// </summary>
        void RemoveStartDelimiter(TextDocument document, DelimiterCapableBlock target, SourceRange start, SourceRange end)
        {
            if ((document == null) || (target == null))
                return;

            SourceRange startDelimiterRange = start;
            SourceRange endDelimiterRange = end;

            if (IsOnWholeLines(document, startDelimiterRange))
            {
                SourcePoint startPoint = startDelimiterRange.Start;
                SourcePoint endPoint = startDelimiterRange.End;

                LanguageElement node = GetFirstBlockNode(target, new SourceRange(startDelimiterRange.End, endDelimiterRange.Start));
                if (node == null)
                {
                    if (target.NodeCount > 0)
                        node = target.Nodes[0] as LanguageElement;
                }
                if (node != null)
                {
                    SourcePoint testPoint = node.Range.Start;
                    if (!testPoint.IsEmpty)
                        endPoint = testPoint;
                }
                endPoint = CorrectEndPoint(document, startDelimiterRange.End, endPoint);

                string replacement = string.Empty;
                // For an else whose body starts with an if, deletion begins four characters after
                // the else element's start, just past the keyword, and one space is put back so
                // the two lines join as else if.
                if (target is Else && node is If)
                {
                    startPoint = new SourcePoint(target.StartLine, target.StartOffset + 4);
                    replacement = " ";
                }

                document.SetText(startPoint, endPoint, replacement);
            }
            else
                document.SetText(startDelimiterRange, string.Empty);
        }

        /// <summary>
        /// Mirror of RemoveStartDelimiter for the closing brace. On its own line, deletion runs
        /// from the end of the block's last child, moved by CorrectStartPoint past any trailing
        /// non-blank text, through the brace; otherwise only the brace characters go.
        /// </summary>
        void RemoveEndDelimiter(TextDocument document, DelimiterCapableBlock target, SourceRange start, SourceRange end)
        {
            if ((document == null) || (target == null))
                return;

            SourceRange endDelimiterRange = end;

            if (IsOnWholeLines(document, endDelimiterRange))
            {
                SourcePoint startPoint = endDelimiterRange.Start;
                SourcePoint endPoint = endDelimiterRange.End;
                LanguageElement lastChild = target.LastChild;
                if (lastChild != null)
                {
                    SourcePoint testPoint = lastChild.Range.End;
                    if (!testPoint.IsEmpty)
                        startPoint = testPoint;
                }
                startPoint = CorrectStartPoint(document, startPoint, endDelimiterRange.Start);
                document.SetText(startPoint, endPoint, string.Empty);
            }
            else
                document.SetText(endDelimiterRange, string.Empty);
        }

        /// <summary>
        /// Reformats from the block's start to the end of a following else when there is one, so
        /// the else lines up with the unbraced body. Otherwise it formats to the block's last
        /// child, and it does nothing when that child is missing.
        /// </summary>
        void FormatCode(TextDocument document, LanguageElement target)
        {
            if ((document == null) || (target == null))
                return;

            LanguageElement nextStatement = target.NextCodeSibling; // This includes variables and statements
            if (nextStatement == null || nextStatement.ElementType != LanguageElementType.Else)
            {
                nextStatement = target.LastChild;
                if (nextStatement == null)
                    return;
            }
            SourceRange docRange = new SourceRange(target.Range.Start, nextStatement.Range.End);
            document.Format(docRange);
        }

        /// <summary>
        /// Null arguments throw rather than being ignored, and the caret target is bound to the
        /// code so it follows the edits below.
        /// </summary>
        void RemoveDelimiters(TextDocument document, DelimiterCapableBlock target)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (target == null)
                throw new ArgumentNullException("target");

            // The caret goes to the first child's start when that range is non-empty; otherwise it
            // keeps the current caret position.
            SourcePoint cursorPoint = document.ActiveView.Caret.SourcePoint;
            LanguageElement child = target.FirstChild;
            if (child != null)
                if (!child.Range.IsEmpty)
                    cursorPoint = child.Range.Start;
            cursorPoint.BindToCode(document);
            try
            {
                SourceRange startDelimiterRange = target.BlockStart;
                SourceRange endDelimiterRange = target.BlockEnd;

                // The closing brace goes first because it lies later in the document. Editing
                // there leaves the earlier opening-brace range valid, while the reverse order
                // would shift it.
                RemoveEndDelimiter(document, target, startDelimiterRange, endDelimiterRange);
                RemoveStartDelimiter(document, target, startDelimiterRange, endDelimiterRange);
                CodeRush.Caret.MoveTo(cursorPoint);
                FormatCode(document, target);
            }
            finally
            {
                // Bindings are released even if an edit throws.
                cursorPoint.RemoveAllBindings();
            }
        }

        /// <summary>
        /// Does nothing when the element under the caret is not delimiter-capable.
        /// </summary>
        void rpRemoveRedundantBlockDelimiters_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            DelimiterCapableBlock target = ea.CodeActive as DelimiterCapableBlock;
            if (target == null)
                return;
            RemoveDelimiters(ea.TextDocument, target);
        }

        /// <summary>
        /// Same rule as the remove provider's handler, checked against this provider's name.
        /// </summary>
        void rpAddBlockDelimiters_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = false;
            if (!ProductManager.IsLanguageSupported(rpAddBlockDelimiters.ProviderName, ea.LanguageID))
                return;
            ea.Handled = IsLanguageSupported(ea.LanguageID);
        }

        /// <summary>
        /// Mirrors the remove handler, using TestAvailabilityForAddDelimiters instead.
        /// </summary>
        private void rpAddBlockDelimiters_CheckAvailability(object sender, CheckAvailabilityEventArgs e)
        {
            e.Availability = RefactoringAvailability.NotAvailable;

            if (!IsLanguageSupported(CodeRush.Language.Active))
                return;

            if (TestAvailabilityForAddDelimiters(e))
                e.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// True only when lambda inference yields a return type that is not void. A null lambda, a
        /// failed inference or a missing return type each give false, so no return keyword is added
        /// when the type is unknown.
        /// </summary>
        bool NeedToAddReturnStatementForLambdaBlockDelimiters(ILambdaExpression lambda)
        {
            if (lambda == null)
                return false;
            LambdaInferenceResult result = new LambdaExpressionInference().Resolve(lambda);
            if (result == null)
                return false;
            if (result.LambdaReturnType == null)
                return false;
            if (ElementFilters.IsVoidTypeRef(result.LambdaReturnType))
                return false;
            return true;
        }

        /// <summary>
        /// Wraps everything from target's first child to its last child in braces. A lambda always
        /// gets a semicolon before the closer, and also "return " after the opener when it returns
        /// a value, so x =&gt; x * 2 becomes x =&gt; {, return x * 2;, } on three lines before
        /// formatting.
        /// </summary>
        private void AddBlockDelimiters(TextDocument document, LanguageElement target)
        {
            if (document == null)
                throw new System.ArgumentNullException("document");
            if (target == null)
                throw new System.ArgumentNullException("target");
            string opener = "{";
            string closer = "}";

            string startString = string.Format("{0}\r\n",opener);
            string endString = string.Format("\r\n{0}",closer);
            if ((startString == string.Empty) || (endString == string.Empty))
                return;

            ILambdaExpression lambda = target as ILambdaExpression;
            if (lambda != null)
            {
                if (NeedToAddReturnStatementForLambdaBlockDelimiters(lambda))
                    startString = string.Format("{0}\r\nreturn ",opener);
                endString = string.Format(";\r\n{0}",closer);
            }

            
            LanguageElement first = target.FirstChild;
            LanguageElement last = target.LastChild;

            // A comment that directly follows target and is attached to it is pulled inside the
            // braces by placing the closer after it.
            Comment childComment = target.NextSibling as Comment;
            if (childComment != null)
                if (childComment.TargetNode == target)
                    last = childComment;

            // The closer is inserted first, at the later position, so the opener's insertion point
            // stays valid. The returned range is then bound so it moves when the opener adds text
            // ahead of it.
            SourceRange sourceRange = document.InsertText(last.Range.End, endString);
            try
            {
                sourceRange.BindToCode(document);
                document.InsertText(first.Range.Start, startString);
                // The range made visible and formatted runs from target's start to the tracked end
                // of the inserted closer.
                SourceRange wholeRange = new SourceRange(target.Range.Start, sourceRange.End);
                document.ActiveView.MakeVisible(wholeRange);
                document.Format(wholeRange);
            }
            finally
            {
                sourceRange.RemoveAllBindings();
            }
        }

        /// <summary>
        /// Chooses what to wrap: an enclosing lambda whose body is an expression, or else the
        /// delimiter-capable parent of the statement or variable under the caret. Any missing link
        /// ends the call without edits.
        /// </summary>
        private void rpAddBlockDelimiters_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            LanguageElement active = ea.CodeActive;
            if (active == null)
                return;

            // An expression-bodied lambda around the caret takes priority over the enclosing statement.
            LambdaExpression lambda = active.GetParentAnonymousExpression() as LambdaExpression;
            if (lambda != null && lambda.Expression != null)
            {
                AddBlockDelimiters(ea.TextDocument, lambda);
                return;
            }

            LanguageElement target = active is IStatement ? active : active.GetParentStatementOrVariable();
            if (target == null)
                return;

            DelimiterCapableBlock parent = target.Parent as DelimiterCapableBlock;
            if (parent == null)
                return;

            AddBlockDelimiters(ea.TextDocument, parent);
        }

        /// <summary>
        /// Only the exact IDs CSharp, C/C++ and JavaScript are accepted, compared with ordinal,
        /// case-sensitive string equality.
        /// </summary>
        bool IsLanguageSupported(string languageID)
        {
            return languageID == "CSharp" || languageID == "C/C++" || languageID == "JavaScript";
        }
        #endregion

    }
}
