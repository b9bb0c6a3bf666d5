/*
 * Intercepts a plain Enter keypress in the code editor and replaces it with a smarter action when
 * the caret sits just before closing characters such as ), ], ; or >. The key handler checks the
 * Enabled option, editor focus, smart tag sessions, SmartEnterIsOK and feature availability before
 * doing anything. It then picks one of three paths: MoveCaretInBlock moves into a braced body,
 * MoveCaretToNode jumps to the single child of a brace-less statement, and AddLine terminates the
 * line and opens a new indented one. The key is eaten only after one of these has run, and the
 * AddLineAfter action calls AddLine directly. Options load lazily on first read and reload
 * whenever the OptSmartEnter page changes.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_SmartEnter
{
    public class SmartEnterPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Line break inserted by AddLine, used whatever line-ending style the document has.
        /// </summary>
        const string CRLF = "\r\n";
        /// <summary>
        /// Action wired to AddLine in InitializeComponent.
        /// </summary>
        DevExpress.CodeRush.Core.Action actAddLineAfter;
        IContainer components;
        /// <summary>
        /// Cached settings; null until Options is first read or the options page changes.
        /// </summary>
        SmartEnterOptions _Options;

        public SmartEnterPlugIn()
        {
            // Event subscriptions happen here, so the key and options handlers are live from
            // construction.
            InitializeComponent();
        }

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new Container();
            this.actAddLineAfter = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actAddLineAfter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // actAddLineAfter
            //
            this.actAddLineAfter.ActionName = "AddLineAfter";
            this.actAddLineAfter.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actAddLineAfter.Description = "Adds a new line after this line.";
            this.actAddLineAfter.ImageBackColor = System.Drawing.Color.Empty;
            this.actAddLineAfter.ToolbarItem.ButtonIsPressed = false;
            this.actAddLineAfter.ToolbarItem.Image = null;
            this.actAddLineAfter.Execute += new CommandExecuteEventHandler(this.actAddLineAfter_Execute);

            OptionsChanged += new OptionsChangedEventHandler(SmartEnterPlugIn_OptionsChanged);
            KeyPressed += new KeyPressedEventHandler(SmartEnterPlugIn_KeyPressed);
            ((System.ComponentModel.ISupportInitialize)(this.actAddLineAfter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        // Helper methods:
        bool ActiveElementHasBlock()
        {
            // Returns true only when the caret is outside the body of a brace-delimited block.
            // MoveCaretInBlock then moves the caret into that body.
            DelimiterCapableBlock delimiterCapableBlock = GetActiveDelimierCapableBlock();
            if (delimiterCapableBlock == null)
                return false;
            SourcePoint caretLocation = CodeRush.Caret.SourcePoint;
            // A caret inside the body gets false here, so the key handler falls through to the
            // single-node test and then to AddLine.
            if (delimiterCapableBlock.BlockCodeRange.Contains(caretLocation))
                return false; // Handle pressing Enter within a block of code. Just add a new line.

            // Logic to run only if a block does NOT contain the caret.
            int startLine = delimiterCapableBlock.StartLine;
            // Line of the opening delimiter, compared with the element's own start line below.
            int blockStartLine = delimiterCapableBlock.BlockStart.Start.Line;

            if ((startLine != blockStartLine) && ((startLine + 1 != blockStartLine) && (startLine + 2 != blockStartLine)) && (delimiterCapableBlock is Method))
            {
                // if the block "starts" more than 2 lines above the block's body just assume it is like
                //
                //  var x = someFunc(
                //  a,b)
                //  {
                //  }
                //
                // we want manual formatting.
                return false;
            }
            // Only brace blocks qualify, so other delimiter types return false.
            return delimiterCapableBlock.HasDelimitedBlock && (delimiterCapableBlock.BlockType == DelimiterBlockType.Brace);
        }
        /// <summary>
        /// True for a statement such as an if with exactly one unbraced child, when the caret is
        /// outside its code range; the key handler then calls MoveCaretToNode.
        /// </summary>
        bool ActiveElementHasSingleNode()
        {
            DelimiterCapableBlock delimiterCapableBlock = GetActiveDelimierCapableBlock();
            if (delimiterCapableBlock == null)
                return false;
            SourcePoint caretLocation = CodeRush.Caret.SourcePoint;
            if (delimiterCapableBlock.BlockCodeRange.Contains(caretLocation))
                return false; // Handle pressing Enter within a block of code (Go through AddLine)... 
            else
                return !delimiterCapableBlock.HasDelimitedBlock               // And if there is no block at all with a single item in it....
                    && (delimiterCapableBlock.NodeCount == 1);
        }
        /// <summary>
        /// Captures the current line before moving to its end, then inserts either the terminator
        /// or extra indentation, followed by a line break and the copied leading whitespace.
        /// </summary>
        void AddLine()
        {
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            if (textDocument == null)
                return;
            // The line is read before Edit.LineEnd; moving the caret does not change the text, so
            // the same string drives every test below.
            string textLine = textDocument.GetLine(CodeRush.Caret.Line);
            string leadingWhiteSpace = CodeRush.StrUtil.GetLeadingWhiteSpace(textLine);
            CodeRush.Command.Execute("Edit.LineEnd");
            string termination = string.Empty;

            // Terminator and extra tab are exclusive: a line that gets ";" never gets the indent
            // bump.
            if (LineNeedsTermination(textLine))
                termination = CodeRush.Language.StatementTerminator;
            else
            {
                string firstToken = GetFirstToken(textLine);
                // Example: a line "    if (a)" yields a new line with four spaces plus a tab,
                // indented under the if.
                if (TokenStartsParentedStatement(firstToken))
                    leadingWhiteSpace += "\t";
            }

            // May replace the indentation just computed, including any tab added above.
            CheckCaretAtSingleNodeOfParenthingStatement(ref leadingWhiteSpace);
            // Example: "    Foo(x)" in C# becomes "    Foo(x);", then a new line starting with
            // four spaces.
            CodeRush.Caret.Insert(termination + CRLF + leadingWhiteSpace);

            textDocument.ActiveView.MakeVisible(CodeRush.Caret.SourcePoint);
        }

        /// <summary>
        /// When the caret is inside the code range of a brace-less statement with exactly one node,
        /// the indentation resets to that of the statement's first line. The next line then lines
        /// up with the parent rather than its child.
        /// </summary>
        void CheckCaretAtSingleNodeOfParenthingStatement(ref string leadingWhiteSpace)
        {
            DelimiterCapableBlock block = GetActiveDelimierCapableBlock();
            if (block == null)
                return;
            SourcePoint caretPoint = CodeRush.Caret.SourcePoint;
            if (!block.BlockCodeRange.Contains(caretPoint))
                return;
            if (block.HasDelimitedBlock ||block.NodeCount != 1)
                return;
            var textDocument = CodeRush.Documents.ActiveTextDocument;
            if (textDocument == null)
                return;
            string textLine = textDocument.GetLine(block.Range.Start.Line);
            leadingWhiteSpace = CodeRush.StrUtil.GetLeadingWhiteSpace(textLine);
        }

        /// <summary>
        /// Any letter or digit right of the caret makes SmartEnterIsOK refuse, leaving Enter to
        /// split the line normally.
        /// </summary>
        bool ContainsLettersOrNumbers(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsLetterOrDigit(text, i))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false while any popup, picker, menu or linked-identifier session is active, so
        /// those UIs keep their own Enter handling.
        /// </summary>
        bool EditorHasFocus()
        {
            if (CodeRush.Intellassist.Active)
                return false;
            if (CodeRush.IDE.IsMenuActive)
                return false;
            if (CodeRush.Windows.IsIntellisenseActive)
                return false;
            if ((CodeRush.Refactoring.IsActive)
                || (CodeRush.Refactoring.PickerIsActive))
                return false;
            if (CodeRush.Refactoring.IsMenuActive)
                return false;
            if (CodeRush.IDE.IsMenuActive)
                return false;
            if (CodeRush.LinkedIdentifiers.Active)
                return false;
            return CodeRush.Editor.HasFocus;
        }
        /// <summary>
        /// Inside a constructor initializer such as ": base(x)", the constructor itself is
        /// returned. Otherwise the nearest parenting statement is returned, or null if that is not
        /// a DelimiterCapableBlock.
        /// </summary>
        DelimiterCapableBlock GetActiveDelimierCapableBlock()
        {
            LanguageElement activeElement = CodeRush.Source.Active;
            if (activeElement == null)
                return null;

            ConstructorInitializer init = activeElement.GetParent(LanguageElementType.ConstructorInitializer) as ConstructorInitializer;
            if (init != null)
                return init.Parent as DelimiterCapableBlock;

            return activeElement.GetParentParentingStatement() as DelimiterCapableBlock;
        }
        /// <summary>
        /// Returns the start of the first real child, or, for an empty body, the insertion point
        /// from GetDestinationPointInEmptyBlock. SourcePoint.Empty means no suitable spot.
        /// </summary>
        SourcePoint GetDestinationPoint(DelimiterCapableBlock block)
        {
            if (block == null)
                return SourcePoint.Empty;

            // Case #1
            // Statement with children: return first child starting position
            if (block.NodeCount > 0)
            {
                // A body holding only a constructor initializer counts as empty and drops to case
                // #2.
                if (block.NodeCount != 1 || !(block.Nodes[0] is ConstructorInitializer))
                {
                    LanguageElement firstChild = block.Nodes[0] as LanguageElement;
                    // The initializer is skipped so the caret lands on the first statement of the
                    // body.
                    if (firstChild is ConstructorInitializer && (block.NodeCount > 1))
                        firstChild = block.Nodes[1] as LanguageElement;
                    return firstChild.Range.Start;
                }
            }

            // Case #2
            // Statement without children: 
            // return starting position for a new first child
            return GetDestinationPointInEmptyBlock(block);
        }
        SourcePoint GetDestinationPointInEmptyBlock(DelimiterCapableBlock block)
        {
            if (block == null)
                return SourcePoint.Empty;

            // Both points are the starts of the delimiters, so offsets are measured from the brace
            // characters.
            SourcePoint openBrace = block.BlockStart.Start;
            SourcePoint closeBrace = block.BlockEnd.Start;
            // If braces are on the same line...
            if (openBrace.Line == closeBrace.Line)
            {
                // ...return insertion point for first node on current line.
                return new SourcePoint(openBrace.Line, openBrace.Offset + 1);
            }
            else if (openBrace.Line == closeBrace.Line - 1)
            {
                // Braces on adjacent lines still put the caret right after the open brace, on its
                // own line.
                return new SourcePoint(openBrace.Line, openBrace.Offset + 1);
            }
            // Check for existing empty whitespace-filled line
            else if (closeBrace.Line > openBrace.Line + 1)
            {
                // Only the single line directly below the open brace is examined.
                int sweepLine = openBrace.Line + 1;

                var textDocument = CodeRush.Documents.ActiveTextDocument;
                if (textDocument == null)
                    return SourcePoint.Empty;
                string textLine = textDocument.GetLine(sweepLine);
                // Line contains whitespace only?
                if ((textLine.Length > 0) && (textLine.Trim().Length == 0))
                {
                    // Position within the line
                    return new SourcePoint(sweepLine, textLine.Length + 1);
                }
                // Else, if line is blank...
                else if (textLine.Length == 0)
                {
                    // Example: a block starting at tab column 5 with a tab size of 4 puts the
                    // caret at column 9 on the empty line. A line holding code falls through to
                    // Empty, and the caller then uses AddLine.
                    return new SourcePoint(sweepLine, textDocument.OffsetToTabColumn(block.Range.Start.Line, block.Range.Start.Offset) + textDocument.TabSize);
                }
            }

            // Else return empty to let calling method deal with it.
            return SourcePoint.Empty;
        }
        /// <summary>
        /// Example: for "} else if (x)", the "}" is skipped and "else" returned.
        /// </summary>
        string GetFirstToken(string line)
        {
            int i = 0;
            return GetTokenAt(line, ref i);
        }
        /// <summary>
        /// Sharing one index means the second scan starts where the first stopped; "} else if (x)"
        /// gives "else" and "if".
        /// </summary>
        void GetFirstTwoTokens(string line, out string firstToken, out string secondToken)
        {
            int i = 0;
            firstToken = GetTokenAt(line, ref i);
            secondToken = GetTokenAt(line, ref i);
        }
        /// <summary>
        /// Split never yields an empty array here, and the caller trims the text first, so the last
        /// part is a real word.
        /// </summary>
        string GetLastWord(string leftText)
        {
            string[] parts = leftText.Split(new[] { ' ', '\t' });
            if (parts == null || parts.Length == 0)
                return string.Empty;
            return parts[parts.Length - 1];
        }
        /// <summary>
        /// Skips non-alphanumeric characters until a run starts, stops at the first character after
        /// the run, and lowercases the result so Basic keywords like If match. It returns an empty
        /// string when no run remains.
        /// </summary>
        string GetTokenAt(string line, ref int index)
        {
            string x = string.Empty;
            while (index < line.Length)
            {
                char c = line[index];
                if (char.IsLetterOrDigit(c))
                    x += c;
                else
                {
                    if (x != string.Empty)
                        break;
                }
                index++;
            }

            return x.ToLower();
        }
        bool IsEnterKey(KeyPressedEventArgs ea)
        {
            return ea.IsEnter 		// Is this the enter key?
                    && !(ea.KeyIsBeingReleased) // HACK: Work around poor design where event can "bubble" backwards from an intellisense window.
                    && !ea.AltKeyDown 	// Check there are no modifiers
                    && !ea.CtrlKeyDown
                    && !ea.ShiftKeyDown
                    && !ea.AlreadyHandled();
        }
        /// <summary>
        /// True when the expression at the line's end finishes before its enclosing statement does,
        /// meaning the statement continues on later lines and must not be terminated yet.
        /// </summary>
        bool IsExpressionAtEOL()
        {
            SourcePoint caretLocation = CodeRush.Caret.SourcePoint;
            if (caretLocation == SourcePoint.Empty)
                return false;
            var activeDoc = CodeRush.Documents.Active as TextDocument;
            if (activeDoc == null)
                return false;
            int endOfLine = activeDoc.GetLineLength(caretLocation.Line);
            var expression = CodeRush.Source.GetNodeAt(caretLocation.Line, endOfLine) as Expression;
            if (expression == null)
                return false;
            var parentStatement = expression.GetParentStatementOrVariable();
            if (parentStatement == null)
                return false;
            return parentStatement.Range.End != expression.Range.End;
        }

        /// <summary>
        /// Decides whether AddLine appends the language's statement terminator. Empty lines, struct
        /// members and lines already ending in the terminator are excluded, as are code-block
        /// contexts and lines that open if, for, foreach, while, catch or "else if".
        /// </summary>
        bool LineNeedsTermination(string line)
        {
            if (line == null || line == string.Empty)
                return false;

            if (IsExpressionAtEOL())
                return false;

            string term = CodeRush.Language.StatementTerminator;

            if (term == string.Empty || term == null)
                return false;

            var currentElement = CodeRush.Source.Active;
            if (currentElement == null)
                return false;
            if (currentElement.GetParent(LanguageElementType.Struct) != null)
                return false;

            if (line.Substring(line.Length - term.Length, term.Length) == term)
                return false;

            // Any answer other than a definite No, including unknown, suppresses the terminator.
            if (CodeRush.Context.Satisfied(@"Editor\Code\InCodeBlock") != ContextResult.No)
                return false;

            string firstToken, secondToken;
            GetFirstTwoTokens(line, out firstToken, out secondToken);
            if (TokenStartsParentedStatement(firstToken) || firstToken == "catch" || (firstToken == "else" && TokenStartsParentedStatement(secondToken)))
                return false;

            return true;
        }
        /// <summary>
        /// The storage object is disposed as soon as the options have been read from it.
        /// </summary>
        void LoadSettings()
        {
            using (DecoupledStorage storage = OptSmartEnter.Storage)
            {
                _Options = SmartEnterOptions.Load(storage);
            }
        }
        /// <summary>
        /// Falls back to an ordinary AddLine when no block or no destination point exists, so Enter
        /// still does something.
        /// </summary>
        void MoveCaretInBlock()
        {
            DelimiterCapableBlock block = GetActiveDelimierCapableBlock();
            if (block == null)
            {
                AddLine();
                return;
            }
            SourcePoint point = GetDestinationPoint(block);
            if (point.IsEmpty)
            {
                AddLine();
                return;
            }
            CodeRush.Caret.MoveTo(point);
        }
        /// <summary>
        /// Also re-checks the single-node condition and uses AddLine if it no longer holds.
        /// </summary>
        void MoveCaretToNode()
        {
            DelimiterCapableBlock block = GetActiveDelimierCapableBlock();
            if ((block == null) || block.NodeCount != 1)
            {
                AddLine();
                return;
            }
            LanguageElement lanNode = (LanguageElement)block.Nodes[0];
            CodeRush.Caret.MoveTo(lanNode.Range.Start);
            CodeRush.Command.Execute("Edit.SelectionCancel");  //moves caret to end of selection without deleting selected code so that
            // Caret will be in proper place for AddLine() routine, where it relies on chars to right of caret to determine whether a line
            // break is required
        }
        /// <summary>
        /// Only a caret exactly at the literal's end counts as outside; any other position is
        /// treated as inside.
        /// </summary>
        bool CaretIsOutsideQuotes(PrimitiveExpression activeString, SourcePoint caretLocation)
        {
            if ((activeString == null) || activeString.Range.IsEmpty || caretLocation.IsEmpty)
                return false;
            return activeString.Range.End == caretLocation;
        }
        /// <summary>
        /// Pre-check run before the key is eaten. It requires a non-empty right side free of
        /// letters and digits that starts with a closing character, and a left side that does not
        /// end in an operator or connector.
        /// </summary>
        bool SmartEnterIsOK()
        {
            if (CodeRush.Caret.InsideXmlDocComment)
                return false;
            var doc = CodeRush.Documents.ActiveTextDocument;
            if (doc != null && doc.LastActiveField != null)
                return false;
            var element = CodeRush.Source.Active;
            if (element is Param) // HACK: For now turning this off for Method invocations. Wait and monitor for a better part of the method to determine activity, e.g. Source.ActiveLeft
                return false;
            var stringTest = element as PrimitiveExpression;
            // Verbatim strings may span lines, so Enter inside one is left alone unless the caret
            // sits just past its end.
            bool isVerbatim = stringTest != null && !String.IsNullOrEmpty(stringTest.Name) && stringTest.Name.StartsWith(@"@");
            if (isVerbatim)
            {
                var caret = CodeRush.Caret.SourcePoint;
                if (!CaretIsOutsideQuotes(stringTest, caret))
                    return false;
            }

            string rightText = CodeRush.Caret.RightText;
            string leftText = CodeRush.Caret.LeftText;
            // A caret at the end of a line gets plain Enter.
            if (rightText == null || rightText == string.Empty)
                return false;

            if (ContainsLettersOrNumbers(rightText))
                return false;

            // A trailing operator means the expression continues, so the line is not treated as
            // complete.
            bool lastCharIsOperatorOrSomeOtherConnector = false;
            if (leftText != null)
            {
                leftText = leftText.Trim();
                if (leftText.Length > 0)
                {
                    char leftLast = leftText[leftText.Length - 1];
                    lastCharIsOperatorOrSomeOtherConnector = (leftLast == '+'
                        || leftLast == '-'
                        || leftLast == '.'
                        || leftLast == ','
                        || leftLast == '*'
                        || leftLast == '\\'
                        || leftLast == '='
                        || leftLast == '{'
                        );
                    if (!lastCharIsOperatorOrSomeOtherConnector)
                    {
                        if (CodeRush.Language.IsBasic)
                        {
                            string lastWord = GetLastWord(leftText).ToUpper();
                            if (lastWord == "OR" || lastWord == "AND" || lastWord == "ORELSE" || lastWord == "ANDALSO")
                                lastCharIsOperatorOrSomeOtherConnector = true;
                        }
                        else
                            lastCharIsOperatorOrSomeOtherConnector = leftLast == '&' || leftLast == '|';
                    }
                }
            }

            char firstCharAfterBreak = rightText[0];
            // Skips a closing quote of a normal string: for the text right of the caret "\")", the
            // character ')' is tested instead.
            if (firstCharAfterBreak == '"' && rightText.Length > 1 && !isVerbatim)
                firstCharAfterBreak = rightText[1];
            bool firstCharAfterBreakIsClosingChar = (firstCharAfterBreak == ']' || firstCharAfterBreak == ')' || firstCharAfterBreak == ';' || firstCharAfterBreak == '>');

            // Example: "Foo(a|)" qualifies, while "x = a +|)" does not because of the trailing
            // '+'.
            return !lastCharIsOperatorOrSomeOtherConnector && firstCharAfterBreakIsClosingChar;
        }
        bool TokenStartsParentedStatement(string firstToken)
        {
            // Lowercased tokens let Basic's If and ElseIf match the same list.
            return firstToken == "if" || firstToken == "elseif" || firstToken == "for" || firstToken == "foreach" || firstToken == "while";
         }

        // Event handlers...
        void SmartEnterPlugIn_KeyPressed(KeyPressedEventArgs ea)
        {
            // Only act if option is set...
            if (Options.Enabled == false)
                return;

            // A modifier key, a key release or a handled key all leave the keypress alone.
            if (!IsEnterKey(ea) || !EditorHasFocus())
                return;

            IIntellisenseEngine engine = CodeRush.Windows.IntellisenseEngine;
            // An active smart tag session keeps its own Enter handling.
            if (engine != null && engine.SmartTagSessionActive)
                return;

            // Need to know before we eat the key...
            if (!SmartEnterIsOK())
                return;

            // The feature gate can veto the action even when every editor check has passed.
            StandardFeature feature = new StandardFeature("Smart Enter", string.Empty, CodeRush.Options.GetFullName(typeof(OptSmartEnter)));
            if (!CodeRush.Feature.CanExecuteFeature(feature))
                return;

            // Move to next node. Assume the user already wants to be in a block.
            if (ActiveElementHasBlock())
                MoveCaretInBlock();
            else if (ActiveElementHasSingleNode())
                MoveCaretToNode();
            else
                AddLine();

            // The key is eaten only after an action ran, so the editor does not also insert its
            // own line break.
            ea.EatKey();

            // Track usage
            EventNexus.OnFeatureInvoked("Code Creation", "Smart Enter");
        }

        /// <summary>
        /// Runs the same line-adding logic as the Enter key, without any of its checks.
        /// </summary>
        void actAddLineAfter_Execute(ExecuteEventArgs ea)
        {
            AddLine();
        }

        /// <summary>
        /// Reloads only when the changed pages include this plug-in's options page.
        /// </summary>
        void SmartEnterPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptSmartEnter)))
                LoadSettings();
        }

        /// <summary>
        /// The first read loads settings from storage; later reads return the cached instance until
        /// the options page changes.
        /// </summary>
        public SmartEnterOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadSettings();
                return _Options;
            }

        }
    }
}
