/*
 * Registers an "Introduce Format Item" refactoring that turns the selected part of a string
 * literal into a format placeholder, passing the selected text as a new argument.
 * CheckAvailability clears the cached document, builder and selection range, then runs a chain of
 * checks; IsValidSelection stores the selection range in _SelectionRange as a side effect. Apply
 * and PreparePreview both go through IntroduceFormatItem, which records the selection start in
 * _SelectionStartOffset before the helpers read it. If the literal is already the format string of
 * a String.Format call, the call gets the next unused placeholder and an extra argument; otherwise
 * the literal is wrapped in a new String.Format call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;

using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.VSCore;
using System.Collections;

#region Introduce Format Item Plug-in
namespace Refactor_Strings
{
	public class IntroduceFormatItemPlugIn : StandardPlugIn
	{
		#region Plug-In Construction

		/// <summary>
		/// Runs InitializeComponent first so the designer-assigned texts are then overwritten by
		/// LoadUserInterfaceText.
		/// </summary>
		public IntroduceFormatItemPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Replaces the designer's name, description and action hint with the strings from the UI
		/// resources.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpIntroduceFormatItem.DisplayName = UI.IntroduceFormatItem.Name;
			rpIntroduceFormatItem.Description = UI.IntroduceFormatItem.Description;
			rpIntroduceFormatItem.ActionHintText = UI.IntroduceFormatItem.ActionHintText;
		}

		#endregion
		#region Plug-In Event Overrides
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntroduceFormatItemPlugIn));
			this.rpIntroduceFormatItem = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceFormatItem)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpIntroduceFormatItem
			// 
			this.rpIntroduceFormatItem.ActionHintText = "$Introduce Format Item";
			this.rpIntroduceFormatItem.ApplicationSphere.CodeMoving = false;
			this.rpIntroduceFormatItem.ApplicationSphere.CodeSimplification = false;
			this.rpIntroduceFormatItem.ApplicationSphere.MemberSignature = false;
			this.rpIntroduceFormatItem.AutoActivate = true;
			this.rpIntroduceFormatItem.AutoUndo = true;
			this.rpIntroduceFormatItem.CodeIssueMessage = null;
			this.rpIntroduceFormatItem.Description = resources.GetString("rpIntroduceFormatItem.Description");
			this.rpIntroduceFormatItem.Image = null;
			this.rpIntroduceFormatItem.NeedsSelection = false;
			this.rpIntroduceFormatItem.ParentMenu = null;
			this.rpIntroduceFormatItem.ProviderName = "Introduce Format Item";
			this.rpIntroduceFormatItem.Register = true;
			this.rpIntroduceFormatItem.RequiresSubMenuChoice = false;
			this.rpIntroduceFormatItem.SupportsAsyncMode = false;
			this.rpIntroduceFormatItem.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceFormatItem_CheckAvailability);
			this.rpIntroduceFormatItem.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpIntroduceFormatItem_LanguageSupported);
			this.rpIntroduceFormatItem.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceFormatItem_Apply);
			this.rpIntroduceFormatItem.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceFormatItem_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceFormatItem)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// The refactoring provider whose CheckAvailability, Apply, PreparePreview and
		/// LanguageSupported events are wired to the handlers at the end of the class.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpIntroduceFormatItem;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Lazily filled caches behind the TextDocument and ElementBuilder properties, cleared by
		/// InitializeFields on each availability check.
		/// </summary>
		private TextDocument _TextDocument;
		private ElementBuilder _ElementBuilder;
		/// <summary>
		/// Document offset where the selection begins, set by IntroduceFormatItem and read by
		/// GetSelectedTextStartIndex.
		/// </summary>
		private int _SelectionStartOffset;
		/// <summary>
		/// Selection range captured by IsValidSelection during the availability check and later
		/// used by GetNewStringFormatArgument to cut the literal.
		/// </summary>
		private SourceRange _SelectionRange;
		
		/// <summary>
		/// Maps the selection to a FormatItem whose positions are indexes into the literal's
		/// content, after the opening quote and any '@'. Example: a regular literal at offset 10
		/// with the selection starting at 15 gives 15 - 10 - 1 = 4.
		/// </summary>
		private FormatItem GetSelectionItemPoint(TextViewSelection selection, PrimitiveExpression active)
		{
			if (selection == null || active == null)
				return FormatItem.Empty;

			bool isVerbatim = StringHelper.IsVerbatimString(active.Name);
			int startOffset = active.Range.Start.Offset + (isVerbatim ? 1 : 0);
			int end = selection.LogicalRange.End.Offset;

			return new FormatItem(selection.LogicalRange.Start.Offset - startOffset - 1, end - startOffset - 1, 0);
		}

		/// <summary>
		/// Reports a clash when any existing format item and the selection contain one another, in
		/// either direction; null or empty input counts as no clash.
		/// </summary>
		private bool SelectionContainsArguments(ArrayList arguments, TextViewSelection selection, PrimitiveExpression active)
		{
			if (arguments == null || arguments.Count == 0 || selection == null || active == null)
				return false;

			FormatItem selectionItemPoint = GetSelectionItemPoint(selection, active);

			foreach (FormatItem argument in arguments)
				if (argument.Contains(selectionItemPoint) || selectionItemPoint.Contains(argument))
					return true;
			return false;
		}

		/// <summary>
		/// A literal outside any String.Format call has no format items, so that case counts as not
		/// selected.
		/// </summary>
		private bool ArgumentsNotSelected(TextViewSelection selection, PrimitiveExpression active)
		{
			if (selection == null || active == null)
				return false;

			LanguageElement parentStringFormatCall = GetParentStringFormatMethodCall(active);

			if (parentStringFormatCall == null)
				return true;

			string formatArgument = GetStringFormatArgument(parentStringFormatCall);
			var arguments = FormatItemUtils.GetAllStringFormatArguments(formatArgument);

			return !SelectionContainsArguments(arguments, selection, active);
		}

		/// <summary>
		/// The selection must start after the literal's first character and end before its end, and
		/// must not clash with existing format items.
		/// </summary>
		private bool IsValidSelection(TextViewSelection selection, PrimitiveExpression active)
		{
			if (selection == null || active == null)
				return false;

			if (!selection.Exists)
				return false;

			SourceRange range = active.Range;
			SourceRange selectionRange = _SelectionRange = selection.LogicalRange;

			return selectionRange.Start > range.Start && selectionRange.End < range.End && ArgumentsNotSelected(selection, active);
		}

		/// <summary>
		/// Both selection ends are converted to positions relative to the literal's start, quote
		/// included, and each must not fall inside an escape.
		/// </summary>
		private bool IsCorrectSelection(LanguageElement active, SourceRange selection)
		{
			if (active == null)
				return false;
			string activeValue = active.Name;
			bool isVerbatim = StringHelper.IsVerbatimString(activeValue);
			int start = selection.Start.Offset - active.Range.Start.Offset;
			int end = selection.End.Offset - active.Range.Start.Offset;

			return IsValidSplitString(activeValue, start, isVerbatim) && IsValidSplitString(activeValue, end, isVerbatim);
		}

		/// <summary>
		/// For verbatim strings and for Basic, a doubled quote is the escape, so a split between
		/// its two quotes is rejected; in every other case a split inside an escape sequence is
		/// rejected.
		/// </summary>
		private bool IsValidSplitString(string stringValue, int position, bool isVerbatim)
		{
			bool isCSharp = isVerbatim || CodeRush.Language.IsBasic;
			if (isCSharp && StringHelper.IsSplitDoubleQuotes(stringValue, position))
				return false;
			if (!isCSharp && StringHelper.IsSplitEscapeSequence(stringValue, position))
				return false;
			return true;
		}

		/// <summary>
		/// Checks run from cheapest to most specific; the first failing one returns None, and only
		/// a literal passing all of them yields Default.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			PrimitiveExpression active = ea.Element as PrimitiveExpression;
			if (!FormatItemUtils.IsValidExpressionType(active))
				return RefactoringAvailability.None;
			LanguageElement parentMethodCall = GetParentStringFormatMethodCall(active);
			if (parentMethodCall != null && GetStringFormatArgumentElement(parentMethodCall) == null)
				return RefactoringAvailability.None;

			if (!IsValidSelection(ea.TextView.Selection, active))
				return RefactoringAvailability.None;

			if (!IsCorrectSelection(active, ea.SelectionRange))
				return RefactoringAvailability.None;

			if (CodeRush.Language.IsNativeCPlusPlus)
				return RefactoringAvailability.None;

			if (active.GetParent(LanguageElementType.DelegateCall) != null)
				return RefactoringAvailability.None;

			if (active.GetParent(LanguageElementType.Attribute) != null)
				return RefactoringAvailability.None;

			return RefactoringAvailability.Default;
		}

		/// <summary>
		/// The parent is either a MethodCall or a MethodCallExpression, so it is cast to whichever
		/// applies; the selected text is added last as a string argument marked as selected.
		/// </summary>
		private void AddNewArgumentToStringFormat(LanguageElement parentMethodCall, string selectedText, bool isVerbatim)
		{
			if (parentMethodCall == null || CodeRush.StrUtil.IsNullOrEmpty(selectedText))
				return;
			if (parentMethodCall is MethodCall)
				((MethodCall)parentMethodCall).Arguments.Add(ConvertToStringExpression(selectedText, isVerbatim, true));
			else
				((MethodCallExpression)parentMethodCall).Arguments.Add(ConvertToStringExpression(selectedText, isVerbatim, true));
		}

		/// <summary>
		/// Scans forward from index and returns true only when a '}' is met before any '{'; an
		/// index at or past the end returns false.
		/// </summary>
		private bool ClosingBraceFollowsAfter(string formatArgument, int index)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
				return false;
			if (formatArgument.Length < index)
				return false;
			for (int i = index; i < formatArgument.Length; i++)
			{
				char currentChar = formatArgument[i];
				if (currentChar == '{')
					return false;
				if (currentChar == '}')
					return true;
			}
			return false;
		}

		/// <summary>
		/// Doubles every brace so literal text stays literal in a format string. Example: "a{b}"
		/// becomes "a{{b}}".
		/// </summary>
		private string ConvertArgumentsIfExist(string formatArgument)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
				return formatArgument;

			return formatArgument.Replace("{", "{{").Replace("}", "}}");
		}

		/// <summary>
		/// The new placeholder number is one above the highest existing one (-1 when there is none,
		/// giving {0}). The selected text is removed from the format string at its start index and
		/// the placeholder put in its place. Example: "Hello {0} world" with "world" selected
		/// becomes "Hello {0} " plus the marker and "{1}". isVerbatim is taken again from
		/// GetSelectedTextStartIndex, which reads the literal's source text.
		/// </summary>
		private void ConvertFormatArgument(ref string formatArgument, PrimitiveExpression active, string selectedText, out bool isVerbatim)
		{
			isVerbatim = false;
			if (active == null || CodeRush.StrUtil.IsNullOrEmpty(selectedText))
				return;

			isVerbatim = FormatItemUtils.IsVerbatimString(active);
			int index = GetTopParameterIndex(formatArgument);

			int startIndex = GetSelectedTextStartIndex(active, active.Range.Start.Offset, out isVerbatim);

			if (startIndex < 0)
				return;

			index++; // new index for new parameter that will be added to the format argument
			string firstPart = formatArgument.Substring(0, startIndex);
			string secondPart = formatArgument.Substring(startIndex + selectedText.Length);
			formatArgument = GetFormatArgument(firstPart, secondPart, index);
		}

		/// <summary>
		/// The format string is replaced before the new argument is appended, so both changes land
		/// on the same call element.
		/// </summary>
		private void ConvertMethodCall(ref LanguageElement parentMethodCall, string formatArgument, string selectedText, bool isVerbatim)
		{
			if (parentMethodCall == null || CodeRush.StrUtil.IsNullOrEmpty(formatArgument) || CodeRush.StrUtil.IsNullOrEmpty(selectedText))
				return;
			ReplaceFormatArgument(parentMethodCall, formatArgument, isVerbatim);
			AddNewArgumentToStringFormat(parentMethodCall, selectedText, isVerbatim);
		}

		/// <summary>
		/// Returns null when the call's format string cannot be read, which leaves the caller
		/// without a new element.
		/// </summary>
		private LanguageElement ConvertStringFormatMethodCall(LanguageElement parentMethodCall, PrimitiveExpression active, string selectedText)
		{
			if (parentMethodCall == null || active == null || CodeRush.StrUtil.IsNullOrEmpty(selectedText))
				return null;
			string formatArgument = GetStringFormatArgument(parentMethodCall);
			if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
				return null;

			bool isVerbatim;
			ConvertFormatArgument(ref formatArgument, active, selectedText, out isVerbatim);
			ConvertMethodCall(ref parentMethodCall, formatArgument, selectedText, isVerbatim);
			return parentMethodCall;
		}

		private Expression ConvertToStringExpression(string text)
		{
			return FormatItemUtils.ConvertToStringExpression(text, false, false);
		}

		private Expression ConvertToStringExpression(string text, bool isVerbatim, bool isSelected)
		{
			return FormatItemUtils.ConvertToStringExpression(text, isVerbatim, isSelected);
		}

		/// <summary>
		/// Reads the literal's source text, drops a leading '@' for verbatim strings, then removes
		/// the quotes.
		/// </summary>
		private string GetActiveValue(PrimitiveExpression active)
		{
			if (active == null)
				return string.Empty;
			string originalValue = TextDocument.GetText(active.Range);
			
			if (FormatItemUtils.IsVerbatimString(active))
				originalValue = originalValue.Substring(1);
			return CodeRush.StrUtil.RemoveQuotes(originalValue);
		}

		/// <summary>
		/// Puts the marker before the placeholder when there is leading text and after it when
		/// there is none. Example: "Hi ", 0, "" gives "Hi " + marker + "{0}", while "", 2, "x"
		/// gives "{2}" + marker + "x".
		/// </summary>
		private string GetFormatArgument(string firstPart, string secondPart, int index)
		{
			if (firstPart == null || secondPart == null)
				return string.Empty;
			string formatString;
			if (string.IsNullOrEmpty(firstPart))
				formatString = "{0}{{{1}}}{3}{2}";
			else
				formatString = "{0}{3}{{{1}}}{2}";
			return string.Format(formatString, firstPart, index, secondPart, TextCommands.Marker);
		}

		/// <summary>
		/// Splits the literal's value text around the selection line by line, with line numbers
		/// relative to the value's first line, starting at 1. On the first line the offset is
		/// measured from the value start; on later lines the selection offset minus one is used as
		/// the index. Lines before the start line are added whole, as are lines after the end line.
		/// </summary>
		private void CutSelectedString(string text, out string stringBeforeSelect, out string stringAfterSelect, SourceRange selection, SourceRange textRange)
		{
			SourcePoint selectionStart = selection.Start;
			SourcePoint selectionEnd = selection.End;
			SourcePoint textStart = textRange.Start;

			int startLineNumber = selectionStart.Line - textStart.Line + 1;
			int endLineNumber = selectionEnd.Line - textStart.Line + 1;

			int startOffset = startLineNumber > 1 ? selectionStart.Offset - 1 : selectionStart.Offset - textStart.Offset;
			int endOffset = endLineNumber > 1 ? selectionEnd.Offset - 1 : selectionEnd.Offset - textStart.Offset;

			stringBeforeSelect = string.Empty;
			for (int i = 1; i < startLineNumber; i++)
				stringBeforeSelect += CodeRush.StrUtil.GetLineText(text, i);
			string lineText = CodeRush.StrUtil.GetLineText(text, startLineNumber);
			stringBeforeSelect += lineText.Substring(0, startOffset);

			lineText = CodeRush.StrUtil.GetLineText(text, endLineNumber);
			stringAfterSelect = lineText.Substring(endOffset);
			for (int i = endLineNumber + 1; i <= CodeRush.StrUtil.CountLines(text); i++)
				stringAfterSelect += CodeRush.StrUtil.GetLineText(text, i);
		}

		/// <summary>
		/// Narrows the literal's range to its content by skipping the opening quote, and the '@'
		/// for verbatim strings, and dropping the closing quote.
		/// </summary>
		private SourceRange GetRangeValue(PrimitiveExpression active, bool isVerbatim)
		{
			SourceRange valueRange = active.Range;
			valueRange.Start.Offset += isVerbatim ? 2 : 1;
			valueRange.End.Offset--;
			return valueRange;
		}

		/// <summary>
		/// Builds the format string for a new String.Format call: the text around the selection has
		/// its braces doubled and {0} takes the selection's place. Example: "Hello world" with
		/// "world" selected gives "Hello " + marker + "{0}". When the start index is -1 the
		/// unquoted value is returned unchanged.
		/// </summary>
		private string GetNewStringFormatArgument(PrimitiveExpression active, string selectedText, out bool isVerbatim)
		{
			isVerbatim = StringHelper.IsVerbatimString(active.Name);
			if (active == null || CodeRush.StrUtil.IsNullOrEmpty(selectedText))
				return string.Empty;

			string stringValue = GetActiveValue(active);

			if (GetSelectedTextStartIndex(active, active.Range.Start.Offset, out isVerbatim) == -1)
				return stringValue;

			SourceRange valueRange = GetRangeValue(active, isVerbatim);

			string stringBeforeSelect;
			string stringAfterSelect;
			CutSelectedString(stringValue, out stringBeforeSelect, out stringAfterSelect, _SelectionRange, valueRange);
			stringBeforeSelect = ConvertArgumentsIfExist(stringBeforeSelect);
			stringAfterSelect = ConvertArgumentsIfExist(stringAfterSelect);

			return GetFormatArgument(stringBeforeSelect, stringAfterSelect, 0);
		}

		/// <summary>
		/// The new call takes the built format string as its first argument and the selected text
		/// as its second.
		/// </summary>
		private MethodCallExpression GetNewStringFormatMethodCall(PrimitiveExpression active, string selectedText)
		{
			if (active == null || CodeRush.StrUtil.IsNullOrEmpty(selectedText))
				return null;

			bool isVerbatim;

			string stringMethodCall = StringHelper.GetStringMethodCall("Format");
			MethodCallExpression methodCallExpression = ElementBuilder.BuildMethodCallExpression(stringMethodCall);
			string formatArgument = GetNewStringFormatArgument(active, selectedText, out isVerbatim);
			methodCallExpression.Arguments.Add(ConvertToStringExpression(formatArgument, isVerbatim, false));
			methodCallExpression.Arguments.Add(ConvertToStringExpression(selectedText, isVerbatim, true));

			return methodCallExpression;
		}

		/// <summary>
		/// Parses the integer that begins the text after a '{', returning 0 when the text is empty
		/// or no number is parsed.
		/// </summary>
		private int GetParameterIndex(string formatArgument)
		{
			int defaultValue = 0; // if selected string fully equals "{0}" format argument
			if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
				return defaultValue;
			return FormatItemUtils.ParseStringForInterger(formatArgument, defaultValue);
		}

		private LanguageElement GetParentStringFormatMethodCall(PrimitiveExpression active)
		{
			return FormatItemUtils.GetParentStringFormatMethodCall(active);
		}

		private string GetSelectedText(TextViewSelection selection)
		{
			if (selection == null)
				return string.Empty;

			return TextDocument.GetText(selection.LogicalRange);
		}

		/// <summary>
		/// Turns _SelectionStartOffset into an index within the literal's content: minus one for
		/// the opening quote and one more for a verbatim '@'. Example: @"abc" at offset 20 with the
		/// selection at 23 gives 23 - 20 - 1 - 1 = 1, the 'b'.
		/// </summary>
		private int GetSelectedTextStartIndex(PrimitiveExpression active, int activeElementOffset, out bool isVerbatim)
		{
			
			isVerbatim = false;
			int startIndex = _SelectionStartOffset - activeElementOffset - 1;

			if (active == null)
				return startIndex;
			string primativeText = TextDocument.GetText(active.Range);

			isVerbatim = FormatItemUtils.IsVerbatimString(primativeText);
			if (isVerbatim)
				return startIndex - 1;
			else
				return startIndex;
		}

		private string GetStringFormatArgument(LanguageElement parentMethodCall)
		{
			bool isFormatCall;
			return FormatItemUtils.GetStringFormatArgument(parentMethodCall, out isFormatCall);
		}

		private PrimitiveExpression GetStringFormatArgumentElement(LanguageElement parentMethodCall)
		{
			return FormatItemUtils.GetStringFormatArgumentElement(parentMethodCall);
		}

		/// <summary>
		/// Returns the highest placeholder number in the format string, or -1 if there is none.
		/// "{{" is skipped as an escaped brace. Example: "{0} and {{x}} and {2}" gives 2.
		/// </summary>
		private int GetTopParameterIndex(string formatArgument)
		{
			int lastParameterIndex = -1;
			if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
				return lastParameterIndex;

			for (int i = 0; i < formatArgument.Length; i++)
			{
				char currentChar = formatArgument[i];
				char nextChar = i + 1 < formatArgument.Length ? formatArgument[i + 1] : default(char);

				if (currentChar == '{' && nextChar == '{')
					i++;
				else if (currentChar == '{' && i + 1 < formatArgument.Length)
				{
					int parameterIndex = GetParameterIndex(formatArgument.Substring(i + 1));
					if (parameterIndex > lastParameterIndex)
						lastParameterIndex = parameterIndex;
				}
			}
			return lastParameterIndex;
		}

		private bool ParentCallIsStringFormat(PrimitiveExpression active)
		{
			if (active == null)
				return false;
			return GetParentStringFormatMethodCall(active) != null;
		}

		/// <summary>
		/// Empty text leaves the document untouched. The start point is copied before the deletion
		/// so the insertion goes where the old text began.
		/// </summary>
		private void ReplaceDocumentText(SourceRange range, string text)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return;
			SourcePoint start = range.Start.Clone();
			TextDocument.DeleteText(range);
			StringHelper.InsertText(text, TextDocument, start);
		}

		/// <summary>
		/// Swaps the call's existing format-string node for a new string expression built from the
		/// rewritten text.
		/// </summary>
		private void ReplaceFormatArgument(LanguageElement parentMethodCall, string formatArgument, bool isVerbatim)
		{
			if (parentMethodCall == null || CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
				return;
			LanguageElement formatElement = GetStringFormatArgumentElement(parentMethodCall);
			parentMethodCall.ReplaceDetailNode(formatElement, ConvertToStringExpression(formatArgument, isVerbatim, false));
		}

		/// <summary>
		/// Turns the element into source text without its trailing line terminator, then puts it in
		/// place of the range.
		/// </summary>
		private void ReplaceSourceElement(SourceRange range, LanguageElement element)
		{
			string elementSourceText = CodeRush.Language.GenerateElement(element);
			elementSourceText = CodeRush.StrUtil.RemoveTrailingLineTerminator(elementSourceText);
			ReplaceDocumentText(range, elementSourceText);
		}

		/// <summary>
		/// Inside a String.Format call, the whole call is rewritten and replaced; otherwise only
		/// the literal is replaced by a new call. _SelectionStartOffset is set here because both
		/// paths read it.
		/// </summary>
		private void IntroduceFormatItem(TextViewSelection selection, PrimitiveExpression active, out SourceRange replaceRange, out LanguageElement newElement)
		{
			replaceRange = SourceRange.Empty;
			newElement = null;
			if (selection == null)
				return;
			string selectedText = GetSelectedText(selection);

			_SelectionStartOffset = selection.LogicalRange.Start.Offset;

			if (ParentCallIsStringFormat(active))
			{
				LanguageElement parentMethodCall = GetParentStringFormatMethodCall(active);
				replaceRange = parentMethodCall.Range;
				newElement = ConvertStringFormatMethodCall(parentMethodCall, active, selectedText);
			}
			else
			{
				replaceRange = active.Range;
				newElement = GetNewStringFormatMethodCall(active, selectedText);
			}
		}

		/// <summary>
		/// After the edit, CodeRush is asked to declare a reference to the System namespace, where
		/// String is found.
		/// </summary>
		private void ApplyRefactoring(TextViewSelection selection, PrimitiveExpression active)
		{
			if (selection == null || active == null)
				return;

			SourceRange replaceRange;
			LanguageElement newElement;
			IntroduceFormatItem(selection, active, out replaceRange, out newElement);

			ReplaceSourceElement(replaceRange, newElement);

			CodeRush.Source.DeclareNamespaceReference("System");
		}

		/// <summary>
		/// Resets the caches at each availability check so the document and builder of the current
		/// view are fetched again.
		/// </summary>
		private void InitializeFields()
		{
			_TextDocument = null;
			_ElementBuilder = null;
			_SelectionRange = SourceRange.Empty;
		}

		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}

		private ElementBuilder ElementBuilder
		{
			get 
			{
				if (_ElementBuilder == null)
					_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}

		/// <summary>
		/// Availability must be checked before Apply or PreparePreview, since this check stores the
		/// selection range they use.
		/// </summary>
		private void rpIntroduceFormatItem_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		private void rpIntroduceFormatItem_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea.TextView.Selection, ea.Element as PrimitiveExpression);
		}

		/// <summary>
		/// Runs the same conversion as Apply without editing the document. The generated text is
		/// shown at the top of the range being replaced, with preview tags, the marker and a final
		/// line terminator removed, and the old code struck through.
		/// </summary>
		private void rpIntroduceFormatItem_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			SourceRange replaceRange;
			LanguageElement newElement;
			IntroduceFormatItem(ea.TextView.Selection, ea.Element as PrimitiveExpression, out replaceRange, out newElement);
			if (newElement == null)
				return;

			LanguageElement parentMethodCall = FormatItemUtils.GetParentStringFormatMethodCall(ea.Element as PrimitiveExpression);

			string strPreview = CodeRush.Language.GenerateElement(newElement);

			SourceRange activeRange = ea.Element.Range;
			if (parentMethodCall != null)
				activeRange = parentMethodCall.Range;

			CodeRush.StrUtil.RemoveTagsForPreview(ref strPreview);
			strPreview = strPreview.Replace(TextCommands.Marker, string.Empty);

			if (CodeRush.StrUtil.EndsWithLineTerminator(strPreview))
				strPreview = CodeRush.StrUtil.RemoveLastLineTerminator(strPreview);

			ea.AddCodePreview(activeRange.Top, strPreview);
			ea.AddInsertSymbol(activeRange.Top);
			ea.AddStrikethrough(activeRange);
		}

		/// <summary>
		/// Marks the refactoring as handled for every language except JavaScript.
		/// </summary>
		private void rpIntroduceFormatItem_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = !CodeRush.Language.IsJavaScriptLanguage(ea.LanguageID);
		}
	}
}
#endregion
