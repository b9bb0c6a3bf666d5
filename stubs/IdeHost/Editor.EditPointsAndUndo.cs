// Stand-in for the IDE's text editor (the IDE can't run here), continued: edit points (EnvDTE.EditPoint
// over a text buffer, IVsTextLines.CreateEditPoint), points of a document's text that follow its
// changes as the buffer's markers do (lines and columns 1-based, as in the automation model); and a
// view's scrolling, which its whole text always shows; and the linked undo of edits that span
// documents (IVsLinkedUndoTransactionManager), which the automation model's undo context (DTE.UndoContext) opens too.
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public partial class TextLines
	{
		/// <summary>An edit point at the 0-based line and index, following the text's changes.</summary>
		public int CreateEditPoint(int iLine, int iIndex, out object ppEditPoint)
		{
			ppEditPoint = null;
			if (!Valid(iLine, iIndex))
				return E_INVALIDARG;
			ppEditPoint = ComStandIn.Create<EditPoint>(new DteEditPoint(this, Track(iLine, iIndex)));
			return 0;
		}
	}

	/// <summary>A point of a document's text (EnvDTE.EditPoint) kept by a marker of its buffer.</summary>
	public class DteEditPoint
	{
		readonly TextLines _Lines;
		readonly LineMarker _Marker;

		public DteEditPoint(TextLines lines, LineMarker marker) { _Lines = lines; _Marker = marker; }

		public int get_Line() { return _Marker.Span.iStartLine + 1; }
		public int get_LineCharOffset() { return _Marker.Span.iStartIndex + 1; }
		public bool get_AtStartOfLine() { return _Marker.Span.iStartIndex == 0; }
		public bool get_AtEndOfLine() { return _Marker.Span.iStartIndex == LineText(_Marker.Span.iStartLine).Length; }

		/// <summary>Another edit point at this one's place.</summary>
		public EditPoint CreateEditPoint()
		{
			object point;
			_Lines.CreateEditPoint(_Marker.Span.iStartLine, _Marker.Span.iStartIndex, out point);
			return (EditPoint)point;
		}

		/// <summary>To the start of the word left of the point, as the editor's Ctrl+Left: from a line's start, to the end of the line above.</summary>
		public void WordLeft(int Count)
		{
			for (int i = 0; i < Count; i++)
			{
				int line = _Marker.Span.iStartLine, index = _Marker.Span.iStartIndex;
				string text = LineText(line);
				if (index == 0)
				{
					if (line > 0)
						MoveTo(line - 1, LineText(line - 1).Length);
					continue;
				}
				while (index > 0 && char.IsWhiteSpace(text[index - 1]))
					index--;
				if (index > 0)
				{
					int kind = Kind(text[index - 1]);
					while (index > 0 && Kind(text[index - 1]) == kind)
						index--;
				}
				MoveTo(line, index);
			}
		}

		/// <summary>To the start of the next word, as the editor's Ctrl+Right: from a line's end, to the start of the line below.</summary>
		public void WordRight(int Count)
		{
			for (int i = 0; i < Count; i++)
			{
				int line = _Marker.Span.iStartLine, index = _Marker.Span.iStartIndex;
				string text = LineText(line);
				if (index == text.Length)
				{
					int lines;
					_Lines.GetLineCount(out lines);
					if (line + 1 < lines)
						MoveTo(line + 1, 0);
					continue;
				}
				int kind = Kind(text[index]);
				while (index < text.Length && kind != 0 && Kind(text[index]) == kind)
					index++;
				while (index < text.Length && char.IsWhiteSpace(text[index]))
					index++;
				MoveTo(line, index);
			}
		}

		/// <summary>White space (0), a word's letter, digit or underscore (1), or another character (2).</summary>
		static int Kind(char ch) { return char.IsWhiteSpace(ch) ? 0 : char.IsLetterOrDigit(ch) || ch == '_' ? 1 : 2; }

		string LineText(int line)
		{
			int length;
			string text;
			_Lines.GetLengthOfLine(line, out length);
			_Lines.GetLineText(line, 0, line, length, out text);
			return text ?? string.Empty;
		}

		void MoveTo(int line, int index) { _Marker.ResetSpan(line, index, line, index); }
	}

	public partial class TextViewStandIn
	{
		/// <summary>The view shows the whole text (see GetScrollInfo): its first line stays the top one.</summary>
		public int SetTopLine(int iBaseLine) { return 0; }

		/// <summary>Every span of the text is visible already.</summary>
		public int EnsureSpanVisible(TextSpan span) { return 0; }

		/// <summary>The lines are in view already, where the whole text is: none moves.</summary>
		public int CenterLines(int iTopLine, int iCount) { return 0; }
	}

	/// <summary>
	/// The IDE's linked undo (IVsLinkedUndoTransactionManager): the transactions open around edits
	/// that may span documents, nested, and whether the last one was aborted. Each document's
	/// buffer keeps the undo units of its own edits.
	/// </summary>
	public class LinkedUndoTransactions
	{
		const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
		int _Open;
		bool _Aborted, _Strict;

		public int OpenLinkedUndo(uint dwFlags, string pszDescription)
		{
			if (_Open == 0)
			{
				_Aborted = false;
				_Strict = (dwFlags & (uint)LinkedTransactionFlags.mdtStrict) != 0;
			}
			_Open++;
			return 0;
		}

		public int CloseLinkedUndo() { return End(false); }
		public int AbortLinkedUndo() { return End(true); }

		int End(bool abort)
		{
			if (_Open == 0)
				return E_UNEXPECTED;
			_Open--;
			_Aborted |= abort;
			return 0;
		}

		public int IsAborted(out int pfAborted) { pfAborted = _Aborted ? 1 : 0; return 0; }
		public int IsStrict(out int pfStrict) { pfStrict = _Strict ? 1 : 0; return 0; }
		public int CountOpenTransactions(out int pCount) { pCount = _Open; return 0; }
	}

	/// <summary>The automation model's undo context (DTE.UndoContext): the linked undo's transactions.</summary>
	public class DteUndoContext
	{
		readonly LinkedUndoTransactions _Transactions;

		public DteUndoContext(LinkedUndoTransactions transactions) { _Transactions = transactions; }

		public void Open(string Name, bool Strict) { _Transactions.OpenLinkedUndo(Strict ? (uint)LinkedTransactionFlags.mdtStrict : 0, Name); }
		public void Close() { _Transactions.CloseLinkedUndo(); }
		public void SetAborted() { _Transactions.AbortLinkedUndo(); }
		public bool get_IsOpen() { int count; _Transactions.CountOpenTransactions(out count); return count > 0; }
	}

	public partial class Dte
	{
		public readonly LinkedUndoTransactions LinkedUndo = new LinkedUndoTransactions();

		public UndoContext get_UndoContext() { return ComStandIn.Create<UndoContext>(new DteUndoContext(LinkedUndo)); }
	}

	public partial class Ide
	{
		void AddLinkedUndo()
		{
			_Services.Add<SVsLinkedUndoTransactionManager>(ComStandIn.Create<IVsLinkedUndoTransactionManager>(_Dte.LinkedUndo));
		}
	}
}
