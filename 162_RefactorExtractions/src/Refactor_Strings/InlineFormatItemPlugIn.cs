/*
 * Implements a refactoring provider that takes one argument of a String.Format-style call and
 * writes its literal value straight into the format string. It picks the argument either from the
 * caret or selection inside a format item such as {1}, or from the argument expression itself. The
 * availability check, the preview and the apply step all follow the same path: find the enclosing
 * format call, work out the argument index, splice the doubled-brace value into the format text
 * and renumber the higher items. The edited call then replaces the old one. If only that one
 * argument remained, the call is replaced by a plain string expression.
 */
using System;
using System.Collections;
using System.ComponentModel;

using DevExpress.Refactor;
using DevExpress.Refactor.Core;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Strings {
    public partial class InlineFormatItemPlugIn : StandardPlugIn {
        /// <summary>
        /// Registered provider; InitializeComponent wires its availability, preview and apply
        /// events to the handlers below.
        /// </summary>
        private RefactoringProvider rpInlineFormatItem;
        private IContainer components;
        /// <summary>
        /// Cached active document, filled lazily by the TextDocument property and cleared on each
        /// availability check.
        /// </summary>
        private TextDocument _TextDocument;
        private ElementBuilder _ElementBuilder;
        /// <summary>
        /// Set as an out value whenever the format string text is read. ConvertToStringExpression
        /// then uses it so the rebuilt string keeps the same verbatim or regular form.
        /// </summary>
        private bool _IsVerbatimString;
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public InlineFormatItemPlugIn() {
            // The provider must exist before its display texts can be overwritten, so
            // InitializeComponent runs first.
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the "$"-prefixed texts set in InitializeComponent with the ones held in
        /// DevExpress.Refactor.Core.UI.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpInlineFormatItem.DisplayName = DevExpress.Refactor.Core.UI.InlineFormatItem.Name;
            rpInlineFormatItem.Description = DevExpress.Refactor.Core.UI.InlineFormatItem.Description;
            rpInlineFormatItem.ActionHintText = DevExpress.Refactor.Core.UI.InlineFormatItem.ActionHintText;

        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        private void InitializeComponent() {
            components = new Container();
            this.rpInlineFormatItem = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpInlineFormatItem)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpInlineFormatItem
            // 
            this.rpInlineFormatItem.ActionHintText = "$Inline Format Item";
            this.rpInlineFormatItem.AutoActivate = true;
            this.rpInlineFormatItem.AutoUndo = true;
            this.rpInlineFormatItem.Description = "$Inlines an existing String.Format argument into the text string, replacing the f" +
                "ormat item (e.g., \"{0}\", \"{1}\", etc.) , and creating a concatenated string if ne" +
                "cessary. This refactoring will remove the call to String.Format if this is the l" +
                "ast remaining argument.";
            this.rpInlineFormatItem.ProviderName = "Inline Format Item";
            this.rpInlineFormatItem.Register = true;
            this.rpInlineFormatItem.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineFormatItem_CheckAvailability);
            this.rpInlineFormatItem.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineFormatItem_PreparePreview);
            this.rpInlineFormatItem.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineFormatItem_Apply);
            ((ISupportInitialize)(this.rpInlineFormatItem)).EndInit();
            ((ISupportInitialize)(this)).EndInit();

        }
        #endregion
        /// <summary>
        /// Turns the editor selection into a FormatItem whose Start and End are measured inside the
        /// string's contents rather than in the document. One is subtracted for the opening quote
        /// and one more for the @ of a verbatim string. Example: a regular string starting at
        /// offset 10 with a selection from 14 to 17 gives Start 3 and End 6, the character
        /// positions inside the text.
        /// </summary>
        private FormatItem GetSelectionItemPoint(TextViewSelection selection, PrimitiveExpression active) {
            if (selection == null || active == null)
                return FormatItem.Empty;

            int primValStartIndex, primValEndIndex, selectionStartIndex, quoteCount;
            SourceRange primval = active.Range;
            primValStartIndex = primval.Start.Offset;
            
            primval = selection.LogicalRange;
            primValEndIndex = primval.End.Offset;

            primval = selection.LogicalRange;
            selectionStartIndex = primval.Start.Offset;

            quoteCount = (FormatItemUtils.IsVerbatimString(active)) ? 1 : 0;

            // The Index is left at 0 because only the positions matter for matching.
            return new FormatItem((selectionStartIndex - primValStartIndex) - 1 - quoteCount, (primValEndIndex - primValStartIndex) - 1 - quoteCount, 0); 
        }

        /// <summary>
        /// Caret variant of GetSelectionItemPoint: it returns an empty range (Start equals End) at
        /// the caret's position inside the string contents, with the same quote and @ adjustment.
        /// </summary>
        private FormatItem GetCaretFormatItemPoint(PrimitiveExpression active, SourcePoint caretPos) {
            if (active == null) 
                return FormatItem.Empty;

            int caretOffset = caretPos.Offset;
            SourcePoint primvalStart = active.Range.Start;
            int offset = (caretOffset - primvalStart.Offset) - 1 - ((FormatItemUtils.IsVerbatimString(active)) ? 1 : 0);

            return new FormatItem(offset, offset, 0);
        }

        /// <summary>
        /// Reads the text of the format item from the document, parses its number and checks that
        /// the matching call argument is a primitive of an accepted type. Both an unparsable number
        /// and a missing argument end in false.
        /// </summary>
        private bool IsValidArgumentType(PrimitiveExpression active, LanguageElement methodCall, FormatItem arg) {
            if (active == null || methodCall == null) 
                return false;
           
            // The range starts just past the opening brace, so the parsed text begins with the
            // digits.
            SourceRange argSourceRange = GetArgumentRange(active, arg);
            string argSourceText = TextDocument.GetText(argSourceRange);
           
            int argIndex = GetArgumentIndex(argSourceText);
            if (argIndex == -1)
                return false;

            PrimitiveExpression argPrim = GetMethodCallArgument(methodCall, argIndex) as PrimitiveExpression;
            if (FormatItemUtils.IsValidExpressionType(argPrim) == true)
                return true;
            return false;
        }
        /// <summary>
        /// Without a selection, any format item whose range includes the caret qualifies. With a
        /// selection, it must exactly match a format item's range. The first item that also passes
        /// the argument type check makes the result true.
        /// </summary>
        private bool CaretIsOnValidArgumentItem(ArrayList arguments, PrimitiveExpression active, LanguageElement methodCall, 
                                                   TextViewSelection selection, SourcePoint caretPos) {

            if (arguments == null || arguments.Count == 0 || active == null || methodCall == null ||
                selection == null)
                return false;

            FormatItem selectionItemPoints = GetSelectionItemPoint(selection, active);
            FormatItem formatItemPoints = GetCaretFormatItemPoint(active, caretPos);
           
            foreach(FormatItem arg in arguments) {
                if ((arg.Include(formatItemPoints) && selection.Exists == false) || (arg.Equals(selectionItemPoints) && selection.Exists == true)) { 
                    if (IsValidArgumentType(active, methodCall, arg))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs when the caret is inside the format string itself. It parses every format item out
        /// of the string text before testing them against the caret.
        /// </summary>
        private bool CaretIsOnValidFormatItem(LanguageElement methodCall, PrimitiveExpression active, TextViewSelection selection, SourcePoint caretPos) {

            if (methodCall == null || active == null || selection == null)
                return false;
            
            string formatArgument = FormatItemUtils.GetStringFormatArgument(methodCall, out _IsVerbatimString);
            if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
                return false;
            
            ArrayList args = FormatItemUtils.GetAllStringFormatArguments(formatArgument);
            return CaretIsOnValidArgumentItem(args, active, methodCall, selection, caretPos);
        }

        /// <summary>
        /// Chooses the check by where the caret is. Inside the format string, the caret must sit on
        /// a usable format item. On another argument, either there is no selection or the selection
        /// covers exactly that argument.
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, PrimitiveExpression active, LanguageElement methodCall) {
            if (selection == null || active == null || methodCall == null)
                return false;

            LanguageElement formatElement = FormatItemUtils.GetStringFormatArgumentElement(methodCall);
            if (formatElement == null)
                return false;

            if (formatElement.Range.Contains(caretPos))
                return CaretIsOnValidFormatItem(methodCall, active, selection, caretPos);

            if (!selection.Exists)
                return true;
            
            return (selection.LogicalRange == active.Range);
        }

        /// <summary>
        /// Conditions are tested in order, and each failure yields None: a usable primitive under
        /// the caret, an enclosing format call, a valid caret or selection, and a language other
        /// than native C++.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.None;

            PrimitiveExpression active = ea.Element as PrimitiveExpression;
            if (FormatItemUtils.IsValidExpressionType(active) == false)
                return RefactoringAvailability.None;

            LanguageElement methodCall = GetParentStringFormatMethodCall(active);
            if (methodCall == null)
                return RefactoringAvailability.None;
            
            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, active, methodCall))
                return RefactoringAvailability.None;

            if (CodeRush.Language.IsNativeCPlusPlus)
                return RefactoringAvailability.None;
            return RefactoringAvailability.Expand;
        }

        /// <summary>
        /// Rewrites one format item in place with its index lowered by one. The search for a suffix
        /// starts at position 1, skipping the opening brace. When no ',', ':' or '}' is found, a
        /// bare closing brace is used instead.
        /// </summary>
        private void DescreaseFormatItemIndex(ref string newFormatArgument, FormatItem item) {

            string strLeft = newFormatArgument.Substring(0, item.Start);
            string strRight = newFormatArgument.Substring(item.End);
            int newIndex = item.Index - 1;
            string itemText = newFormatArgument.Substring(item.Start, item.End - item.Start);
            int suffixStart = itemText.IndexOfAny(new char[] { ',', ':', '}' }, 1);
            string suffix = (suffixStart < 0) ? "}" : itemText.Substring(suffixStart);
            
            // The opening brace is doubled inside string.Format to emit a literal {. Example: item
            // {3} becomes {2}. Only the index is rewritten; anything between the index and the
            // closing brace, such as an alignment or format suffix, is kept.
            newFormatArgument = string.Format("{0}{{{1}{2}{3}", strLeft, newIndex, suffix, strRight);
        }

        /// <summary>
        /// Lowers every format item numbered above the inlined index, because that argument is
        /// removed from the call. Items are walked from last to first, since an edit such as {10}
        /// becoming {9} shortens the text. Going backwards keeps the stored offsets of earlier
        /// items correct. An empty input returns an empty string, and a string with no items comes
        /// back unchanged.
        /// </summary>
        private string DescreaseFormatItemIndexes(string formatArgument, int selectedIndex) {
            string newFormatArg = string.Empty;

            if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
                return newFormatArg;

            ArrayList args = FormatItemUtils.GetAllStringFormatArguments(formatArgument);
            if (args == null || args.Count < 1)
                return formatArgument;
            
            string testFormatArg = formatArgument;

            for(int i = args.Count - 1; i >= 0; i--) {
                FormatItem item = (FormatItem)args[i];
                if (item.Index > selectedIndex)
                    DescreaseFormatItemIndex(ref testFormatArg, item);
            }

            return testFormatArg;
        }

        /// <summary>
        /// Returns -1 for empty text; otherwise the parse result, with -1 passed as the fallback.
        /// </summary>
        private int GetArgumentIndex(string argument) {
            int argNo = -1;

            if (CodeRush.StrUtil.IsNullOrEmpty(argument))
                return argNo;
           
            return FormatItemUtils.ParseStringForInterger(argument, argNo);
        }

        /// <summary>
        /// Finds the active expression among the call arguments by comparing source ranges. It
        /// returns the position minus one, so the format string maps to -1 and the first value
        /// argument to 0. Example: in Format("{0}{1}", a, b) the argument b sits at position 2 and
        /// yields 1.
        /// </summary>
        private int GetArgumentIndexFromArgument(LanguageElement methodCall, PrimitiveExpression active) {
            int argIndex = -1;
            
            if (methodCall == null || active == null)
                return argIndex;
            
            ExpressionCollection args = GetMethodCallArguments(methodCall);
            if (args == null)
                return argIndex;
            
            for (int i = 0; i < args.Count; i++) {
                if (args[i].Range == active.Range)
                    return i - 1;
            }
            
            return argIndex;
        }

        /// <summary>
        /// Maps a format item back to document coordinates on the string's first line. One is added
        /// for the quote, one to skip the brace, and one more for a verbatim @.
        /// </summary>
        private SourceRange GetArgumentRange(PrimitiveExpression active, FormatItem arg) {
            SourceRange primvalRange = active.Range;
            int line = primvalRange.Start.Line;
            int offset = primvalRange.Start.Offset;
            
            int quote = (FormatItemUtils.IsVerbatimString(active)) ? 1 : 0;

            return new SourceRange(line, offset + arg.Start + 1      /* quot # */ + 1 /* start*/ + quote, 
                                         line, offset + arg.End + 1  /*end */);
        }

        /// <summary>
        /// Returns the Index of the first format item whose range includes the caret, or -1 if none
        /// does.
        /// </summary>
        private int GetFormatItemArgumentIndex(ArrayList arguments, PrimitiveExpression active, SourcePoint caretPos) {
            int argNo = -1;

            if (arguments == null || arguments.Count == 0 || active == null)
                return argNo;

            FormatItem formatItemPoints = GetCaretFormatItemPoint(active, caretPos);
            foreach (FormatItem arg in arguments) {
            
                if (arg.Include(formatItemPoints))
                    return arg.Index;
            }
            return argNo;
        }

        /// <summary>
        /// Arguments are offset by one because position 0 holds the format string itself.
        /// </summary>
        private string GetInlineExpressionValue(LanguageElement methodCall, int argIndex) {
            string actVal = null;
            if (methodCall == null)
                return actVal;
            
            ExpressionCollection args = GetMethodCallArguments(methodCall);
            // Returns null when the call has no argument for this index, for example index 2 with
            // only the format string and two arguments.
            if (args == null || (args.Count - 1 < argIndex + 1))
                return actVal;

            PrimitiveExpression prim = args[argIndex + 1] as PrimitiveExpression;
            if (prim == null)
                return actVal;

            // The primitive's value is taken as a string, and its braces are doubled so the
            // inlined text stays literal in the format string.
            actVal = (string)prim.PrimitiveValue;
            return DoubleUpTheCurlyBraces(actVal);
        }

        /// <summary>
        /// Emits each brace twice and every other character once. Example: "a{b}" becomes "a{{b}}".
        /// Null or empty input gives an empty string.
        /// </summary>
        private string DoubleUpTheCurlyBraces(string str) {
            string value = string.Empty;
            
            if (string.IsNullOrEmpty(str))
                return value;
            
            string ustr = str;
            for (int i = 0; i < ustr.Length; i++) {
                char c = ustr[i];
                if (c == '{' || c == '}')
                    value += c.ToString();
                value += c.ToString();
            }

            return value;
        }

        /// <summary>
        /// Same index shift as GetInlineExpressionValue: format item n is call argument n + 1. Null
        /// is returned when the call is too short.
        /// </summary>
        private Expression GetMethodCallArgument(LanguageElement methodCall, int argumentIndex) {
            if (methodCall == null)
                return null;
            
            ExpressionCollection args = GetMethodCallArguments(methodCall);
            if (args == null || (args.Count - 1 < argumentIndex + 1))
                return null;
            
            return args[argumentIndex + 1];
        }

        /// <summary>
        /// Only MethodCall and MethodCallExpression nodes carry arguments here. Any other element
        /// gives null, which the callers treat as not applicable.
        /// </summary>
        private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall) {
            if (methodCall == null)
                return null;

            if (methodCall is MethodCall)
                return ((MethodCall)methodCall).Arguments;
            else if (methodCall is MethodCallExpression)
                return ((MethodCallExpression)methodCall).Arguments;
            else
                return null;
        }

        /// <summary>
        /// With exactly two arguments (the format string and the one being inlined), no arguments
        /// would remain, so the whole call becomes a string expression. Otherwise the call is kept
        /// and edited.
        /// </summary>
        private LanguageElement GetNewElement(LanguageElement methodCall, string newFormatArgument, int argumentIndex) {
            if (methodCall == null || CodeRush.StrUtil.IsNullOrEmpty(newFormatArgument))
                return null;

            LanguageElement new_call = null;
            if (IsSingleFormatItemArgument(methodCall))
                new_call = FormatItemUtils.ConvertToStringExpression(newFormatArgument, _IsVerbatimString);
            else
                new_call = GetNewStringFormatCall(methodCall, newFormatArgument, argumentIndex);

            return new_call;
        }

        /// <summary>
        /// Reads the format string (which also sets _IsVerbatimString), finds the chosen argument
        /// index and returns the rewritten format text. The index goes out through argIndex so the
        /// caller can remove that argument. On failure it returns an empty string and -1.
        /// </summary>
        private string GetNewFormatArgument(LanguageElement methodCall, PrimitiveExpression active, SourcePoint caretPos, out int argIndex) {
            argIndex = -1;
            if (methodCall == null)
                return string.Empty;

            string formatArgument = FormatItemUtils.GetStringFormatArgument(methodCall, out _IsVerbatimString);
            ArrayList arguments = FormatItemUtils.GetAllStringFormatArguments(formatArgument);

            int selectedArgIndex = GetSelectedArgumentIndex(methodCall, arguments, active, caretPos);
            if (selectedArgIndex == -1)
                return string.Empty;

            argIndex = selectedArgIndex;

                return InlineActiveToFormatArguments(formatArgument, arguments, selectedArgIndex, methodCall);
        }

        /// <summary>
        /// Edits the given call node directly. The format string is swapped first, and then
        /// argument argumentIndex + 1 is removed.
        /// </summary>
        private LanguageElement GetNewStringFormatCall(LanguageElement methodCall, string newFormatArgument, int argumentIndex) {
            
            if (methodCall == null || CodeRush.StrUtil.IsNullOrEmpty(newFormatArgument))
                return null;

            ExpressionCollection args = GetMethodCallArguments(methodCall);
            if (args == null)
                return null;

            ReplaceFormatArgument(methodCall, newFormatArgument);
            RemoveInlinedArgument(methodCall, argumentIndex);
            return methodCall;
        }

        /// <summary>
        /// Walks outward through enclosing method calls, examining at most ten of them. It returns
        /// the result of CloneMethodCall on the first one recognised as a string format call, and
        /// that result is what later steps edit and regenerate.
        /// </summary>
        private LanguageElement GetParentStringFormatMethodCall(PrimitiveExpression active) {
            if (active == null)
                return null;

            int recursionCount = 10;       // don't get into an infinite loop
            
            LanguageElement lastElement = GetNextParentMethodCall(active);
            do {
                if (FormatItemUtils.IsStringFormatMethodCall(lastElement))
                    return FormatItemUtils.CloneMethodCall(lastElement);

                recursionCount--;
                lastElement = GetNextParentMethodCall(lastElement);
            }
            while (lastElement != null && recursionCount > 0);

            return null;
        }

        /// <summary>
        /// If the active primitive is not the format string itself, the argument's position in the
        /// call decides the index. Otherwise the format item under the caret decides it.
        /// </summary>
        private int GetSelectedArgumentIndex(LanguageElement methodCall, ArrayList arguments, PrimitiveExpression active, SourcePoint caretPos) {
            int argNo = -1;

            if (methodCall == null || arguments == null || active == null) 
                return argNo;

            LanguageElement formatElement = FormatItemUtils.GetStringFormatArgumentElement(methodCall);
            if (formatElement == null)
                return argNo;

            if (formatElement.Range != active.Range)
                return GetArgumentIndexFromArgument(methodCall, active);
            else
                return GetFormatItemArgumentIndex(arguments, active, caretPos);
        }

        private void InlineFormatItem(ref string newFormatArgument, FormatItem item, string activeValue) {
            // A null value, for example from a non-primitive or missing argument, leaves the
            // item in place rather than deleting it.
            if (activeValue == null)
                return;

            // Start is inclusive and End exclusive, so the whole item from brace to brace is
            // replaced.
            string strLeft = newFormatArgument.Substring(0, item.Start);
            string strRight = newFormatArgument.Substring(item.End);

            newFormatArgument = strLeft + activeValue + strRight;
        }

        /// <summary>
        /// Every occurrence of the chosen index is replaced, walking backwards so earlier offsets
        /// stay valid. The remaining higher indexes are then renumbered. Example: "{0}-{1}-{2}"
        /// with arguments "a", "b" and "c", inlining index 1, gives "{0}-b-{2}" and then
        /// "{0}-b-{1}".
        /// </summary>
        private string InlineActiveToFormatArguments(string formatArgument, ArrayList arguments, int selectedArgIndex, LanguageElement methodCall) {
            
            if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument) || arguments == null || arguments.Count == 0 || methodCall == null)
                return string.Empty;

            string actValStr = GetInlineExpressionValue(methodCall, selectedArgIndex);
  
            string testFormatArg = formatArgument;
            
            for (int i = arguments.Count - 1; i >= 0; i--) {
                FormatItem item = (FormatItem)arguments[i];
                if (item.Index == selectedArgIndex)
                    InlineFormatItem(ref testFormatArg, item, actValStr);
            }

            return DescreaseFormatItemIndexes(testFormatArg, selectedArgIndex);
        }

        /// <summary>
        /// True when the call has exactly two arguments: the format string plus one value.
        /// </summary>
        private bool IsSingleFormatItemArgument(LanguageElement methodCall) {
            if (methodCall == null)
                return false;

            ExpressionCollection args = GetMethodCallArguments(methodCall);
            if (args == null)
                return false;

            if (args.Count == 2)
                return true;
            else
                return false;
        
        }

        private void RemoveInlinedArgument(LanguageElement methodCall, int argumentIndex) {
            if (methodCall == null)
                return;

            // The + 1 skips the format string at position 0.
            int actualIndex = argumentIndex + 1;

            if (methodCall is MethodCall)
                ((MethodCall)methodCall).Arguments.RemoveAt(actualIndex);
            else if (methodCall is MethodCallExpression)
                ((MethodCallExpression)methodCall).Arguments.RemoveAt(actualIndex);
        }

        /// <summary>
        /// Empty text leaves the document untouched. Otherwise the old range is deleted, the new
        /// text inserted, the inserted range formatted and the caret placed at its start.
        /// </summary>
        private void ReplaceDocumentText(SourceRange range, string text) {
            if (CodeRush.StrUtil.IsNullOrEmpty(text))
                return;

            // The start point is cloned so the insertion point is a separate object before the
            // range's text is deleted.
            SourcePoint sourceStart = range.Start.Clone();

            TextDocument.DeleteText(range);
            SourceRange sourceRange = TextDocument.InsertText(sourceStart, text);
            SourceRange editRange = TextDocument.Format(sourceRange);

            CodeRush.Caret.MoveTo(editRange.Start);
        }

        private void ReplaceFormatArgument(LanguageElement methodCall, string newFormatArgument) {

            if (methodCall == null || CodeRush.StrUtil.IsNullOrEmpty(newFormatArgument))
                return;

            LanguageElement formatElement = FormatItemUtils.GetStringFormatArgumentElement(methodCall);

            // The new format text is rebuilt as a string expression in the same verbatim or
            // regular form as the original.
            methodCall.ReplaceDetailNode(formatElement, FormatItemUtils.ConvertToStringExpression(newFormatArgument, _IsVerbatimString));
        }

        private void ReplaceSourceElement(SourceRange range, LanguageElement element) {
            // The trailing line terminator of the generated code is stripped so an inline
            // expression does not gain a line break.
            string text = CodeRush.Language.GenerateElement(element);
            text = CodeRush.StrUtil.RemoveLastLineTerminator(text);
            ReplaceDocumentText(range, text);
        }

        /// <summary>
        /// Apply path: it repeats the lookup done for availability and then overwrites the old
        /// call's source range with the generated element.
        /// </summary>
        private void ApplyRefactoring(TextViewSelection selection, SourcePoint caretPos, PrimitiveExpression active) {
            if (selection == null || active == null)
                return;
            
            LanguageElement methodCall = GetParentStringFormatMethodCall(active);
            if (methodCall == null)
                return;

            int argIndex;
            string newFormatArgument = GetNewFormatArgument(methodCall, active, caretPos, out argIndex);
            
            LanguageElement newElement = GetNewElement(methodCall, newFormatArgument, argIndex);
            ReplaceSourceElement(methodCall.Range, newElement);
        }
        /// <summary>
        /// Clears cached state so each availability check reads the currently active document and
        /// language anew.
        /// </summary>
        private void InitializeFields() {
            _TextDocument = null;
            _ElementBuilder = null;
            _IsVerbatimString = false;
        }
        // CodeRush-generated code...
        #region Properties
        TextDocument TextDocument {
            // Resolves the active document on first use and reuses it until InitializeFields
            // clears it.
            get {
                if (_TextDocument == null)
                    _TextDocument = CodeRush.Documents.ActiveTextDocument;
                return _TextDocument;
            }
        }
        ElementBuilder ElementBuilder {
            // Resolves the element builder lazily, in the same way as TextDocument.
            get {
                if (_ElementBuilder == null)
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }
        #endregion

        #region Refactoring Provider Methods
        /// <summary>
        /// Fields are reset before every check so values cached for an earlier document or string
        /// are not reused.
        /// </summary>
        private void rpInlineFormatItem_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }
        private void rpInlineFormatItem_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextView.Selection, ea.Caret, ea.Element as PrimitiveExpression);
        }
        /// <summary>
        /// Builds the same replacement as the apply step without editing the document. The
        /// generated code is shown at the top of the old call, which is drawn struck through.
        /// </summary>
        private void rpInlineFormatItem_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            LanguageElement methodCall = GetParentStringFormatMethodCall(ea.Element as PrimitiveExpression);
            if (methodCall == null)
                return;

            int argIndex;
            string newFormatArgument = GetNewFormatArgument(methodCall, ea.Element as PrimitiveExpression, ea.Caret, out argIndex);
            LanguageElement newElement = GetNewElement(methodCall, newFormatArgument, argIndex);

            string generatedSource = CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(newElement));
            SourceRange oldSourceRange = methodCall.Range;

            ea.AddCodePreview(oldSourceRange.Top, generatedSource);
            ea.AddInsertSymbol(oldSourceRange.Top);
            ea.AddStrikethrough(oldSourceRange);
        }
        #endregion
    }
}
