/*
 * Replaces Visual Studio's Format Document and Format Selection commands, and C# formatting after
 * typing '}' or ';', with CodeRush-generated code whenever the "Adjust code style on autoformat"
 * rule is enabled for the file's language. Init subscribes the event handlers, and each handler
 * asks NeedToAdjustCodeStyle first. That check also switches off the Visual Studio C# completion
 * triggers while the rule is on, keeps their old values, and writes them back when the rule is off
 * or at CleanUp. FormatRange regenerates the smallest suitable element, tokenizes the generated
 * and the current text, and if the tokens match it writes only the whitespace differences back in
 * one undo step. _ExecutingFormating blocks nested formatting while that runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obj = System.Object;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.CodeRush.StructuralParser.CodeStyle;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.ZenmeRix.CodeStyle;
using DevExpress.ZenmeRix.TextBuffers;
using Property = EnvDTE.Property;

namespace DorbeVia.Formatting
{
	public class VSIntegration
	{
		/// <summary>
		/// A pending buffer edit: the range to overwrite and the whitespace text taken from the
		/// generated code.
		/// </summary>
		private class FormatOperation
		{
			public SourceRange Range;
			public string Value;
			public FormatOperation(SourceRange range, string value)
			{
				Range = range;
				Value = value;
			}
			public override string ToString()
			{
				return String.Format("{0} - '{1}'", Range, Value);
			}
		}
		ICodeStyleServices _StyleService;
		/// <summary>
		/// Per language, the previous values of the Visual Studio options this class overwrote,
		/// keyed by option name; an entry exists only while the adjust rule is seen as enabled.
		/// </summary>
		Dictionary<ParserLanguageID, Dictionary<string, Obj>> _StoredVSSettings = new Dictionary<ParserLanguageID, Dictionary<string, Obj>>();
		/// <summary>
		/// True while FormatRange runs; NeedToAdjustCodeStyle then returns false, so events raised
		/// by its own buffer edits don't start another format.
		/// </summary>
		bool _ExecutingFormating;

		public VSIntegration(ICodeStyleServices styleServise)
		{
			_StyleService = styleServise;
		}

		/// <summary>
		/// Returns false for null input, missing services, Razor files, a format already running,
		/// or a language without rules; otherwise it returns the enabled state of the adjust rule.
		/// Each call that gets this far also syncs the stored Visual Studio settings with that
		/// state.
		/// </summary>
		bool NeedToAdjustCodeStyle(SourceFile file)
		{
			if (file == null || _StyleService == null || _StyleService.Formatting == null || _ExecutingFormating)
				return false;
			if (SourceModelUtils.IsRazorFile(file))
				return false;
			ParserLanguageID language = ParserLanguage.FromFileExtension(Path.GetExtension(file.Name));
			FormattingRuleCollection rules = _StyleService.Formatting.GetRules(language);
			if (rules == null)
				return false;
			BaseFormattingRule rule = rules["Adjust code style on autoformat"];
			bool enabled = rule != null && rule.Enabled;
			StoreVsSettingsIfNeeded(enabled, language);
			return enabled;
		}

		/// <summary>
		/// When enabled, it sets the C# completion triggers to 0 and keeps their earlier values.
		/// AddVSPropertyValues skips names already stored, so repeated calls keep the first,
		/// original values rather than the zeros written before. When disabled, it writes the
		/// stored values back and drops the entry.
		/// </summary>
		void StoreVsSettingsIfNeeded(bool enabled, ParserLanguageID language)
		{
			if (_StoredVSSettings == null)
				return;
			if (enabled)
			{
				Dictionary<string, Obj> settings = new Dictionary<string, Obj>();
				if (_StoredVSSettings.ContainsKey(language))
					settings = _StoredVSSettings[language];

				if (language == ParserLanguageID.CSharp)
				{
					AddVSPropertyValues(settings, "CSharp-Specific", "Formatting_TriggerOnBlockCompletion", (UInt32)0);
					AddVSPropertyValues(settings, "CSharp-Specific", "Formatting_TriggerOnStatementCompletion", (UInt32)0);
				}

				// The dictionary is added only on the first call; later calls update the existing
				// one in place.
				if (!_StoredVSSettings.ContainsKey(language))
					_StoredVSSettings.Add(language, settings);
			}
			else
			{
				RestoreVSSettings(language);
				_StoredVSSettings.Remove(language);
			}
		}
		/// <summary>
		/// Only C# settings are ever stored, so only the CSharp-Specific category is restored.
		/// </summary>
		void RestoreVSSettings(ParserLanguageID language)
		{
			if (_StoredVSSettings == null || !_StoredVSSettings.ContainsKey(language))
				return;
			Dictionary<string, Obj> settings = _StoredVSSettings[language];
			if (language == ParserLanguageID.CSharp)
				RestoreVSSettings(settings, "CSharp-Specific");
		}
		/// <summary>
		/// Writes each stored value back into the TextEditor options of the category. A DTE
		/// exception stops the loop and is swallowed, so restoring never throws.
		/// </summary>
		void RestoreVSSettings(Dictionary<string, Obj> storedSettings, string category)
		{
			if (storedSettings == null)
				return;
			try
			{
				EnvDTE.DTE app = CodeRush.ApplicationObject;
				EnvDTE.Properties properties = app.get_Properties("TextEditor", category);
				if (properties == null)
					return;
				foreach (KeyValuePair<string, Obj> pair in storedSettings)
				{
					EnvDTE.Property property = properties.Item(pair.Key);
					if (property != null)
						property.Value = pair.Value;
				}
			}
			catch { }
		}
		/// <summary>
		/// Sets the option to newValue and records its prior value under the option name. Nothing
		/// is recorded if the read returned null or the name is already present.
		/// </summary>
		void AddVSPropertyValues(Dictionary<string, Obj> properties, string category, string property, Obj newValue)
		{
			if (properties == null || String.IsNullOrEmpty(category) || String.IsNullOrEmpty(property))
				return;
			Obj value = GetVSPropertyValue(category, property, newValue);
			if (value != null && !properties.ContainsKey(property))
				properties.Add(property, value);
		}
		/// <summary>
		/// Swaps the option's value: it reads the old value, assigns newValue and returns the old
		/// one. It returns null when the category or property is missing or any DTE call throws.
		/// </summary>
		Obj GetVSPropertyValue(string category, string name, Obj newValue)
		{
			try
			{
				EnvDTE.DTE app = CodeRush.ApplicationObject;
				EnvDTE.Properties properties = app.get_Properties("TextEditor", category);
				if (properties == null)
					return null;
				Property property = properties.Item(name);
				if (property == null)
					return null;
				Obj value = property.Value;
				property.Value = newValue;
				return value;
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Regenerates the element's code through CodeRush in the file's language, with indentation
		/// computed. Returns an empty string for null input or an unknown language.
		/// </summary>
		string GenerateElement(SourceFile file, LanguageElement element, GenArgs args)
		{
			if (file == null || element == null || args == null)
				return String.Empty;
			string languageID = CodeRush.Language.GetFileLanguageID(file);
			if (String.IsNullOrEmpty(languageID))
				return String.Empty;
			args.LanguageId = languageID;
			args.CalculateIndent = true;
			return CodeRush.Language.GenerateElement(element, args);
		}
		/// <summary>
		/// Formats the whole active file; FormatCurrentSelection below formats only the active
		/// view's selection.
		/// </summary>
		void FormatCurrentDocument()
		{
			SourceFile file = CodeRush.Source.ActiveSourceFile;
			if (file == null)
				return;
			FormatRange(file, file.Range);
		}
		void FormatCurrentSelection()
		{
			SourceFile file = CodeRush.Source.ActiveSourceFile;
			if (file == null)
				return;
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			FormatRange(file, view.Selection.Range);
		}
		/// <summary>
		/// Core path: trim the range, pick the element to regenerate, and compare the generated
		/// text with the buffer text over whole lines. Whitespace edits are applied only when the
		/// token streams match; in that case it returns true, even if no edits were needed.
		/// </summary>
		bool FormatRange(SourceFile file, SourceRange range, ITextBuffer buffer)
		{
			if (file == null || buffer == null)
				return false;
			// Skipping leading and trailing whitespace makes GetNodeAt land on code rather than on
			// the space around it.
			SourceRange correctRange = CorrectFormatRange(range, buffer);
			// The flag is set before any buffer work, and finally clears it on every exit,
			// including early returns and exceptions.
			_ExecutingFormating = true;
			try
			{
				LanguageElement updateNode = GetUpdateNode(file, correctRange);
				if (updateNode == null)
					return false;
				string text = GenerateElement(file, updateNode, new GenArgs(true));
				string currentText = buffer.GetLine(updateNode.Range.End.Line);
				SourceRange rangeToReplace = new SourceRange(updateNode.Range.Start.Line, 1, updateNode.Range.End.Line, currentText.Length + 1);
				IHasAttributes attrElement = updateNode as IHasAttributes;
				// When attribute sections start above the node, the range is moved back to the
				// start of the earliest one, so the source text covers the same attribute lines.
				if (attrElement != null)
				{
					foreach (DevExpress.CodeRush.StructuralParser.Attribute attribute in attrElement.Attributes)
					{
						AttributeSection section = attribute.Parent as AttributeSection;
						if (section != null && rangeToReplace.Start > section.Range.Start)
							rangeToReplace.Start = new SourcePoint(section.StartLine, 1);
					}
				}
				string currCodeRushText = buffer.GetText(rangeToReplace);

				bool isMergingSuccessful;
				// rangeToReplace.Start is the point used to map token positions inside the
				// extracted text back to buffer coordinates.
				List<FormatOperation> merges = GetMerge(file, rangeToReplace.Start, text, currCodeRushText, out isMergingSuccessful);
				// A mismatch means the generated code differs in more than whitespace, so the
				// buffer is left untouched.
				if (!isMergingSuccessful)
					return false;
				ApplyFormatting(buffer, merges);
				return true;
			}
			finally
			{
				_ExecutingFormating = false;
			}
		}
		/// <summary>
		/// Moves the start past leading whitespace, but only when the range starts at column 1, and
		/// pulls the end back by the trailing whitespace on the end line. For example, a start of
		/// (3,1) on the line "    int x;" becomes (3,5), and an end offset of 5 on the line "x;  "
		/// becomes 3.
		/// </summary>
		SourceRange CorrectFormatRange(SourceRange range, ITextBuffer buffer)
		{
			SourceRange result = range;

			if (range.Start.Offset == 1)
			{
				string line = buffer.GetLine(range.Start.Line);
				string trimmedLine = line.TrimStart();
				if (line.Length > trimmedLine.Length)
					result = new SourceRange(result.Start.Line, result.Start.Offset + (line.Length - trimmedLine.Length), result.End.Line, result.End.Offset);
			}
			string lineEnd = buffer.GetLine(range.End.Line);
			string trimmedLineEnd = lineEnd.TrimEnd();
			if (lineEnd.Length > trimmedLineEnd.Length)
				result = new SourceRange(result.Start.Line, result.Start.Offset, result.End.Line, result.End.Offset - (lineEnd.Length - trimmedLineEnd.Length));
			return result;
		}
		/// <summary>
		/// Operations are produced in text order and applied from last to first, so each edit
		/// leaves the coordinates of the earlier ranges valid. All edits form one "Formatting" undo
		/// step, and EndUpdate runs even if an edit throws.
		/// </summary>
		void ApplyFormatting(ITextBuffer buffer, List<FormatOperation> formatOperations)
		{
			CodeRush.UndoStack.BeginUpdate("Formatting");
			try
			{
				for (int i = formatOperations.Count - 1; i >= 0; i--)
				{
					FormatOperation operation = formatOperations[i];
					buffer.SetText(operation.Range, operation.Value);
				}
			}
			finally
			{
				CodeRush.UndoStack.EndUpdate();
			}
		}
		/// <summary>
		/// Starts from the node at the range start and widens to the nearest ancestor that contains
		/// the node at the end. It then widens further to take in single-line parents, the parent
		/// when a sibling shares the node's line, the method when the node is its body block, and
		/// the enclosing statement or variable for attributes.
		/// </summary>
		LanguageElement GetUpdateNode(SourceFile file, SourceRange range)
		{
			LanguageElement start = file.GetNodeAt(range.Start);
			LanguageElement end = file.GetNodeAt(range.End);
			if (start == null)
				return null;
			if (end == null)
				end = start;
			if (start != end)
			{
				if (!start.Contains(end.Range))
				{
					// Walks up from start's parent until one contains end's range.
					start = start.Parent;
					while (!start.Contains(end.Range))
						start = start.Parent;
				}
			}
			if (start == null)
				return null;
			// Climbs while the parent fits on one line, so part of a one-line construct is
			// regenerated as the whole construct.
			while (start.Parent != null && start.Parent.Range.LineCount == 1)
				start = start.Parent;
			// Whole lines are replaced, so a sibling sharing the first or last line would appear
			// in the source text but not in the generated text; the parent is used instead.
			if (start.PreviousSibling != null && start.PreviousSibling.EndLine == start.StartLine
				|| start.NextSibling != null && start.NextSibling.StartLine == start.EndLine)
				start = start.Parent;
			if (start.ElementType == LanguageElementType.Block && start.Parent != null && start.Parent.ElementType == LanguageElementType.MethodImplementation)
				start = start.Parent;
			if (start.ElementType == LanguageElementType.Attribute || (start.Parent != null && start.Parent.ElementType == LanguageElementType.AttributeSection))
			{
				LanguageElement statementOrVariable = start.GetParentStatementOrVariable();
				if (statementOrVariable != null)
					start = statementOrVariable;
			}
			return start;
		}
		/// <summary>
		/// Only C# has a scanner; for any other language GetTokens returns an empty collection.
		/// </summary>
		GeneratedScannerBase GetScanner(string language, ISourceReader reader)
		{
			if (String.IsNullOrEmpty(language) || reader == null) return null;
			if (language == "CSharp") return new CSharpScanner(reader);
			return null;
		}
		TokenCollection GetTokens(string language, string text)
		{
			TokenCollection tokens = new TokenCollection();
			if (String.IsNullOrEmpty(language) || String.IsNullOrEmpty(text))
				return tokens;
			SourceStringReader reader = new SourceStringReader(text, 1, 1);
			GeneratedScannerBase scanner = GetScanner(language, reader);
			if (scanner == null)
				return tokens;
			Token token;
			do
			{
				token = scanner.Scan();
				if (token != null && token.Type != TokenType.EOF)
					tokens.Add(token);
			}
			while (token != null && token.Type != TokenType.EOF);
			return tokens;
		}
		List<FormatOperation> GetMerge(SourceFile file, SourcePoint homePoint, string formatText, string sourceText, out bool isMergingSuccessful)
		{
			string language = CodeRush.Language.GetLanguageID(Path.GetExtension(file.Name));
			TokenCollection formatTokens = GetTokens(language, formatText);
			TokenCollection sourceTokens = GetTokens(language, sourceText);
			return GetMerge(formatTokens, sourceTokens, homePoint, formatText, sourceText, out isMergingSuccessful);
		}
		/// <summary>
		/// Pairs tokens by index. Merging succeeds only if both counts are equal and each pair has
		/// the same type and a value equal after trimming. Operations are then made for the text
		/// before the first token and for each differing gap between neighboring tokens.
		/// </summary>
		List<FormatOperation> GetMerge(TokenCollection formatTokens, TokenCollection sourceTokens, SourcePoint homePoint, string formatText, string sourceText, out bool isMergingSuccessful)
		{
			isMergingSuccessful = true;
			List<FormatOperation> operations = new List<FormatOperation>();
			// count is the last index, so two empty collections give -1: the loop is skipped and
			// the merge succeeds with no operations.
			int count = Math.Min(formatTokens.Count, sourceTokens.Count) - 1;
			if (formatTokens.Count != sourceTokens.Count)
			{
				isMergingSuccessful = false;
				return new List<FormatOperation>();
			}
			for (int i = 0; i <= count; i++)
			{
				Token formatToken = formatTokens[i];
				Token sourceToken = sourceTokens[i];
				if (formatToken.Type != sourceToken.Type || (formatToken.Value != sourceToken.Value && formatToken.Value.Trim() != sourceToken.Value.Trim()))
				{
					isMergingSuccessful = false;
					return new List<FormatOperation>();
				}
				// The last token has no following token, so no gap after it is compared.
				if (i <= count - 1)
				{
					if (i == 0)
					{
						// Columns are 1-based, so a first token at column 5 yields the 4
						// characters of indentation before it.
						string leftFormatText = formatText.Substring(0, formatToken.Column - 1);
						string leftSourceText = sourceText.Substring(0, sourceToken.Column - 1);
						if (String.Compare(leftFormatText, leftSourceText) != 0)
						{
							SourcePoint start = OffsetPoint(homePoint, sourceToken.Line, sourceToken.Column);
							operations.Add(new FormatOperation(new SourceRange(homePoint, start), leftFormatText));
						}
					}
					Token currentFormatToken = formatTokens[i + 1];
					Token currentSourceToken = sourceTokens[i + 1];
					string formatWhiteSpace = GetWhiteSpace(formatText, formatToken, currentFormatToken);
					string sourceWhiteSpace = GetWhiteSpace(sourceText, sourceToken, currentSourceToken);
					// Gaps are compared as exact strings, so any difference in spaces, tabs or
					// line breaks produces a replacement of the source gap with the generated one.
					if (String.Compare(formatWhiteSpace, sourceWhiteSpace) != 0)
					{
						SourcePoint start = OffsetPoint(homePoint, sourceToken.EndLine, sourceToken.EndColumn);
						SourcePoint end = OffsetPoint(homePoint, currentSourceToken.Line, currentSourceToken.Column);
						operations.Add(new FormatOperation(new SourceRange(start, end), formatWhiteSpace));
					}
				}
			}
			return operations;
		}
		/// <summary>
		/// Maps a 1-based line and column inside the extracted text to buffer coordinates, given
		/// that the text starts at startPoint. Lines are added, and only first-line columns shift
		/// by the start column: with a start of (10,5), (1,3) maps to (10,7) and (2,3) maps to
		/// (11,3).
		/// </summary>
		SourcePoint OffsetPoint(SourcePoint startPoint, int line, int column)
		{
			int newLine = startPoint.Line + line - 1;
			int newColumn = column;
			if (line == 1)
				newColumn += startPoint.Offset - 1;
			return new SourcePoint(newLine, newColumn);
		}
		/// <summary>
		/// The tokens' EndPosition and StartPosition are used directly as Substring indexes into
		/// text.
		/// </summary>
		string GetWhiteSpace(string text, Token current, Token next)
		{
			if (String.IsNullOrEmpty(text) || current == null || next == null)
				return String.Empty;
			return text.Substring(current.EndPosition, next.StartPosition - current.EndPosition);
		}
		/// <summary>
		/// Prefers the open editor document as the buffer and reparses it, so the tree matches the
		/// current text. Otherwise it opens a text buffer for the file and returns a freshly parsed
		/// file; FormatRange works on the returned tree and buffer.
		/// </summary>
		SourceFile GetCorrectSourceFile(SourceFile file, out ITextBuffer buffer)
		{
			buffer = null;
			if (file == null)
				return null;
			TextDocument document = CodeRush.Documents.GetTextDocument(file.Name);
			if (document != null)
			{
				buffer = document;
				CodeRush.Language.Parse(document);
				return document.FileNode as SourceFile;
			}
			buffer = CodeRush.TextBuffers.Open(file.Name);
			return file.GetParsedFile(ParsingMode.Normal);
		}

		public void Init()
		{
			EventNexus.CommandExecuting += new CommandExecutingEventHandler(EventNexus_CommandExecuting);
			EventNexus.EditorCharacterTyped += new EditorCharacterTypedEventHandler(EventNexus_EditorCharacterTyped);
		}
		/// <summary>
		/// Must pair with Init. Besides removing the handlers, it writes back the stored C#
		/// settings.
		/// </summary>
		public void CleanUp()
		{
			EventNexus.CommandExecuting -= new CommandExecutingEventHandler(EventNexus_CommandExecuting);
			EventNexus.EditorCharacterTyped -= new EditorCharacterTypedEventHandler(EventNexus_EditorCharacterTyped);
			RestoreVSSettringOnFinalize(ParserLanguageID.CSharp);
		}
		/// <summary>
		/// Writes the stored C# settings back only if the adjust rule is enabled at cleanup.
		/// </summary>
		void RestoreVSSettringOnFinalize(ParserLanguageID language)
		{
			FormattingRuleCollection rules = _StyleService.Formatting.GetRules(language);
			if (rules == null)
				return;
			BaseFormattingRule rule = rules["Adjust code style on autoformat"];
			if (rule == null || !rule.Enabled)
				return;
			RestoreVSSettings(language);
		}

		/// <summary>
		/// Entry point that honors the adjust rule; the public FormatRange below formats without
		/// checking it.
		/// </summary>
		public bool Format(SourceFile file, SourceRange range)
		{
			if (!NeedToAdjustCodeStyle(file))
				return false;
			return FormatRange(file, range);
		}
		/// <summary>
		/// Rejects an empty range, then swaps in the up-to-date parsed file and its buffer before
		/// formatting.
		/// </summary>
		public bool FormatRange(SourceFile file, SourceRange range)
		{
			if (file == null || range.IsEmpty)
				return false;
			ITextBuffer buffer;
			file = GetCorrectSourceFile(file, out buffer);
			return FormatRange(file, range, buffer);
		}

		void EventNexus_CommandExecuting(CommandExecutingEventArgs ea)
		{
			bool formatSelection = ea.CommandName == "Edit.FormatSelection";
			bool formatDocument = ea.CommandName == "Edit.FormatDocument";
			if (!formatDocument && !formatSelection)
				return;

			SourceFile file = CodeRush.Source.ActiveSourceFile;
			if (!NeedToAdjustCodeStyle(file))
				return;

			// Cancelling the command keeps Visual Studio from also formatting the same text.
			ea.CancelEvent = true;
			if (formatDocument)
				FormatCurrentDocument();
			else
				FormatCurrentSelection();
		}
		/// <summary>
		/// After '}' or ';' is typed in C# without Alt or Ctrl, it reformats the element at the
		/// caret unless that element is a comment or directive. With the Visual Studio completion
		/// triggers set to 0 in StoreVsSettingsIfNeeded, this takes the place of Visual Studio's
		/// own completion formatting.
		/// </summary>
		void EventNexus_EditorCharacterTyped(EditorCharacterTypedEventArgs ea)
		{
			TextDocument document = TextDocument.Active;
			if (document == null)
				return;
			SourceFile file = document.FileNode as SourceFile;
			if (file == null)
				return;
			if (!NeedToAdjustCodeStyle(file))
				return;
			if (ea.IsAltKeyDown || ea.IsCtrlKeyDown)
				return;
			string language = CodeRush.Language.GetLanguageID(file);
			if (language == "CSharp")
			{
				if (ea.Character == '}' || ea.Character == ';')
				{
					ITextBuffer buffer;
					// Reparsing first puts the just-typed character into the tree that GetNodeAt
					// searches.
					file = GetCorrectSourceFile(file, out buffer);
					LanguageElement element = file.GetNodeAt(document.ActiveView.Caret.SourcePoint);
					if (element != null && element.ElementType != LanguageElementType.Comment && element.ElementType != LanguageElementType.Directive)
						FormatRange(file, element.Range);
				}
			}
		}
	}
}
