// Stand-in for the IDE's text editor (the IDE can't run here): a view's command filter chain (IVsTextView's
// AddCommandFilter), whose last target is the editor's own: it types a character (TYPECHAR), breaks the line
// (RETURN, keeping the line's indent), indents (TAB, with spaces to the next tab stop, as the language settings
// say), deletes (BACKSPACE, DELETE) at the caret, in place of the selection where there is one, goes to the line's
// end (END), selects the word at the caret (SELECTCURRENTWORD), copies or cuts the selection to the system clipboard
// and pastes the clipboard's text (Copy, Cut, Paste).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace IdeHost
{
	public partial class TextViewStandIn
	{
		// The filters, the latest (the first to get a command) first.
		readonly List<IOleCommandTarget> _Filters = new List<IOleCommandTarget>();
		EditorCommands _Editor;

		/// <summary>The first target of the view's command chain: the latest filter added, else the editor.</summary>
		public IOleCommandTarget CommandChain
		{
			get { return _Filters.Count > 0 ? _Filters[0] : (_Editor ?? (_Editor = new EditorCommands(this, _Lines))); }
		}

		public int AddCommandFilter(IOleCommandTarget pNewCmdTarg, out IOleCommandTarget ppNextCmdTarg)
		{
			ppNextCmdTarg = CommandChain;
			_Filters.Insert(0, pNewCmdTarg);
			return 0;
		}

		public int RemoveCommandFilter(IOleCommandTarget pCmdTarg)
		{
			_Filters.Remove(pCmdTarg);
			return 0;
		}
	}

	/// <summary>The editor's own commands, the last target of a view's command chain.</summary>
	public class EditorCommands : IOleCommandTarget
	{
		const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
		readonly TextViewStandIn _View;
		readonly TextLines _Lines;

		public EditorCommands(TextViewStandIn view, TextLines lines)
		{
			_View = view;
			_Lines = lines;
		}

		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			if (pguidCmdGroup != VSConstants.VSStd2K && pguidCmdGroup != VSConstants.GUID_VSStandardCommandSet97)
				return OLECMDERR_E_NOTSUPPORTED;
			for (int i = 0; i < cCmds; i++)
				prgCmds[i].cmdf = IsEditorCommand(pguidCmdGroup, prgCmds[i].cmdID) ? (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED) : 0;
			return 0;
		}

		static bool IsEditorCommand(Guid group, uint id)
		{
			if (group == VSConstants.GUID_VSStandardCommandSet97)
				return id == (uint)VSConstants.VSStd97CmdID.Copy || id == (uint)VSConstants.VSStd97CmdID.Cut || id == (uint)VSConstants.VSStd97CmdID.Paste;
			if (group != VSConstants.VSStd2K)
				return false;
			switch ((VSConstants.VSStd2KCmdID)id)
			{
				case VSConstants.VSStd2KCmdID.TYPECHAR:
				case VSConstants.VSStd2KCmdID.RETURN:
				case VSConstants.VSStd2KCmdID.TAB:
				case VSConstants.VSStd2KCmdID.BACKSPACE:
				case VSConstants.VSStd2KCmdID.DELETE:
				case VSConstants.VSStd2KCmdID.END:
				case VSConstants.VSStd2KCmdID.SELECTCURRENTWORD:
					return true;
			}
			return false;
		}

		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			if (!IsEditorCommand(pguidCmdGroup, nCmdID))
				return OLECMDERR_E_NOTSUPPORTED;
			int anchorLine, anchorColumn, line, column;
			bool empty = _View.GetSelection(out anchorLine, out anchorColumn, out line, out column) != 0;
			if (anchorLine > line || (anchorLine == line && anchorColumn > column))
			{
				int swapLine = line, swapColumn = column;
				line = anchorLine; column = anchorColumn; anchorLine = swapLine; anchorColumn = swapColumn;
			}
			if (pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
				return ClipboardCommand(nCmdID, anchorLine, anchorColumn, line, column);
			string lineText;
			int length;
			_Lines.GetLengthOfLine(anchorLine, out length);
			_Lines.GetLineText(anchorLine, 0, anchorLine, length, out lineText);
			switch ((VSConstants.VSStd2KCmdID)nCmdID)
			{
				case VSConstants.VSStd2KCmdID.TYPECHAR:
					return Replace(anchorLine, anchorColumn, line, column, ((char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn)).ToString());
				case VSConstants.VSStd2KCmdID.RETURN:
					return Replace(anchorLine, anchorColumn, line, column, "\n" + lineText.Substring(0, lineText.Length - lineText.TrimStart().Length));
				case VSConstants.VSStd2KCmdID.END:
					_View.GetCaretPos(out line, out column);
					_Lines.GetLengthOfLine(line, out length);
					return _View.SetCaretPos(line, length);
				case VSConstants.VSStd2KCmdID.SELECTCURRENTWORD:
					_View.GetCaretPos(out line, out column);
					_Lines.GetLengthOfLine(line, out length);
					_Lines.GetLineText(line, 0, line, length, out lineText);
					int wordStart = column, wordEnd = column;
					while (wordStart > 0 && (char.IsLetterOrDigit(lineText[wordStart - 1]) || lineText[wordStart - 1] == '_'))
						wordStart--;
					while (wordEnd < length && (char.IsLetterOrDigit(lineText[wordEnd]) || lineText[wordEnd] == '_'))
						wordEnd++;
					return _View.SetSelection(line, wordStart, line, wordEnd);
				case VSConstants.VSStd2KCmdID.TAB:
					return Replace(anchorLine, anchorColumn, line, column, new string(' ', 4 - anchorColumn % 4));
				case VSConstants.VSStd2KCmdID.BACKSPACE:
					if (empty && anchorColumn > 0)
						return Replace(anchorLine, anchorColumn - 1, line, column, string.Empty);
					if (empty && anchorLine > 0)
					{
						_Lines.GetLengthOfLine(anchorLine - 1, out length);
						return Replace(anchorLine - 1, length, line, column, string.Empty);
					}
					return empty ? 0 : Replace(anchorLine, anchorColumn, line, column, string.Empty);
				default:
					int count;
					_Lines.GetLineCount(out count);
					if (empty && column < length)
						return Replace(anchorLine, anchorColumn, line, column + 1, string.Empty);
					if (empty && line + 1 < count)
						return Replace(anchorLine, anchorColumn, line + 1, 0, string.Empty);
					return empty ? 0 : Replace(anchorLine, anchorColumn, line, column, string.Empty);
			}
		}

		/// <summary>Copy and Cut put the selected text on the system clipboard, whose listeners hear of it (Cut deletes it); Paste puts the clipboard's text in place of the selection.</summary>
		int ClipboardCommand(uint id, int startLine, int startColumn, int endLine, int endColumn)
		{
			if (id == (uint)VSConstants.VSStd97CmdID.Paste)
				return Replace(startLine, startColumn, endLine, endColumn, System.Windows.Forms.Clipboard.GetText());
			string text;
			_Lines.GetLineText(startLine, startColumn, endLine, endColumn, out text);
			if (text.Length > 0)
			{
				System.Windows.Forms.Clipboard.SetText(text);
				Keyboard.ClipboardChanged();
			}
			return id == (uint)VSConstants.VSStd97CmdID.Cut ? Replace(startLine, startColumn, endLine, endColumn, string.Empty) : 0;
		}

		/// <summary>Replaces the span with the text; the caret ends after it, with no selection.</summary>
		int Replace(int startLine, int startColumn, int endLine, int endColumn, string text)
		{
			IntPtr buffer = Marshal.StringToCoTaskMemUni(text);
			try
			{
				int hr = _Lines.ReplaceLines(startLine, startColumn, endLine, endColumn, buffer, text.Length, null);
				if (hr != 0)
					return hr;
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
			}
			int line, column;
			_View.GetCaretPos(out line, out column);
			return _View.SetCaretPos(line, column);
		}
	}
}
