using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Selection {
	/// <summary>
	/// The multi-select lists (per file: the selections added, and those undone that a redo adds back) and the
	/// camel-case deletions at the active view's caret.
	/// </summary>
	public partial class SmartSelectionService {
		const string DeleteCommand = "Edit.Delete";
		readonly Dictionary<string, List<TextSpan>> multiSelections = new Dictionary<string, List<TextSpan>>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Stack<TextSpan>> undoneSelections = new Dictionary<string, Stack<TextSpan>>(StringComparer.OrdinalIgnoreCase);

		static T Get<T>(Dictionary<string, T> lists, string filePath) where T : new() {
			if (!lists.TryGetValue(filePath, out T list))
				lists[filePath] = list = new T();
			return list;
		}

		string ActiveFilePath => ActiveContext.GetActiveTextDocument()?.FilePath;

		public void MultiSelectAdd() {
			string filePath = ActiveFilePath;
			ITextSelection selection = ActiveContext.GetActiveTextView()?.Selection;
			if (filePath == null || selection == null || selection.IsEmpty)
				return;
			TextSpan span = TextSpan.FromBounds(Math.Min(selection.StartPosition, selection.EndPosition), Math.Max(selection.StartPosition, selection.EndPosition));
			List<TextSpan> list = Get(multiSelections, filePath);
			if (list.Contains(span))
				return;
			list.Add(span);
			Get(undoneSelections, filePath).Clear();
		}

		public void MultiSelectClear() {
			string filePath = ActiveFilePath;
			if (filePath != null)
				MultiSelectClear(filePath);
		}

		public void MultiSelectClear(string filePath) {
			multiSelections.Remove(filePath);
			undoneSelections.Remove(filePath);
		}

		public void MultiSelectUndo() {
			string filePath = ActiveFilePath;
			if (filePath == null || !multiSelections.TryGetValue(filePath, out List<TextSpan> list) || list.Count == 0)
				return;
			Get(undoneSelections, filePath).Push(list[list.Count - 1]);
			list.RemoveAt(list.Count - 1);
		}

		public void MultiSelectRedo() {
			string filePath = ActiveFilePath;
			if (filePath == null || !undoneSelections.TryGetValue(filePath, out Stack<TextSpan> undone) || undone.Count == 0)
				return;
			Get(multiSelections, filePath).Add(undone.Pop());
		}

		public void ResetSelectionState() {
			undoneSelections.Clear();
		}

		/// <summary>Delete acts on every selection of the active file's list (the list is then cleared).</summary>
		public void ProcessCommandExecuting(string commandName, out bool cancelDefault, out bool cancelEvent) {
			cancelDefault = false;
			cancelEvent = false;
			string filePath = ActiveFilePath;
			if (commandName != DeleteCommand || filePath == null || !multiSelections.TryGetValue(filePath, out List<TextSpan> list) || list.Count == 0)
				return;
			ITextBuffer buffer = ActiveContext.GetActiveTextDocument().TextBuffer;
			// From the end, so each span is still at its place when it is deleted.
			foreach (TextSpan span in list.OrderByDescending(s => s.Start).ToList())
				buffer.Delete(span.Start, span.Length);
			MultiSelectClear(filePath);
			cancelDefault = true;
		}

		public void CamelCaseDeleteLeft() {
			ITextView view = ActiveContext.GetActiveTextView();
			if (view == null)
				return;
			int caret = view.Caret.CaretPosition;
			ITextBuffer buffer = view.TextBuffer;
			int lineStart = buffer.GetLineStartPosition(buffer.GetLineNumberContainingPosition(caret));
			string before = buffer.GetText(TextSpan.FromBounds(lineStart, caret));
			int start = CamelCaseWordStart(before);
			if (start < before.Length)
				buffer.Delete(lineStart + start, before.Length - start);
		}

		public void CamelCaseDeleteRight() {
			ITextView view = ActiveContext.GetActiveTextView();
			if (view == null)
				return;
			int caret = view.Caret.CaretPosition;
			ITextBuffer buffer = view.TextBuffer;
			int lineEnd = buffer.GetLineEndPosition(buffer.GetLineNumberContainingPosition(caret));
			string after = buffer.GetText(TextSpan.FromBounds(caret, lineEnd));
			int length = CamelCaseWordLength(after);
			if (length > 0)
				buffer.Delete(caret, length);
		}

		/// <summary>
		/// Where the camel-case word that ends the text starts: a run of blanks, or lower-case letters and digits with
		/// the capital before them ("Name" of "FirstName"), or a run of capitals, or one other character.
		/// </summary>
		internal static int CamelCaseWordStart(string text) {
			int i = text.Length;
			if (i == 0)
				return 0;
			char last = text[i - 1];
			if (char.IsWhiteSpace(last)) {
				while (i > 0 && char.IsWhiteSpace(text[i - 1]))
					i--;
				return i;
			}
			if (char.IsUpper(last)) {
				while (i > 0 && char.IsUpper(text[i - 1]))
					i--;
				return i;
			}
			if (!char.IsLetterOrDigit(last))
				return i - 1;
			while (i > 0 && (char.IsLower(text[i - 1]) || char.IsDigit(text[i - 1])))
				i--;
			if (i > 0 && char.IsUpper(text[i - 1]))
				i--;
			return i;
		}

		/// <summary>
		/// How long the camel-case word that starts the text is: a run of blanks, or a capital with the lower-case
		/// letters and digits after it ("First" of "FirstName"), or a run of capitals but the one that starts the next
		/// word ("XML" of "XMLReader"), or lower-case letters and digits, or one other character.
		/// </summary>
		internal static int CamelCaseWordLength(string text) {
			if (text.Length == 0)
				return 0;
			int i = 0;
			char first = text[0];
			if (char.IsWhiteSpace(first)) {
				while (i < text.Length && char.IsWhiteSpace(text[i]))
					i++;
				return i;
			}
			if (!char.IsLetterOrDigit(first))
				return 1;
			if (char.IsUpper(first)) {
				while (i < text.Length && char.IsUpper(text[i]))
					i++;
				if (i > 1) {
					// A run of capitals: the last one starts the next word when lower-case letters follow it.
					if (i < text.Length && char.IsLower(text[i]))
						i--;
					return i;
				}
			}
			while (i < text.Length && (char.IsLower(text[i]) || char.IsDigit(text[i])))
				i++;
			return i;
		}
	}
}
