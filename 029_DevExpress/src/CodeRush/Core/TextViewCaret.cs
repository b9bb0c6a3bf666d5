/*
 * Reads and changes the caret of one text view: where it sits, the text around it, moving it, and
 * inserting or deleting text at it. Public members use one-based lines, offsets and positions. The
 * underlying view and buffer calls are zero-based, so most members add or subtract one at that
 * boundary. Position-based members first turn the caret's line and column into a stream position
 * plus a count of virtual spaces, which are columns past the real end of the line. Edits go
 * through the text stream's ReplaceStream with a string marshalled to COM memory and freed in a
 * finally block. Moves, selections and inserts end with
 * CodeRush.NavigationMonitor.CheckNavigation, except MoveOutOfVirtualSpace and the SourcePoint
 * setter, which only set the caret.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.Diagnostics.TextViews;

using DevExpress.CodeRush.Common;

using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using TextPoint = EnvDTE.TextPoint;

namespace DevExpress.CodeRush.Core
{
	public class TextViewCaret : TextViewObject
	{
		public TextViewCaret(TextView view) : base(view) { }

		/// <summary>
		/// Maps the zero-based caret line and column to the nearest real stream position;
		/// virtualSpaces is how far the caret sits beyond it, e.g. a caret at column 10 on a
		/// 6-character line gives the position after the sixth character and 4 virtual spaces.
		/// </summary>
		private void GetNearestPosition(out int position, out int virtualSpaces)
		{
			int line, column;
			GetCaretPos(out line, out column);
			VsTextView.GetNearestPosition(line, column, out position, out virtualSpaces);
		}

		/// <summary>
		/// Same mapping, keeping only the stream position, which is zero-based; Position adds one
		/// to it.
		/// </summary>
		private int GetNearestPosition()
		{
			int line, column;
			GetCaretPos(out line, out column);
			int position, virtualSpaces;
			VsTextView.GetNearestPosition(line, column, out position, out virtualSpaces);
			return position;
		}
		/// <summary>
		/// Zero whenever the caret is on or inside real text.
		/// </summary>
		public int GetVirtualSpaces()
		{
			int line, column;
			GetCaretPos(out line, out column);
			int position, virtualSpaces;
			VsTextView.GetNearestPosition(line, column, out position, out virtualSpaces);
			return virtualSpaces;
		}

		/// <summary>
		/// StreamReplace doesn't work if the text stream has virtual spaces, 
		/// so we fill them with white space prior to replacing the stream
		/// </summary>
		private void FillVirtualSpaceIfNeeded()
		{
			int position;
			int virtualSpaces;
			GetNearestPosition(out position, out virtualSpaces);
			// Nothing to fill while the caret is within real text; a missing stream also skips the
			// fill without any error.
			if (virtualSpaces <= 0)
				return;
			IVsTextStream stream = GetStream();
			if (stream == null)
				return;

			// Inserting exactly virtualSpaces spaces at the nearest real position extends the line
			// up to the caret's column, so the next insert lands where the caret is shown; a
			// failed HRESULT is only logged.
			IntPtr pText = Marshal.StringToCoTaskMemUni(new string(' ', virtualSpaces));
			try
			{
				int result = stream.ReplaceStream(position, 0, pText, virtualSpaces);
				if (HResult.Failed(result))
					Log.SendError("Could not fill virtual spaces with white space");
			}
			finally
			{
				Marshal.FreeCoTaskMem(pText);
			}
		}

		/// <summary>
		/// Deletes up to count characters ending at the caret's real position, clamped at the
		/// buffer start: at position 3 with count 5, endPosition becomes 0 and 3 characters go.
		/// Replacing a range with an empty string of length zero is how the stream deletes it.
		/// </summary>
		public void DeleteLeft(int count)
		{
			int position;
			int virtualSpaces;
			GetNearestPosition(out position, out virtualSpaces);
			int endPosition = position - count;
			if (endPosition < 0)
				endPosition = 0;
			IVsTextStream stream = GetStream();
			IntPtr pText = Marshal.StringToCoTaskMemUni(string.Empty);
			try
			{
				stream.ReplaceStream(endPosition, position - endPosition, pText, 0);
			}
			finally
			{
				Marshal.FreeCoTaskMem(pText);
			}
		}

		/// <summary>
		/// Mirror of DeleteLeft: removes up to count characters after the caret, with the range end
		/// clamped to GetBufferSize.
		/// </summary>
		public void DeleteRight(int count)
		{
			int position;
			int virtualSpaces;
			GetNearestPosition(out position, out virtualSpaces);
			int endPosition = position + count;
			int bufferSize = GetBufferSize();
			if (endPosition >= bufferSize)
				endPosition = bufferSize;
			IVsTextStream stream = GetStream();
			IntPtr pText = Marshal.StringToCoTaskMemUni(string.Empty);
			try
			{
				stream.ReplaceStream(position, endPosition - position, pText, 0);
			}
			finally
			{
				Marshal.FreeCoTaskMem(pText);
			}
		}
		/// <summary>
		/// Counts the whitespace run just left of the caret on the current line and deletes that
		/// many characters, e.g. "a   " with the caret at the end gives 3; the count stops at the
		/// first non-whitespace character and is returned.
		/// </summary>
		public int DeleteLeftWhiteSpace()
		{
			string leftText = LeftText;
			if (leftText == string.Empty)
				return 0;
			int whitespaceAmount = 0;
			for (int i = leftText.Length - 1; i >= 0; i--)
			{
				if (!char.IsWhiteSpace(leftText[i]))
					break;
				whitespaceAmount++;
			}
			DeleteLeft(whitespaceAmount);
			return whitespaceAmount;
		}
		/// <summary>
		/// Same for the whitespace run right of the caret, counted from the caret outward.
		/// </summary>
		public int DeleteRightWhiteSpace()
		{
			string rightText = RightText;
			if (rightText == "")
				return 0;
			int whitespaceAmount = 0;
			for (int i = 0; i < rightText.Length; i++)
			{
				if (!char.IsWhiteSpace(rightText[i]))
					break;
				whitespaceAmount++;
			}
			DeleteRight(whitespaceAmount);
			return whitespaceAmount;
		}

		public void Insert(char ch, bool moveCaret) { Insert(new string(ch, 1), moveCaret); }

		public void Insert(char ch) { Insert(new string(ch, 1)); }

		/// <summary>
		/// Fills virtual space first so the text goes in at the caret's visible column. When
		/// moveCaret is false, the caret is put back at the start of the range InsertText returns,
		/// converted from one-based to the view's zero-based coordinates.
		/// </summary>
		public void Insert(string text, bool moveCaret)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			FillVirtualSpaceIfNeeded();
			SourceRange sourceRange = InsertText(text);
			if (!moveCaret)
				VsTextView.SetCaretPos(sourceRange.Start.Line - 1, sourceRange.Start.Offset - 1);
			CodeRush.NavigationMonitor.CheckNavigation();
		}
		public void Insert(string text) { Insert(text, true); }

		/// <summary>
		/// The position here is one-based, like Position: it is made zero-based for the view, and
		/// the resulting line and column are made one-based again for MoveTo(line, column, extend).
		/// </summary>
		public void MoveTo(int position, bool extend)
		{
			int line;
			int column;
			VsTextView.GetLineAndColumn(position - 1, out line, out column);
			MoveTo(line + 1, column + 1, extend);
		}

		public void MoveTo(int position) { MoveTo(position, false); }

		/// <summary>
		/// EnvDTE text points carry one-based Line and LineCharOffset, so they pass straight
		/// through to the line/column overloads.
		/// </summary>
		public void MoveTo(TextPoint point, bool extend)
		{
			if (point == null)
				throw new ArgumentNullException("point");

			if (extend)
				MoveTo(point.Line, point.LineCharOffset, extend);
			else
				MoveTo(point.Line, point.LineCharOffset);
		}
		public void MoveTo(TextPoint point)
		{
			if (point == null)
				throw new ArgumentNullException("point");

			MoveTo(point.Line, point.LineCharOffset);
		}
		/// <summary>
		/// SourcePoint line and offset are one-based, the same form the SourcePoint property
		/// builds, so they are used as is.
		/// </summary>
		public void MoveTo(SourcePoint point, bool extend)
		{
			if (extend)
				MoveTo(point.Line, point.Offset, extend);
			else
				MoveTo(point.Line, point.Offset);
		}
		public void MoveTo(SourcePoint point)
		{
			MoveTo(point.Line, point.Offset);
		}

		/// <summary>
		/// With extend, the selection start from RequestSelectionCoordinates is kept and the
		/// selection now ends at the one-based target, both made zero-based for SetSelection;
		/// without extend it falls back to a plain move.
		/// </summary>
		public void MoveTo(int line, int column, bool extend)
		{
			if (extend)
			{
				int selectionStartLine, selectionStartColumn, selectionEndLine, selectionEndColumn;
				RequestSelectionCoordinates(true, true, false, false, out selectionStartLine, out selectionStartColumn, out selectionEndLine, out selectionEndColumn);
				VsTextView.SetSelection(selectionStartLine - 1, selectionStartColumn - 1, line - 1, column - 1);
				CodeRush.NavigationMonitor.CheckNavigation();
			}
			else
				MoveTo(line, column);
		}
		/// <summary>
		/// Clears any selection first, so the result is a bare caret at the one-based line and
		/// column.
		/// </summary>
		public void MoveTo(int line, int column)
		{
			VsTextView.ClearSelection(0);
			VsTextView.SetCaretPos(line - 1, column - 1);
			CodeRush.NavigationMonitor.CheckNavigation();
		}

		/// <summary>
		/// Moves by stream characters, not columns, so a step past the start of a line continues
		/// onto the previous one, and it clamps at zero; from virtual space the count starts at the
		/// line's real end.
		/// </summary>
		public void MoveLeft(int numChars)
		{
			int position = GetNearestPosition();
			position -= numChars;
			if (position < 0)
				position = 0;
			int line;
			int column;
			VsTextView.GetLineAndColumn(position, out line, out column);
			VsTextView.SetCaretPos(line, column);
			CodeRush.NavigationMonitor.CheckNavigation();
		}

		/// <summary>
		/// Same in the other direction, clamped to the buffer size.
		/// </summary>
		public void MoveRight(int numChars)
		{
			int position = GetNearestPosition();
			position += numChars;
			int bufferSize = GetBufferSize();
			if (position >= bufferSize)
				position = bufferSize;
			int line;
			int column;
			VsTextView.GetLineAndColumn(position, out line, out column);
			VsTextView.SetCaretPos(line, column);
			CodeRush.NavigationMonitor.CheckNavigation();
		}

		/// <summary>
		/// Buffer lines are zero-based, so Line - 1 reads the length and both values are made
		/// one-based again: a line of length 12 puts the caret at offset 13, just after its last
		/// character.
		/// </summary>
		public void MoveToEndOfLine()
		{
			if (AtEndOfLine)
				return;
			IVsTextLines buffer = GetBuffer();
			if (buffer == null)
				return;
			int line = Line - 1;
			int lineLength;
			buffer.GetLengthOfLine(line, out lineLength);
			MoveTo(line + 1, lineLength + 1);
		}

		public void MoveToStartOfLine()
		{
			if (AtStartOfLine)
				return;
			MoveTo(Line, 1);
		}

		/// <summary>
		/// Snaps the caret from virtual space to the nearest real position, e.g. from column 10
		/// back to column 6 on a 6-character line.
		/// </summary>
		public void MoveOutOfVirtualSpace()
		{
			int position;
			int virtualSpaces;
			GetNearestPosition(out position, out virtualSpaces);
			if (virtualSpaces < 1)
				return;
			int line;
			int column;
			VsTextView.GetLineAndColumn(position, out line, out column);
			VsTextView.SetCaretPos(line, column);
		}

		/// <summary>
		/// '\0' stands for a missing neighbour at the line start or end; both characters come from
		/// a single read of the line.
		/// </summary>
		public void GetSurroundingChars(out char leftChar, out char rightChar)
		{
			string leftText;
			string rightText;
			GetSurroundingText(out leftText, out rightText);
			if (leftText != string.Empty)
				leftChar = leftText[leftText.Length - 1];
			else
				leftChar = '\0';
			if (rightText != string.Empty)
				rightChar = rightText[0];
			else
				rightChar = '\0';
		}
		/// <summary>
		/// Splits the current line at the caret's real offset, e.g. "int x" at offset 4 gives "int"
		/// and " x"; in virtual space the split falls at the end of the real text.
		/// </summary>
		public void GetSurroundingText(out string leftText, out string rightText)
		{
			string lineText = this.LineText;
			leftText = string.Empty;
			rightText = string.Empty;
			if (string.IsNullOrEmpty(lineText))
				return;
			int offset = this.Offset - 1;
			leftText = lineText.Substring(0, offset);
			rightText = lineText.Substring(offset);
		}

		/// <summary>
		/// Like the two-argument form, but when startPoint or endPoint lies on the caret's line,
		/// leftText begins at startPoint and rightText stops at endPoint. A point on another line
		/// leaves that side running to the line's start or end.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void GetSurroundingText(SourcePoint startPoint, SourcePoint endPoint, out string leftText, out string rightText)
		{
			string lineText = this.LineText;
			leftText = string.Empty;
			rightText = string.Empty;
			if (string.IsNullOrEmpty(lineText))
				return;
			int line = this.Line;
			int offset = this.Offset - 1;
			int startPoint_Offset = 0;
			if (startPoint.Line == line)
				startPoint_Offset = startPoint.Offset - 1;
			leftText = lineText.Substring(startPoint_Offset, offset - startPoint_Offset);
			if (endPoint.Line == line)
			{
				int endOffset = endPoint.Offset - 1;
				rightText = lineText.Substring(offset, endOffset - offset);
			}
			else
				rightText = lineText.Substring(offset);
		}

		/// <summary>
		/// When the caret is just after a word, it steps back one character so the caret sits
		/// inside that word when Edit.SelectCurrentWord runs.
		/// </summary>
		public void SelectCurrentWord()
		{
			if (AtEndOfWord)
				MoveLeft(1);
			CodeRush.Command.Execute("Edit.SelectCurrentWord");
		}

		public virtual void Hide()
		{
			TextView.HideCaret();
		}
		public virtual void Show()
		{
			TextView.ShowCaret();
		}
		public void MakeVisible()
		{
			TextView.MakeVisible(Line, Offset);
		}

		/// <summary>
		/// Returns the caret coordinates made one-based, taken straight from the caret rather than
		/// from the nearest real position as Offset is.
		/// </summary>
		public void Get(out int line, out int column)
		{
			GetCaretPos(out line, out column);
			line++;
			column++;
		}

		/// <summary>
		/// Empty when the view has no buffer.
		/// </summary>
		public string LineText
		{
			get
			{
				IVsTextLines buffer = GetBuffer();
				if (buffer == null)
					return string.Empty;
				LINEDATA[] lineData = new LINEDATA[1];
				return GetTextFromLineData(buffer, Line, lineData);
			}
		}
		/// <summary>
		/// Both split the line at Offset - 1, the zero-based index of the caret's real column.
		/// </summary>
		public string LeftText { get { return LineText.Substring(0, Offset - 1); } }

		public string RightText { get { return LineText.Substring(Offset - 1); } }

		/// <summary>
		/// '\0' when the caret is at the start of the line.
		/// </summary>
		public char LeftChar
		{
			get
			{
				string text = LeftText;
				if (text != string.Empty)
					return text[text.Length - 1];
				return '\0';
			}
		}
		/// <summary>
		/// '\0' when nothing follows the caret on the line.
		/// </summary>
		public char RightChar
		{
			get
			{
				string text = RightText;
				if (text != string.Empty)
					return text[0];
				return '\0';
			}
		}

		public bool InsideVirtualSpace
		{
			get
			{
				int position, virtualSpaces;
				GetNearestPosition(out position, out virtualSpaces);
				return virtualSpaces > 0;
			}
		}

		/// <summary>
		/// True for lines that are empty or contain only whitespace.
		/// </summary>
		public bool OnEmptyLine { get { return LineText.Trim() == string.Empty; } }

		/// <summary>
		/// Compares the caret's real zero-based line and column with the buffer's last line index
		/// and end column; false without a buffer.
		/// </summary>
		public bool AtEndOfDocument
		{
			get
			{
				IVsTextLines buffer = GetBuffer();
				if (buffer == null)
					return false;
				int position = GetNearestPosition();
				int line;
				int column;
				VsTextView.GetLineAndColumn(position, out line, out column);
				int lastLine;
				int lastColumn;
				buffer.GetLastLineIndex(out lastLine, out lastColumn);
				return (line == lastLine) && (column == lastColumn);
			}
		}
		public bool AtStartOfDocument
		{
			get
			{
				int position;
				int column;
				GetCaretPos(out position, out column);
				return (position == 0) && (column == 0);
			}
		}

		/// <summary>
		/// The left character can end an identifier, and the right one can neither start nor
		/// continue one under the current language, e.g. "foo|(".
		/// </summary>
		public bool AtEndOfWord
		{
			get
			{
				char leftChar, rightChar;
				GetSurroundingChars(out leftChar, out rightChar);
				return CodeRush.Language.IsTrailingIdentifierChar(leftChar) && !CodeRush.Language.IsLeadingIdentifierChar(rightChar) && !CodeRush.Language.IsTrailingIdentifierChar(rightChar);
			}
		}
		/// <summary>
		/// The right character can start an identifier and the left one is no part of one, e.g.
		/// "(|bar".
		/// </summary>
		public bool AtStartOfWord
		{
			get
			{
				char leftChar, rightChar;
				GetSurroundingChars(out leftChar, out rightChar);
				return CodeRush.Language.IsLeadingIdentifierChar(rightChar) && !CodeRush.Language.IsTrailingIdentifierChar(leftChar) && !CodeRush.Language.IsLeadingIdentifierChar(leftChar);
			}
		}
		/// <summary>
		/// Compares the real column with the buffer line's length, so a caret in virtual space past
		/// the text also counts as at the end of the line.
		/// </summary>
		public bool AtEndOfLine
		{
			get
			{
				IVsTextLines buffer = GetBuffer();
				if (buffer == null)
					return false;
				int position = GetNearestPosition();
				int line;
				int column;
				VsTextView.GetLineAndColumn(position, out line, out column);
				int lineLength;
				buffer.GetLengthOfLine(line, out lineLength);
				return column == lineLength;
			}
		}
		/// <summary>
		/// Raw column 0, the first column of the line.
		/// </summary>
		public bool AtStartOfLine
		{
			get
			{
				int position;
				int column;
				GetCaretPos(out position, out column);
				return column == 0;
			}
		}

		/// <summary>
		/// One-based line from the caret coordinates.
		/// </summary>
		public int Line
		{
			get
			{
				int position;
				int column;
				GetCaretPos(out position, out column);
				return position + 1;
			}
		}
		/// <summary>
		/// One-based column of the nearest real position, so it never goes past the line length
		/// plus one.
		/// </summary>
		public int Offset
		{
			get
			{
				int viewPosition = GetNearestPosition();
				int line;
				int column;
				VsTextView.GetLineAndColumn(viewPosition, out line, out column);
				return column + 1;
			}
		}
		/// <summary>
		/// One-based stream position, the form MoveTo(int position) expects.
		/// </summary>
		public int Position { get { return GetNearestPosition() + 1; } }

		/// <summary>
		/// Built from raw caret coordinates. The setter only sets the caret position, without
		/// ClearSelection or the navigation check.
		/// </summary>
		public SourcePoint SourcePoint
		{
			get
			{
				int position;
				int column;
				GetCaretPos(out position, out column);
				return new SourcePoint((position + 1), column + 1);
			}
			set
			{
				VsTextView.SetCaretPos(value.Line - 1, value.Offset - 1);
			}
		}
		public int ViewColumn
		{
			get
			{
				int position;
				int column;
				GetCaretPos(out position, out column);
				return column + 1;
			}
		}

		[Obsolete("Use TextView.Caret.ViewColumn")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Column { get { return ViewColumn; } }
		[Obsolete("Use InsideVirtualSpace")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool InVirtualSpace { get { return InsideVirtualSpace; } }
		[Obsolete("Use TextView.Caret.SourcePoint")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourcePoint Point
		{
			get { return SourcePoint; }
			set { SourcePoint = value; }
		}
		public int VirtualSpaces { get { return GetVirtualSpaces(); } }

		#region Obsolete

		#region Move
		/// <summary>
		/// Each forwards unchanged to the matching MoveTo overload.
		/// </summary>
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int position, bool extend) { MoveTo(position, extend); }
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int position) { MoveTo(position); }
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(TextPoint point, bool extend) { MoveTo(point, extend); }
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(TextPoint point) { MoveTo(point); }
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(SourcePoint point, bool extend) { MoveTo(point, extend); }
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(SourcePoint point) { MoveTo(point); }
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int line, int column, bool extend) { MoveTo(line, column, extend); }
		[Obsolete("Use TextViewCaret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int line, int column) { MoveTo(line, column); }
		#endregion

		#endregion
	}
}
