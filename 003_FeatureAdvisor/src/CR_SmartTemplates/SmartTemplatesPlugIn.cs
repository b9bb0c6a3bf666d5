/*
 * Expands a "SmartReturn" text command into a return statement for the method or property accessor
 * around the caret. The command handler first finds the statement at the caret, then asks
 * CreateSmartReturnExpansion for generated code, and finally inserts that code as a text
 * expansion. For members that return a value, the expression comes from the text right of the
 * caret, from the last clipboard entry, or from in-scope identifiers whose type converts to the
 * return type. Void members get a bare return. The _ShowBigHint flag is reset at the start of each
 * command, set while the expansion is built when guesses were found, and read afterwards to decide
 * whether to show the hint.
 */
namespace CR_SmartTemplates {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    public class SmartTemplatesPlugIn : StandardPlugIn {
        private TextCommand txtSmartReturn;
        private IContainer components = null;
        private BigHint bigHint;
        /// <summary>
        /// Set true only when a non-empty guess list or guess identifier was produced; cleared at
        /// the start of every SmartReturn run.
        /// </summary>
        bool _ShowBigHint = false;
        /// <summary>
        /// Passed to CloseByTimer as the lifetime of the shown hint.
        /// </summary>
        const int INT_BigHintCloseTime = 3000;
        /// <summary>
        /// Snippet markers placed inside SnippetExpression text; a SnippetExpression holding only
        /// STR_Cursor gives an empty return value with the caret left in its place.
        /// </summary>
        const string STR_Cursor = "«Caret»";
        const string STR_BlockAnchor = "«BlockAnchor»";
        /// <summary>
        /// A guess list is wrapped as STR_IntellassistStart + list + STR_IntellassistEnd.
        /// </summary>
        const string STR_IntellassistStart = "«Intellassist(";
        const string STR_IntellassistEnd = ")»";

        public SmartTemplatesPlugIn(System.ComponentModel.IContainer aContainer) {
            // The plug-in registers itself with the supplied container before building its own
            // components.
            aContainer.Add(this);
            InitializeComponent();
        }

        public SmartTemplatesPlugIn() : base() {
            InitializeComponent();
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.txtSmartReturn = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.bigHint = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.txtSmartReturn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // txtSmartReturn
            // 
            this.txtSmartReturn.CommandName = "SmartReturn";
            this.txtSmartReturn.Description = "This text command generates a smart return statement for the current method. If " +
                "the current method returns a type, a best guess for the return value (based on i" +
                "dentifiers in scope) will be suggested.";
            this.txtSmartReturn.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtSmartReturn_Execute);
            // 
            // bigHint
            // 
            this.bigHint.Color = System.Drawing.Color.DarkGray;
            this.bigHint.Feature = "Templates";
            this.bigHint.IsSingleton = true;
            this.bigHint.OptionsPath = null;
            this.bigHint.ResetDisplayCountOnStartup = false;
            this.bigHint.Text = "This text command generates a smart return statement for the current method.";
            this.bigHint.Title = "Smart Return";
            this.bigHint.UserGuidePage = "Create\\Code Templates\\One-key Templates";
            this.IntellisenseActivated += new DevExpress.CodeRush.Core.DefaultHandler(this.SmartTemplatesPlugIn_IntellisenseActivated);
            ((System.ComponentModel.ISupportInitialize)(this.txtSmartReturn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Accepts clipboard text only if it parses as an expression whose range covers exactly
        /// that text. The line counts must match, and for single-line text the length must equal
        /// the range's end offset minus its start offset. So for "foo", the parsed range must span
        /// 3 offsets; text with anything beyond the expression gives different counts and is
        /// rejected.
        /// </summary>
        private bool IsValidClipboardText(string text) {
            Expression expression = CodeRush.Language.ParseExpression(text, 1, 1, CodeRush.Language.Active);
            if (expression == null)
                return false;
            string[] textLines = CodeRush.StrUtil.SplitLines(text);
            if (textLines == null)
                return false;
            int lineCount = textLines.Length;
            if (lineCount != expression.Range.LineCount)
                return false;
            if (textLines.Length == 1) {
                int textLength = text.Length;
                if (textLength != expression.Range.End.Offset - expression.Range.Start.Offset)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a comma-separated guess list for the method's return type, or an empty string if
        /// nothing fits. Clipboard text comes first, if its type name matches and it passes
        /// IsValidClipboardText. After it comes every identifier in scope, other than the method
        /// itself, that converts implicitly to the return type. Each identifier adds four items: an
        /// image index marker, a hint with its location, its name and $AddSpace.
        /// </summary>
        private string GetBestGuessIdentifiers(Method method) {
            if (method == null)
                return string.Empty;
            string className = method.MemberType;
            if (string.IsNullOrEmpty(className))
                return string.Empty;
            string bestGuess = string.Empty;
            ClipboardEntry clipentry = CodeRush.Clipboard.LastEntry;
            if (clipentry != null && clipentry.BestGuessType == className)
                if (IsValidClipboardText(clipentry.Text))
                    bestGuess += clipentry.Text + ",";
            // Resolves the return type reference before it is used as the target of every
            // conversion check below.
            ParserServices.SourceTreeResolver.ResolveType(method.MemberTypeReference as ITypeReferenceExpression);
            foreach (Object objLoop in CodeRush.Source.Identifiers) {
                Member elm = objLoop as Member;
                if (elm != null && elm != method) {
                    ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                    IElement elementType = null;
                    // Implicit variables get their type from the resolver; other members use their
                    // declared type reference.
                    ImplicitVariable implElm = elm as ImplicitVariable;
                    if (implElm != null)
                        elementType = resolver.ResolveElementType(implElm);
                    else
                        elementType = elm.MemberTypeReference;
                    if (DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.HasImplicitConversion(resolver, elementType, method.MemberTypeReference))
                        bestGuess += "$ImageIndex." + elm.GetImageIndex() + ",$Hint." + elm.Location + "," + elm.Name + ",$AddSpace,";
                }
            }
            // Strips every trailing comma, so a clipboard-only list "x," becomes "x".
            while ((bestGuess.Length > 0) && (bestGuess[bestGuess.Length - 1] == ','))
                bestGuess = bestGuess.Remove(bestGuess.Length - 1, 1);
            return bestGuess;
        }

        /// <summary>
        /// Returns a single guess for a property. Matching clipboard text is returned as is,
        /// without the validity check. Otherwise it returns the name of the first identifier
        /// member, other than aElement, whose MemberType string equals aTypeName; no conversions
        /// are considered. Returns "" when nothing matches.
        /// </summary>
        private string GetBestGuessIdentifier(LanguageElement aElement, string aTypeName) {
            ClipboardEntry clipentry = CodeRush.Clipboard.LastEntry;
            if (clipentry != null && clipentry.BestGuessType == aTypeName)
                return clipentry.Text;
            foreach (LanguageElement element in CodeRush.Source.Identifiers)
                if (element is Member && element != aElement && ((Member)element).MemberType == aTypeName)
                    return element.Name;
            return "";
        }

        /// <summary>
        /// Finds the index in rightText of the first '}' whose source node is not a
        /// PrimitiveExpression, recursing past braces inside literals and adding pos + 1 to map
        /// back. For `"}" }`, the brace at 1 is a literal, the recursion on `" }` finds 2, and the
        /// result is 2 + 1 + 1 = 4. Returns -1 when there is no such brace or the first brace is at
        /// index 0.
        /// </summary>
        private int GetBraceIndex(string rightText, int currentLine, int currentOffset) {
            int pos = rightText.IndexOf('}');
            if (pos <= 0)
                return -1;
            if (!(CodeRush.Source.GetNodeAt(new SourcePoint(currentLine, currentOffset + pos)) is PrimitiveExpression))
                return pos;
            if (pos == rightText.Length - 1)
                return -1;
            int endpos = GetBraceIndex(rightText.Substring(pos + 1), currentLine, currentOffset + pos + 1);
            if (endpos >= 0)
                return endpos + pos + 1;
            return -1;
        }

        /// <summary>
        /// Text right of the caret, cut before the closing brace and any whitespace before it: "x;
        /// }" becomes "x;". Because a brace at index 0 is not found, right text that starts with
        /// '}' is returned whole, which the StartsWith("}") checks below depend on.
        /// </summary>
        private string GetRightText() {
            string rightText = CodeRush.Caret.RightText;
            int endpos = GetBraceIndex(rightText, CodeRush.Caret.Line, CodeRush.Caret.Offset);
            if (endpos >= 0) {
                for (; endpos > 0; endpos--)
                    if (!char.IsWhiteSpace(rightText[endpos - 1]))
                        break;
                rightText = rightText.Substring(0, endpos);
            }
            return rightText;
        }

        private void DeleteRightText() {
            string text = CodeRush.Caret.RightText;
            CodeRush.Caret.DeleteRight(text.Length);        //Delete trailing test after getting Return guess.
        }

        private string GetStatementTerminator() {
            // With no active language extension the terminator is empty, so IsStatementTerminator
            // then matches only an empty string.
            LanguageExtensionBase langExt = CodeRush.Language.ActiveExtension;
            if (langExt == null)
                return string.Empty;
            return langExt.StatementTerminator;
        }

        private bool IsStatementTerminator(string s) {
            return GetStatementTerminator() == s;
        }

        /// <summary>
        /// Drops the last terminator only when nothing but whitespace follows it: "a; " becomes
        /// "a", while "a; b" is returned unchanged.
        /// </summary>
        private string RemoveLastStatementTerminator(string str) {
            if (string.IsNullOrEmpty(str))
                return string.Empty;
            string terminator = GetStatementTerminator();
            if (terminator == null || terminator.Length == 0)
                return str;
            int index = str.LastIndexOf(terminator);
            if (index >= 0) {
                string ret = str.Substring(0, index);
                string right = string.Empty;
                if (index < (str.Length - 1))
                    right = str.Substring(index + 1);
                //If the statement terminator is the last nonwhitespace character
                //remove it from the expression.
                if (right.Trim() == string.Empty)
                    return ret;
            }
            return str;
        }

        /// <summary>
        /// An empty guess list yields just the caret marker instead of an empty Intellassist
        /// marker.
        /// </summary>
        private Expression GetIntellAssistedReturnExpression(string expression) {
            if (expression == null || expression.Length == 0)
                return new SnippetExpression(STR_Cursor);
            StringBuilder sb = new StringBuilder(expression.Length + STR_IntellassistStart.Length + STR_IntellassistEnd.Length);
            sb.Append(STR_IntellassistStart);
            sb.Append(expression);
            sb.Append(STR_IntellassistEnd);
            return new SnippetExpression(sb.ToString());
        }

        /// <summary>
        /// Brackets the expression between the block anchor and caret markers; an empty expression
        /// gets only the caret marker.
        /// </summary>
        private Expression GetReturnExpression(string expression) {
            if (string.IsNullOrEmpty(expression))
                return new SnippetExpression(STR_Cursor);
            StringBuilder sb = new StringBuilder(expression.Length + STR_BlockAnchor.Length + STR_Cursor.Length);
            sb.Append(STR_BlockAnchor);
            sb.Append(expression);
            sb.Append(STR_Cursor);
            return new SnippetExpression(sb.ToString());
        }

        private Expression BestGuessReturnExpression(string expression) {
            // With no guesses, falls back to using the caret's right text as a non-void member
            // would.
            if (expression == null || expression.Length == 0)
                return BestGuessReturnExpression(false);
            return GetIntellAssistedReturnExpression(expression);
        }

        /// <summary>
        /// Chooses the return expression from the text right of the caret. If that text is empty, a
        /// lone terminator or starts with '}', the result is the caret marker for non-void members
        /// and null for void ones. Any other non-empty text is deleted from the editor. If no
        /// expression was chosen yet, it becomes the return value with its last terminator removed:
        /// with "x + 1;" right of the caret, the result is «BlockAnchor»x + 1«Caret».
        /// </summary>
        private Expression BestGuessReturnExpression(bool isVoid) {
            string rightText = GetRightText();
            Expression ret = null;
            if (string.IsNullOrEmpty(rightText) || IsStatementTerminator(rightText) || rightText.StartsWith("}")) {
                // we're at end of a block. right away set cursor position as the best return expression
                if (!isVoid) // but only for methods which expect a return value
                    ret = new SnippetExpression(STR_Cursor);
            }
            if (!string.IsNullOrEmpty(rightText) && !rightText.StartsWith("}")) {
                DevExpress.CodeRush.Core.CodeRush.Caret.DeleteRight(rightText.Length);
                // if the return expression is not in block close braces, delete the trailing text.
                // we'll deal with ret expression in the method calling BestGuessReturnExpression
                if (ret == null) {
                    rightText = RemoveLastStatementTerminator(rightText);
                    ret = GetReturnExpression(rightText.Trim());
                }
            }
            return ret;
        }

        private Return CreateReturn(string expression) {
            Return ret = new Return();
            string rightText = GetRightText();
            // Only an empty or terminator-only right text lets the guess list be used; any other
            // right text becomes the expression, and the guesses are ignored.
            if (string.IsNullOrEmpty(rightText) || IsStatementTerminator(rightText)) {
                DevExpress.CodeRush.Core.CodeRush.Caret.DeleteRight(rightText.Length);
                ret.Expression = BestGuessReturnExpression(expression);
            } else
                ret.Expression = BestGuessReturnExpression(false);
            return ret;
        }

        private Return CreateReturn() {
            Return ret = new Return();
            ret.Expression = BestGuessReturnExpression(true); // true = no expansion for a void method
            return ret;
        }

        private string GenerateReturnCode(Return statement) {
            return CodeRush.Language.GenerateElement(statement);
        }

        /// <summary> A smart return for a func. </summary>
        private string ProcessMethod(Method method, out bool isFunction) {
            string bestGuessIdentifiers = "";
            isFunction = true;
            Return ret = null;
            if (method != null) {
                switch (method.MethodType) {
                    case MethodTypeEnum.Void:
                    case MethodTypeEnum.Constructor:
                    case MethodTypeEnum.Destructor:
                        isFunction = false;
                        break;
                }
                if (isFunction) {
                    bestGuessIdentifiers = GetBestGuessIdentifiers(method);
                    ret = CreateReturn(bestGuessIdentifiers);
                    if (bestGuessIdentifiers != string.Empty)
                        _ShowBigHint = true;
                } else
                    ret = CreateReturn();
                return GenerateReturnCode(ret);
            }
            return "";
        }

        /// <summary> A smart return for an accessor. </summary>
        private string ProcessProcedureAccessor(Accessor accessor) {
            if (accessor != null) {
                Return ret = CreateReturn();
                return GenerateReturnCode(ret);
            }
            return "";
        }

        /// <summary>
        /// Uses the owning property's MemberType as the type name for a single guessed identifier;
        /// logs an error and returns "" if the parent is null.
        /// </summary>
        private string ProcessFunctionAccessor(Accessor accessor) {
            string type = "";
            string bestGuessIdentifier = "";
            if (accessor != null) {
                Member property = (Member)accessor.Parent;
                if (property == null) {
                    DevExpress.CodeRush.Diagnostics.Templates.Log.SendError("Invalid LanguageElement returned. Can't expand smart return inside anything but a method or a property accessor.");
                    return "";
                }
                type = property.MemberType;
                bestGuessIdentifier = GetBestGuessIdentifier(property, type);
                if (bestGuessIdentifier != string.Empty)
                    _ShowBigHint = true;
                return GenerateReturnCode(CreateReturn(bestGuessIdentifier));
            }
            return "";
        }

        /// <summary>
        /// Dispatches on the element at the caret. hasExpression reports whether the generated
        /// return carries a value; it is false for non-returning methods, setters and event
        /// add/remove accessors. Any other element type logs an error and returns "", which makes
        /// the command stop without inserting anything.
        /// </summary>
        private string CreateSmartReturnExpansion(out bool hasExpression) {
            hasExpression = true;
            string code = "";
            LanguageElement element = CodeRush.Source.ActiveMethodOrPropertyAccessor;
            if (element == null) {
                DevExpress.CodeRush.Diagnostics.Templates.Log.SendError("Can't expand smart return inside anything but a method or a property accessor.");
                return "";
            }
            switch (element.ElementType) {
                case LanguageElementType.Method:
                    code = ProcessMethod((Method)element, out hasExpression);
                    break;
                case LanguageElementType.PropertyAccessorGet:
                    code = ProcessFunctionAccessor((Accessor)element);
                    hasExpression = true;
                    break;
                case LanguageElementType.PropertyAccessorSet:
                case LanguageElementType.EventAdd:
                case LanguageElementType.EventRemove:
                    code = ProcessProcedureAccessor((Accessor)element);
                    hasExpression = false;
                    break;
                default:
                    DevExpress.CodeRush.Diagnostics.Templates.Log.SendError("Invalid LanguageElement returned. Can't expand smart return inside anything but a method or a property accessor.");
                    return "";
            }
            return code;
        }

        /// <summary>
        /// Shows the hint only when a guess was found and the active view has a non-empty
        /// selection. It is placed two lines below the selection end and stuck to that range until
        /// the timer or Intellisense closes it.
        /// </summary>
        private void ShowBigHintIfNeeded() {
            if (!_ShowBigHint)
                return;
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;
            SourceRange selectedRange = textView.Selection.Range;
            if (selectedRange.IsEmpty || selectedRange.IsPoint)
                return;
            MessageHintBase hint = bigHint.ShowAt(selectedRange.End.Line + 2, selectedRange.End.Offset);
            if (hint != null) {
                hint.CloseByTimer(INT_BigHintCloseTime);
                bigHint.StickToTextView(hint, selectedRange);
            }
        }
        protected override void Dispose(bool aDisposing) {
            if (aDisposing && (components != null)) components.Dispose();
            base.Dispose(aDisposing);
        }
        #region Event Handlers
        /// <summary>
        /// Closes and unsticks any hint still stuck to the text view when Intellisense opens.
        /// </summary>
        private void SmartTemplatesPlugIn_IntellisenseActivated() {
            if (bigHint.IsHintStuck) {
                MessageHintBase hint = bigHint.StuckHint;
                bigHint.UnstickFromTextView();
                hint.Close();
            }
        }
        #endregion

        #region SmartReturnCommand
        /// <summary>
        /// Command handler. It reparses changed text, finds the statement at the caret, builds the
        /// expansion and inserts it. For a multi-line statement it then adjusts the selection, and
        /// finally shows the hint and reports the feature use.
        /// </summary>
        private void txtSmartReturn_Execute(ExecuteTextCommandEventArgs ea) {
            _ShowBigHint = false;
            CodeRush.Source.ParseIfTextChanged();
            bool isMultiLine = false;
            SourcePoint blockEndPoint = SourcePoint.Empty;
            SourcePoint caretPoint = CodeRush.Caret.SourcePoint;
            string rightText = CodeRush.Caret.RightText;
            if (rightText != null)
                rightText = rightText.Trim();
            LanguageElement element = CodeRush.Source.GetNodeAt(caretPoint);
            if (element != null) {
                // When the caret node is the method or getter itself, the first child statement or
                // variable is used; otherwise the code climbs to the enclosing statement or
                // variable.
                if ((element is Method || element is Get) && element.Nodes != null) {
                    foreach (LanguageElement subelement in element.Nodes) {
                        if (subelement is Statement || subelement is Variable) {
                            element = subelement;
                            break;
                        }
                    }
                } else
                    element = element.GetParentStatementOrVariable();
            }
            if (element != null && element.Range.Start.Line != element.Range.End.Line && element.StartLine == caretPoint.Line) {
                isMultiLine = true;
                blockEndPoint = element.Range.End;
            }
            bool hasExpression;
            string expansion = CreateSmartReturnExpansion(out hasExpression);
            if (expansion == "")
                return;
            // For such a statement the expansion's terminator is dropped, and after insertion the
            // selection is stretched from its top to the statement's original end.
            bool removeExpansionTerminator = isMultiLine && hasExpression;
            if (removeExpansionTerminator)
                expansion = RemoveLastStatementTerminator(expansion);
            // The generated code's trailing line break is removed before insertion.
            if (CodeRush.StrUtil.EndsWithLineTerminator(expansion))
                expansion = CodeRush.StrUtil.RemoveLastLineTerminator(expansion);
            CodeRush.TextExpansions.Insert(expansion);
            if (removeExpansionTerminator) {
                TextView textView = CodeRush.TextViews.Active;
                if (textView != null) {
                    SourceRange selection = textView.Selection.LogicalRange;
                    textView.Selection.Set(selection.Top, blockEndPoint);
                }
            }
            ShowBigHintIfNeeded();
            // Reports this use of the Smart Return feature under "Code Creation".
            EventNexus.OnFeatureInvoked("Code Creation", "Smart Return");
        }
        #endregion
    }
}
