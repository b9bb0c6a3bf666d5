/*
 * Adds a "Split String" refactoring that splits a string literal at the caret, or around a
 * selection, by inserting a closing quote, a concatenation operator and an opening quote. The
 * designer-built RefactoringProvider connects four handlers. CheckAvailability requires a string
 * literal with every position strictly inside its content and not splitting a doubled quote or
 * escape sequence. PreparePreview builds the edited literal in memory and shows it over the
 * struck-through original, and Apply edits the document. Basic uses & and other languages +,
 * verbatim literals reopen with @, and JavaScript reuses the literal's own quote character.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Strings { 
	public class SplitStringLiteralPlugIn : StandardPlugIn {
		#region Constants
		private const string STR_Plus = "+";
		private const string STR_PlusVB = "&";
		private const string STR_Space = " ";
		private const string STR_Verbatim = "@";
		private const string STR_JavaQuote = "'";
		private const string STR_DoubleQuote = "\"";
		#endregion 

		#region Initialize / Finalize
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Wrapping text such as " + " in quotes yields a piece that closes the current literal and
		/// opens a new one. Example: "abcd" with the caret after b becomes "ab" + "cd".
		/// </summary>
		private string AddQuotes(PrimitiveExpression stringLiteral, string str) {
			if (CodeRush.Language.IsJavaScript) {
				string quoteType = GetQuoteType(stringLiteral);
				return quoteType + str + quoteType;
			} else {
				return CodeRush.StrUtil.AddQuotes(str);
			}
		}

		/// <summary>
		/// Defaults to the single quote when there is no literal text; otherwise it copies the
		/// literal's first character.
		/// </summary>
		private string GetQuoteType(PrimitiveExpression stringLiteral) {
			if (stringLiteral == null || string.IsNullOrEmpty(stringLiteral.Name))
				return STR_JavaQuote;

			if (stringLiteral.Name.StartsWith(STR_JavaQuote))
				return STR_JavaQuote;

			return STR_DoubleQuote;
		}

		/// <summary>
		/// Verbatim and Basic literals escape quotes by doubling, so a position inside a doubled
		/// quote is refused. Other literals refuse a position inside an escape sequence.
		/// </summary>
		private bool IsValidSplitString(string stringValue, int position, bool isVerbatim) {
			bool basicStringLiteral = isVerbatim || CodeRush.Language.IsBasic;

			//basic string or verbatim string literal
			if (basicStringLiteral && StringHelper.IsSplitDoubleQuotes(stringValue, position))
				return false;

			//not basic string literal
			if (!basicStringLiteral && StringHelper.IsSplitEscapeSequence(stringValue, position))
				return false;

			return true;
		}
		private void InsertPlusString(PrimitiveExpression stringLiteral, bool selectionExists, SourceRange selection, SourcePoint caret, bool isVerbatim, TextDocument textDocument) {
			if (selectionExists) {
				InsertPlusInScopeSelection(stringLiteral, selection, isVerbatim, textDocument);
			} else {
				InsertPlusInCaretPosition(stringLiteral, caret, isVerbatim, textDocument);
			}
		}

		/// <summary>
		/// The Caret text command sits between the leading space and the operator. The inserted
		/// text therefore reads: quote, space, caret marker, operator, space, optional @, quote.
		/// </summary>
		private void InsertPlusInCaretPosition(PrimitiveExpression stringLiteral, SourcePoint caret, bool isVerbatim, TextDocument textDocument) {

			string plus = CodeRush.Language.IsBasic ? STR_PlusVB : STR_Plus;
			string sInsert = STR_Space + DevExpress.ZenmeRix.Constants.TextCommands.Caret + plus + STR_Space;
			sInsert += isVerbatim ? STR_Verbatim : string.Empty;
			sInsert = AddQuotes(stringLiteral, sInsert);
			SourcePoint insertionPoint = caret.Clone();

			StringHelper.InsertText(sInsert, textDocument, insertionPoint);
		}

		/// <summary>
		/// The selection is wrapped with a start piece before it and an end piece after it, which
		/// yields three strings. Example: "ab[cd]ef" becomes "ab" + "cd" + "ef". The start piece
		/// carries the Caret marker and the end piece the BlockAnchor marker.
		/// </summary>
		private void InsertPlusInScopeSelection(PrimitiveExpression stringLiteral, SourceRange selection, bool isVerbatim, TextDocument textDocument) {

			SourcePoint startOfSelection = selection.Start.Clone();
			SourcePoint endOfSelection = selection.End.Clone();

			string plus = CodeRush.Language.IsBasic ? STR_PlusVB : STR_Plus;

			string sIsertStart = STR_Space + plus + STR_Space + DevExpress.ZenmeRix.Constants.TextCommands.Caret;
			sIsertStart += isVerbatim ? STR_Verbatim : string.Empty;
			sIsertStart = AddQuotes(stringLiteral, sIsertStart);

			string sIsertEnd = DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor + STR_Space + plus + STR_Space;
			sIsertEnd += isVerbatim ? STR_Verbatim : string.Empty;
			sIsertEnd = AddQuotes(stringLiteral, sIsertEnd);


			//new text
			string newText = sIsertStart + textDocument.GetText(startOfSelection, endOfSelection) + sIsertEnd;

			//delete ALL old text
			textDocument.DeleteText(startOfSelection, endOfSelection);

			StringHelper.InsertText(newText, textDocument, startOfSelection);
		}

		/// <summary>
		/// Gives the same operator text as the caret case but without text-command markers, since
		/// it is used only for the preview.
		/// </summary>
		private string GetInsertionString(PrimitiveExpression stringLiteral, bool isVerbatim) {
			//InsertPlusString
			string plus = CodeRush.Language.IsBasic ? STR_PlusVB : STR_Plus;
			string strInsertion = STR_Space + plus + STR_Space;
			strInsertion += isVerbatim ? STR_Verbatim : string.Empty;
			return AddQuotes(stringLiteral, strInsertion);
		}

		/// <summary>
		/// With a selection, the end is edited before the start. Inserting at the start first would
		/// shift the end's offset on a shared line.
		/// </summary>
		private string GetStringPreview(LanguageElement active, bool selectionExists, SourcePoint caret, SourceRange selection, TextDocument textDocument) {
			if (active == null)
				return string.Empty;

			string strPreview = textDocument.GetText(active.Range.Start, active.Range.End);
			bool verbatimString = StringHelper.IsVerbatimString(active.Name);

			string insertionPlus = GetInsertionString(active as PrimitiveExpression, verbatimString);

			if (selectionExists) {
				strPreview = InsertPlusInPreviewString(strPreview, insertionPlus, active.Range.Start, selection.End);
				strPreview = InsertPlusInPreviewString(strPreview, insertionPlus, active.Range.Start, selection.Start);
			} else {
				strPreview = InsertPlusInPreviewString(strPreview, insertionPlus, active.Range.Start, caret);
			}

			return strPreview;
		}

		private string InsertPlusInPreviewString(string strPreview, string plusString, SourcePoint startElement, SourcePoint insertionPoint) {
			int insertionLine = insertionPoint.Line - startElement.Line + 1;
			int insertionOffset = insertionLine > 1 ? insertionPoint.Offset - 1 : insertionPoint.Offset - startElement.Offset;

			string firstLinesText = string.Empty;
			//lines that do not need to be changed
			for (int index = 1; index < insertionLine; index++)
				firstLinesText += CodeRush.StrUtil.GetLineText(strPreview, index);

			string insertionLineText = CodeRush.StrUtil.GetLineText(strPreview, insertionLine);
			insertionLineText = insertionLineText.Insert(insertionOffset, plusString);
			firstLinesText += insertionLineText;

			//rest of lines that do not need to be changed
			for (int index = insertionLine + 1; index <= CodeRush.StrUtil.CountLines(strPreview); index++)
				firstLinesText += CodeRush.StrUtil.GetLineText(strPreview, index);

			return firstLinesText;
		}

		/// <summary>
		/// The strict comparisons reject the adjusted boundaries themselves. Verbatim literals skip
		/// two characters at the start, for the @ and the quote.
		/// </summary>
		private bool IsCorrectPosition(LanguageElement element, SourcePoint position, bool isVerbatim) {
			SourcePoint start, end;
			start = element.Range.Start.Clone();
			end = element.Range.End.Clone();

			//element.Range.Start always points to the first "
			//and element.Range.End always points to the last "
			//Steps: 1. Increment start to not point to the "
			//       2. Decrement end to not point to the "
			start.Offset += (isVerbatim ? 2 : 1);
			end.Offset--;

			return position > start && position < end;
		}

		private bool IsValidPosition(LanguageElement element, SourcePoint position) {
			// it is a set of string literal separated by spaces.
			//"aaa" "bbb" "ccc"
			//the primitive has string literal Name -> "aaa"

			//Primitive Name does not include verbatim string ahead
			//Name = "Hello"
			//active for @ or for " are the same


			string primitiveName = element.Name;
			bool verbatimString = StringHelper.IsVerbatimString(primitiveName);

			//Primitive contains the verbatim string
			//we have to check if the position points to a possible segment separator
			if (!IsCorrectPosition(element, position, verbatimString))
				return false;

			// The offset is measured from the literal's first character, quotes included, which
			// matches Name as passed to IsValidSplitString.
			int offset = position.Offset - element.Range.Start.Offset;
			return IsValidSplitString(primitiveName, offset, verbatimString);
		}

		private bool IsAvailable(LanguageElement element, bool selectionExists, SourceRange selection, SourcePoint caret) {
			PrimitiveExpression active = element as PrimitiveExpression;

			if (active == null || active.PrimitiveType != PrimitiveType.String)
				return false;

			// With a selection, both ends and the caret must all be valid split points.
			if (selectionExists) {
				if (!IsValidPosition(active, selection.Start) || !IsValidPosition(active, selection.End))
					return false;
			}

			return IsValidPosition(active, caret);
		}
		#endregion

		#region Event Handlers
		private void rpSplitStringLiteral_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret);
		}

		private void rpSplitStringLiteral_Apply(object sender, ApplyContentEventArgs ea) {
			PrimitiveExpression active = ea.Element as PrimitiveExpression;

			if (active == null)
				return;

			bool isSelectionExists = ea.Selection.Exists;
			SourceRange selection = ea.SelectionRange;
			SourcePoint caret = ea.Caret;

			bool verbatimString = StringHelper.IsVerbatimString(active.Name);

			InsertPlusString(active, isSelectionExists, selection, caret, verbatimString, ea.TextDocument);
		}

		private void rpSplitStringLiteral_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			string strPreview = GetStringPreview(ea.Element, ea.Selection.Exists, ea.Caret, ea.SelectionRange, ea.TextDocument);

			// An empty preview only happens when there is no element, and then nothing is shown.
			if (string.IsNullOrEmpty(strPreview))
				return;

			//Strikethrough the old text.
			SourceRange strLiteralRange = ea.Element.Range.Clone();
			ea.AddCodePreview(strLiteralRange.Top, strPreview);
			ea.AddStrikethrough(strLiteralRange);
		}

		private void rpSplitStringLiteral_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Native C++ is the only language excluded.
			ea.Handled = !CodeRush.Language.IsNativeCPlusPlus;
		}
		#endregion

		#region Constructor
		/// <summary>
		/// InitializeComponent must run first because it creates rpSplitStringLiteral.
		/// LoadUserInterfaceText then replaces the designer-set Description with the text from
		/// SplitString.
		/// </summary>
		public SplitStringLiteralPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText() {
			rpSplitStringLiteral.DisplayName = SplitString.Name;
			rpSplitStringLiteral.Description = SplitString.Description;
		} 
		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			// The container owns the provider, because the provider was created with
			// this.components.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// BeginInit and EndInit bracket the property setup. The provider registers itself, does
		/// not run asynchronously, and receives the four handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpSplitStringLiteral = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitStringLiteral)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpSplitStringLiteral
			// 
			this.rpSplitStringLiteral.ActionHintText = "";
			this.rpSplitStringLiteral.AutoActivate = true;
			this.rpSplitStringLiteral.AutoUndo = true;
			this.rpSplitStringLiteral.Description = "Splits a string at the caret into two or three strings, based on the caret position" +
					" (or a selection) contained within the string.";
			this.rpSplitStringLiteral.ProviderName = "Split String";
			this.rpSplitStringLiteral.Register = true;
			this.rpSplitStringLiteral.SupportsAsyncMode = false;
			this.rpSplitStringLiteral.LanguageSupported += new LanguageSupportedEventHandler(this.rpSplitStringLiteral_LanguageSupported);
			this.rpSplitStringLiteral.Apply += new ApplyRefactoringEventHandler(this.rpSplitStringLiteral_Apply);
			this.rpSplitStringLiteral.CheckAvailability += new CheckAvailabilityEventHandler(this.rpSplitStringLiteral_CheckAvailability);
			this.rpSplitStringLiteral.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpSplitStringLiteral_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitStringLiteral)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Fields
		private IContainer components;
		private RefactoringProvider rpSplitStringLiteral;
		#endregion
	}
}
