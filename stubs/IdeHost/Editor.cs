// Stand-in for the IDE's text editor (the IDE can't run here): a document's text as lines
// (IVsTextLines) with the sinks told of each change, one view of it (IVsTextView) with its caret and
// selection, the view's window frame, the running document table that lists the open documents, and
// the shell's list of document windows. Lines and columns are 0-based, as in the IDE's interfaces.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	/// <summary>Sinks advised for one kind of events (IConnectionPoint, of COM and of the SDK).</summary>
	public class ConnectionPoint
	{
		public readonly Dictionary<uint, object> Sinks = new Dictionary<uint, object>();
		uint _LastCookie;

		public void Advise(object pUnkSink, out uint pdwCookie)
		{
			pdwCookie = ++_LastCookie;
			Sinks[pdwCookie] = pUnkSink;
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			uint cookie;
			Advise(pUnkSink, out cookie);
			pdwCookie = (int)cookie;
		}

		public void Unadvise(uint dwCookie) { Sinks.Remove(dwCookie); }
		public void Unadvise(int dwCookie) { Sinks.Remove((uint)dwCookie); }
	}

	/// <summary>The text of a document (IVsTextLines), as lines without their line breaks.</summary>
	public partial class TextLines
	{
		const int E_INVALIDARG = unchecked((int)0x80070057);
		readonly List<string> _Lines = new List<string>();
		readonly string _NewLine;
		readonly Dictionary<Guid, ConnectionPoint> _ConnectionPoints = new Dictionary<Guid, ConnectionPoint>();
		public IVsTextLines Proxy;

		public TextLines(string text)
		{
			_NewLine = text.Contains("\r\n") ? "\r\n" : "\n";
			_Lines.AddRange(text.Replace("\r\n", "\n").Split('\n'));
		}

		public string Text { get { return string.Join(_NewLine, _Lines.ToArray()); } }

		int Position(int line, int index)
		{
			int position = 0;
			for (int i = 0; i < line; i++)
				position += _Lines[i].Length + _NewLine.Length;
			return position + index;
		}

		bool Valid(int line, int index)
		{
			return line >= 0 && line < _Lines.Count && index >= 0 && index <= _Lines[line].Length;
		}

		public int GetLineCount(out int piLineCount) { piLineCount = _Lines.Count; return 0; }

		public int GetLengthOfLine(int iLine, out int piLength)
		{
			piLength = iLine >= 0 && iLine < _Lines.Count ? _Lines[iLine].Length : 0;
			return iLine >= 0 && iLine < _Lines.Count ? 0 : E_INVALIDARG;
		}

		public int GetLastLineIndex(out int piLine, out int piIndex)
		{
			piLine = _Lines.Count - 1;
			piIndex = _Lines[piLine].Length;
			return 0;
		}

		public int GetSize(out int piLength) { piLength = Text.Length; return 0; }

		public int GetPositionOfLineIndex(int iLine, int iIndex, out int piPosition)
		{
			piPosition = Valid(iLine, iIndex) ? Position(iLine, iIndex) : 0;
			return Valid(iLine, iIndex) ? 0 : E_INVALIDARG;
		}

		public int GetLineIndexOfPosition(int iPosition, out int piLine, out int piColumn)
		{
			piLine = 0;
			piColumn = iPosition;
			while (piLine < _Lines.Count - 1 && piColumn > _Lines[piLine].Length)
			{
				piColumn -= _Lines[piLine].Length + _NewLine.Length;
				piLine++;
			}
			return piColumn <= _Lines[piLine].Length ? 0 : E_INVALIDARG;
		}

		public int GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf)
		{
			pbstrBuf = null;
			if (!Valid(iStartLine, iStartIndex) || !Valid(iEndLine, iEndIndex))
				return E_INVALIDARG;
			int start = Position(iStartLine, iStartIndex);
			pbstrBuf = Text.Substring(start, Position(iEndLine, iEndIndex) - start);
			return 0;
		}

		readonly List<LineMarker> _Markers = new List<LineMarker>();

		/// <summary>A point that follows the text's changes (both edges after text inserted at it), as a view's caret and anchor do.</summary>
		public LineMarker Track(int line, int index)
		{
			LineMarker marker = new LineMarker(_Markers, 0, null);
			marker.SetBehavior(LineMarker.MB_RIGHTEDGE_RIGHTTRACK);
			marker.ResetSpan(line, index, line, index);
			_Markers.Add(marker);
			return marker;
		}

		/// <summary>A marker over the span (IVsTextLineMarker) that follows the text's changes.</summary>
		public int CreateLineMarker(int iMarkerType, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IVsTextMarkerClient pClient, IVsTextLineMarker[] ppMarker)
		{
			if (!Valid(iStartLine, iStartIndex) || !Valid(iEndLine, iEndIndex))
				return E_INVALIDARG;
			LineMarker marker = new LineMarker(_Markers, iMarkerType, pClient);
			marker.ResetSpan(iStartLine, iStartIndex, iEndLine, iEndIndex);
			_Markers.Add(marker);
			if (ppMarker != null && ppMarker.Length > 0)
				ppMarker[0] = marker.Proxy = ComStandIn.Create<IVsTextLineMarker>(marker, typeof(IVsTextMarker));
			return 0;
		}

		/// <summary>The text from a position on (IVsTextStream), copied with a closing null to the caller's memory.</summary>
		public int GetStream(int iPos, int iLength, IntPtr pszText)
		{
			string text = Text;
			if (iPos < 0 || iLength < 0 || iPos + iLength > text.Length)
				return E_INVALIDARG;
			Marshal.Copy((text.Substring(iPos, iLength) + "\0").ToCharArray(), 0, pszText, iLength + 1);
			return 0;
		}

		/// <summary>Replaces the text from a position on (IVsTextStream), as the lines are replaced.</summary>
		public int ReplaceStream(int iPos, int iOldLen, IntPtr pszText, int iNewLen)
		{
			int startLine, startIndex, endLine, endIndex;
			if (GetLineIndexOfPosition(iPos, out startLine, out startIndex) != 0 || GetLineIndexOfPosition(iPos + iOldLen, out endLine, out endIndex) != 0)
				return E_INVALIDARG;
			return ReplaceLines(startLine, startIndex, endLine, endIndex, pszText, iNewLen, null);
		}

		/// <summary>A line's text, in memory the caller gives back with ReleaseLineData, and its line break.</summary>
		public int GetLineData(int iLine, LINEDATA[] pLineData, MARKERDATA[] pMarkerData)
		{
			if (iLine < 0 || iLine >= _Lines.Count)
				return E_INVALIDARG;
			pLineData[0].pszText = Marshal.StringToCoTaskMemUni(_Lines[iLine]);
			pLineData[0].iLength = _Lines[iLine].Length;
			pLineData[0].iEolType = iLine == _Lines.Count - 1 ? EOLTYPE.eolNONE : _NewLine == "\n" ? EOLTYPE.eolLF : EOLTYPE.eolCRLF;
			return 0;
		}

		public int ReleaseLineData(LINEDATA[] pLineData)
		{
			Marshal.FreeCoTaskMem(pLineData[0].pszText);
			pLineData[0].pszText = IntPtr.Zero;
			return 0;
		}

		/// <summary>
		/// Replaces the span with the text; tells the span the new text takes, and the sinks of
		/// IVsTextLinesEvents which lines changed.
		/// </summary>
		public int ReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan)
		{
			if (!Valid(iStartLine, iStartIndex) || !Valid(iEndLine, iEndIndex))
				return E_INVALIDARG;
			// The buffer keeps one line end: the inserted text's line ends take it, so the positions below count them as the text holds them.
			string inserted = pszText == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(pszText, iNewLen).Replace("\r\n", "\n").Replace("\n", _NewLine);
			string text = Text;
			int start = Position(iStartLine, iStartIndex);
			int oldEnd = Position(iEndLine, iEndIndex);
			string newText = text.Substring(0, start) + inserted + text.Substring(oldEnd);
			if (oldEnd > start || inserted.Length > 0)
			{
				Undo.Add(new EditUndoUnit(this, start, inserted.Length, text.Substring(start, oldEnd - start)));
				_StateFlags |= (uint)BUFFERSTATEFLAGS.BSF_MODIFIED;
			}
			List<int[]> spans = new List<int[]>();
			foreach (LineMarker marker in _Markers)
				spans.Add(new[] { marker.Track(Position(marker.Span.iStartLine, marker.Span.iStartIndex), start, oldEnd, inserted.Length, true),
					marker.Track(Position(marker.Span.iEndLine, marker.Span.iEndIndex), start, oldEnd, inserted.Length, false) });
			_Lines.Clear();
			_Lines.AddRange(newText.Replace("\r\n", "\n").Split('\n'));
			List<LineMarker> moved = new List<LineMarker>();
			for (int i = 0; i < spans.Count; i++)
			{
				int startLine, startIndex, endLine, endIndex;
				GetLineIndexOfPosition(spans[i][0], out startLine, out startIndex);
				GetLineIndexOfPosition(spans[i][1], out endLine, out endIndex);
				if (_Markers[i].Move(startLine, startIndex, endLine, endIndex))
					moved.Add(_Markers[i]);
			}
			foreach (LineMarker marker in moved)
				marker.NotifyMoved();
			int newEndLine, newEndIndex;
			GetLineIndexOfPosition(start + inserted.Length, out newEndLine, out newEndIndex);
			if (pChangedSpan != null && pChangedSpan.Length > 0)
				pChangedSpan[0] = new TextSpan { iStartLine = iStartLine, iStartIndex = iStartIndex, iEndLine = newEndLine, iEndIndex = newEndIndex };
			TextLineChange[] change = { new TextLineChange { iStartLine = iStartLine, iStartIndex = iStartIndex, iOldEndLine = iEndLine, iOldEndIndex = iEndIndex, iNewEndLine = newEndLine, iNewEndIndex = newEndIndex } };
			foreach (object sink in Sinks(typeof(IVsTextLinesEvents).GUID))
				((IVsTextLinesEvents)sink).OnChangeLineText(change, 1);
			return 0;
		}

		/// <summary>The buffer's undo manager.</summary>
		public readonly UndoManager Undo = new UndoManager();
		IOleUndoManager _UndoProxy;

		public int GetUndoManager(out IOleUndoManager ppUndoManager)
		{
			ppUndoManager = _UndoProxy ?? (_UndoProxy = ComStandIn.Create<IOleUndoManager>(Undo));
			return 0;
		}

		/// <summary>The buffer's state (BUFFERSTATEFLAGS): modified (BSF_MODIFIED) from its first change until it is saved.</summary>
		uint _StateFlags;

		public int GetStateFlags(out uint pdwReadOnlyFlags) { pdwReadOnlyFlags = _StateFlags; return 0; }
		public int SetStateFlags(uint dwReadOnlyFlags) { _StateFlags = dwReadOnlyFlags; return 0; }

		/// <summary>The buffer's language service: C#'s or Visual Basic's for their files, else none (LanguageServices.cs).</summary>
		public int GetLanguageServiceID(out Guid pguidLangService) { pguidLangService = LanguageService; return 0; }

		// IConnectionPointContainer
		public void FindConnectionPoint(ref Guid riid, out System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP)
		{
			ConnectionPoint point;
			if (!_ConnectionPoints.TryGetValue(riid, out point))
				_ConnectionPoints[riid] = point = new ConnectionPoint();
			ppCP = ComStandIn.Create<System.Runtime.InteropServices.ComTypes.IConnectionPoint>(point);
		}

		IEnumerable<object> Sinks(Guid events)
		{
			ConnectionPoint point;
			return _ConnectionPoints.TryGetValue(events, out point) ? new List<object>(point.Sinks.Values) : new List<object>();
		}
	}

	/// <summary>
	/// A buffer's undo manager (IOleUndoManager): the undo and redo stacks, and the parent units
	/// open for the edits being made, the innermost last.
	/// </summary>
	public class UndoManager
	{
		const int S_FALSE = 1;
		readonly List<IOleParentUndoUnit> _Open = new List<IOleParentUndoUnit>();
		readonly List<IOleUndoUnit> _Undo = new List<IOleUndoUnit>();
		readonly List<IOleUndoUnit> _Redo = new List<IOleUndoUnit>();

		public void Open(IOleParentUndoUnit pPUU) { _Open.Add(pPUU); }

		/// <summary>Closes the innermost open unit; a committed one joins its parent or the undo stack.</summary>
		public int Close(IOleParentUndoUnit pPUU, int fCommit)
		{
			if (_Open.Count == 0)
				return S_FALSE;
			_Open.RemoveAt(_Open.Count - 1);
			if (fCommit != 0)
				Add(pPUU);
			return 0;
		}

		public void Add(IOleUndoUnit pUU)
		{
			if (_Moving)
				return;
			if (_Open.Count > 0)
				_Open[_Open.Count - 1].Add(pUU);
			else
			{
				_Undo.Add(pUU);
				_Redo.Clear();
			}
		}

		public int GetOpenParentState(out uint pdwState)
		{
			pdwState = 0;
			if (_Open.Count == 0)
				return S_FALSE;
			_Open[_Open.Count - 1].GetParentState(out pdwState);
			return 0;
		}

		public void EnumUndoable(out IEnumOleUndoUnits ppEnum) { ppEnum = Enumerate(_Undo); }
		public void EnumRedoable(out IEnumOleUndoUnits ppEnum) { ppEnum = Enumerate(_Redo); }

		// The core's own interop of the undo manager hands the units as COM pointers, each fetched one referenced.
		public int EnumUndoable(out DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits ppEnum) { ppEnum = Pointers(_Undo); return 0; }
		public int EnumRedoable(out DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits ppEnum) { ppEnum = Pointers(_Redo); return 0; }
		public int UndoTo(IntPtr pUU) { UndoTo((IOleUndoUnit)Marshal.GetObjectForIUnknown(pUU)); return 0; }
		public int RedoTo(IntPtr pUU) { RedoTo((IOleUndoUnit)Marshal.GetObjectForIUnknown(pUU)); return 0; }

		static DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits Pointers(List<IOleUndoUnit> stack)
		{
			List<IntPtr> topFirst = stack.ConvertAll(Marshal.GetIUnknownForObject);
			topFirst.Reverse();
			return ComStandIn.Create<DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits>(new Enumerator<IntPtr>(topFirst));
		}

		static IEnumOleUndoUnits Enumerate(List<IOleUndoUnit> stack)
		{
			List<IOleUndoUnit> topFirst = new List<IOleUndoUnit>(stack);
			topFirst.Reverse();
			return ComStandIn.Create<IEnumOleUndoUnits>(new Enumerator<IOleUndoUnit>(topFirst));
		}

		/// <summary>Drops the unit and the older ones (all of them for none) from the undo stack.</summary>
		public void DiscardFrom(IOleUndoUnit pUU)
		{
			int index = pUU == null ? _Undo.Count - 1 : _Undo.IndexOf(pUU);
			if (index >= 0)
				_Undo.RemoveRange(0, index + 1);
		}

		/// <summary>Undoes the units down to the given one (the last one for none).</summary>
		public void UndoTo(IOleUndoUnit pUU) { Move(_Undo, _Redo, pUU); }
		public void RedoTo(IOleUndoUnit pUU) { Move(_Redo, _Undo, pUU); }

		// The edits an undo or redo makes add no units of their own.
		bool _Moving;

		void Move(List<IOleUndoUnit> from, List<IOleUndoUnit> to, IOleUndoUnit last)
		{
			_Moving = true;
			while (from.Count > 0)
			{
				IOleUndoUnit unit = from[from.Count - 1];
				from.RemoveAt(from.Count - 1);
				unit.Do(null);
				to.Add(unit);
				if (last == null || unit == last)
					break;
			}
			_Moving = false;
		}
	}

	/// <summary>The undo unit of an edit of a buffer: doing it puts the replaced text back, and then holds the edit's text to redo it.</summary>
	public class EditUndoUnit : IOleUndoUnit
	{
		readonly TextLines _Lines;
		readonly int _Start;
		int _Length;
		string _Replaced;

		public EditUndoUnit(TextLines lines, int start, int length, string replaced)
		{
			_Lines = lines;
			_Start = start;
			_Length = length;
			_Replaced = replaced;
		}

		public void Do(IOleUndoManager pUndoManager)
		{
			string edited = _Lines.Text.Substring(_Start, _Length);
			IntPtr text = Marshal.StringToCoTaskMemUni(_Replaced);
			_Lines.ReplaceStream(_Start, _Length, text, _Replaced.Length);
			Marshal.FreeCoTaskMem(text);
			_Length = _Replaced.Length;
			_Replaced = edited;
		}

		public void GetDescription(out string pBstr) { pBstr = "Edit"; }
		public void GetUnitType(out Guid pClsid, out int plID) { pClsid = GetType().GUID; plID = 0; }
		public void OnNextAdd() { }
	}

	/// <summary>A marker over a span of a document's text (IVsTextLineMarker), moved as the text changes.</summary>
	public partial class LineMarker
	{
		internal const uint MB_LEFTEDGE_LEFTTRACK = 2, MB_RIGHTEDGE_RIGHTTRACK = 4;
		readonly List<LineMarker> _Markers;
		readonly int _Type;
		IVsTextMarkerClient _Client;
		uint _Behavior;
		public TextSpan Span;

		public LineMarker(List<LineMarker> markers, int type, IVsTextMarkerClient client)
		{
			_Markers = markers;
			_Type = type;
			_Client = client;
		}

		/// <summary>
		/// Where a position of an edge goes when the text from start to oldEnd is replaced by text
		/// of the length: after the change it moves by the difference; inside the replaced text it
		/// goes to the change's start; at an insertion it stays before the new text when the edge
		/// tracks left (a start edge with MB_LEFTEDGE_LEFTTRACK, an end edge without MB_RIGHTEDGE_RIGHTTRACK).
		/// </summary>
		public int Track(int position, int start, int oldEnd, int length, bool startEdge)
		{
			if (position < start)
				return position;
			if (position > oldEnd || (position == oldEnd && oldEnd > start))
				return position + length - (oldEnd - start);
			if (position > start)
				return start;
			bool tracksLeft = startEdge ? (_Behavior & MB_LEFTEDGE_LEFTTRACK) != 0 : (_Behavior & MB_RIGHTEDGE_RIGHTTRACK) == 0;
			return tracksLeft || oldEnd > start ? start : start + length;
		}

		public int GetCurrentSpan(TextSpan[] pSpan) { pSpan[0] = Span; return 0; }

		public int ResetSpan(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex)
		{
			Span = new TextSpan { iStartLine = iStartLine, iStartIndex = iStartIndex, iEndLine = iEndLine, iEndIndex = iEndIndex };
			return 0;
		}

		public int GetType(out int piMarkerType) { piMarkerType = _Type; return 0; }
		public int SetBehavior(uint dwBehavior) { _Behavior = dwBehavior; return 0; }
		public int GetBehavior(out uint pdwBehavior) { pdwBehavior = _Behavior; return 0; }
		public int UnadviseClient() { _Client = null; return 0; }

		/// <summary>The marker leaves the text: it no longer follows its changes.</summary>
		public int Invalidate()
		{
			_Markers.Remove(this);
			return 0;
		}
	}

	/// <summary>A view of a document (IVsTextView): its caret and selection over the text.</summary>
	public partial class TextViewStandIn
	{
		readonly TextLines _Lines;
		// The caret and the anchor follow the buffer's changes, as the IDE's view moves them when text is replaced.
		readonly LineMarker _Anchor, _Caret;
		int _AnchorLine { get { return _Anchor.Span.iStartLine; } set { _Anchor.Span.iStartLine = _Anchor.Span.iEndLine = value; } }
		int _AnchorColumn { get { return _Anchor.Span.iStartIndex; } set { _Anchor.Span.iStartIndex = _Anchor.Span.iEndIndex = value; } }
		int _CaretLine { get { return _Caret.Span.iStartLine; } set { _Caret.Span.iStartLine = _Caret.Span.iEndLine = value; } }
		int _CaretColumn { get { return _Caret.Span.iStartIndex; } set { _Caret.Span.iStartIndex = _Caret.Span.iEndIndex = value; } }

		// Each view is a window of its own, as in the IDE: the core tells views apart by their window handle.
		static int _LastWindowHandle;
		readonly IntPtr _WindowHandle = new IntPtr(++_LastWindowHandle);

		public TextViewStandIn(TextLines lines) { _Lines = lines; _Anchor = lines.Track(0, 0); _Caret = lines.Track(0, 0); }

		public int GetBuffer(out IVsTextLines ppBuffer) { ppBuffer = _Lines.Proxy; return 0; }
		public int GetCaretPos(out int piLine, out int piColumn) { piLine = _CaretLine; piColumn = _CaretColumn; return 0; }

		public int SetCaretPos(int iLine, int iColumn)
		{
			_AnchorLine = _CaretLine = iLine;
			_AnchorColumn = _CaretColumn = iColumn;
			return 0;
		}

		public int GetSelection(out int piAnchorLine, out int piAnchorCol, out int piEndLine, out int piEndCol)
		{
			piAnchorLine = _AnchorLine;
			piAnchorCol = _AnchorColumn;
			piEndLine = _CaretLine;
			piEndCol = _CaretColumn;
			return _AnchorLine == _CaretLine && _AnchorColumn == _CaretColumn ? 1 : 0;
		}

		public int SetSelection(int iAnchorLine, int iAnchorCol, int iEndLine, int iEndCol)
		{
			_AnchorLine = iAnchorLine;
			_AnchorColumn = iAnchorCol;
			_CaretLine = iEndLine;
			_CaretColumn = iEndCol;
			return 0;
		}

		/// <summary>The buffer position of a line and column; a column past the line's end is that many virtual spaces after it.</summary>
		public int GetNearestPosition(int iLine, int iCol, out int piPos, out int piVirtualSpaces)
		{
			int length;
			_Lines.GetLengthOfLine(iLine, out length);
			_Lines.GetPositionOfLineIndex(iLine, Math.Min(iCol, length), out piPos);
			piVirtualSpaces = Math.Max(0, iCol - length);
			return 0;
		}

		/// <summary>Empties the selection at the caret, or at the anchor when asked.</summary>
		public int ClearSelection(int fMoveToAnchor)
		{
			if (fMoveToAnchor != 0)
				return SetCaretPos(_AnchorLine, _AnchorColumn);
			return SetCaretPos(_CaretLine, _CaretColumn);
		}

		public int GetLineAndColumn(int iPos, out int piLine, out int piIndex) { return _Lines.GetLineIndexOfPosition(iPos, out piLine, out piIndex); }

		public int GetSelectedText(out string pbstrText)
		{
			bool anchorFirst = _AnchorLine < _CaretLine || (_AnchorLine == _CaretLine && _AnchorColumn <= _CaretColumn);
			return anchorFirst ? _Lines.GetLineText(_AnchorLine, _AnchorColumn, _CaretLine, _CaretColumn, out pbstrText)
				: _Lines.GetLineText(_CaretLine, _CaretColumn, _AnchorLine, _AnchorColumn, out pbstrText);
		}

		/// <summary>Selections are streams: the stand-in has no box selection.</summary>
		public TextSelMode GetSelectionMode() { return TextSelMode.SM_STREAM; }
		public int SetSelectionMode(TextSelMode iSelMode) { return iSelMode == TextSelMode.SM_STREAM ? 0 : HResult.E_INVALIDARG; }

		/// <summary>The view has no window and shows the whole text: its vertical bar (1) spans the lines, its horizontal one the longest line.</summary>
		public int GetScrollInfo(int iBar, out int piMinUnit, out int piMaxUnit, out int piVisibleUnits, out int piFirstVisibleUnit)
		{
			int count;
			_Lines.GetLineCount(out count);
			int longest = 0;
			for (int line = 0; line < count; line++)
			{
				int length;
				_Lines.GetLengthOfLine(line, out length);
				longest = Math.Max(longest, length);
			}
			piMinUnit = piFirstVisibleUnit = 0;
			piVisibleUnits = iBar == 1 ? count : longest;
			piMaxUnit = Math.Max(0, piVisibleUnits - 1);
			return 0;
		}

		public IntPtr GetWindowHandle() { return _WindowHandle; }
	}

	/// <summary>The window frame of a document's view (IVsWindowFrame).</summary>
	public class WindowFrame
	{
		readonly Dictionary<int, object> _Properties = new Dictionary<int, object>();

		public WindowFrame(uint docCookie, string moniker, object view, object docData)
		{
			_Properties[(int)__VSFPROPID.VSFPROPID_DocCookie] = (int)docCookie;
			_Properties[(int)__VSFPROPID.VSFPROPID_pszMkDocument] = moniker;
			_Properties[(int)__VSFPROPID.VSFPROPID_DocView] = view;
			_Properties[(int)__VSFPROPID.VSFPROPID_DocData] = docData;
			_Properties[(int)__VSFPROPID.VSFPROPID_Caption] = System.IO.Path.GetFileName(moniker);
			_Properties[(int)__VSFPROPID.VSFPROPID_Type] = 1; // a document window
		}

		public int GetProperty(int propid, out object pvar)
		{
			return _Properties.TryGetValue(propid, out pvar) ? 0 : HResult.E_INVALIDARG;
		}

		public int SetProperty(int propid, object var) { _Properties[propid] = var; return 0; }

		public int IsVisible() { return 0; }
		public int Show() { return 0; }
	}

	/// <summary>
	/// The running document table (IVsRunningDocumentTable): each open document by its cookie,
	/// with its text as its document data, and the sinks told when one is first locked or shown.
	/// </summary>
	public partial class RunningDocumentTable
	{
		public class Entry
		{
			public uint Cookie;
			public string Moniker;
			public object DocData;
			public IVsWindowFrame Frame;
		}

		readonly List<Entry> _Entries = new List<Entry>();
		readonly ConnectionPoint _Sinks = new ConnectionPoint();

		public Entry Register(string moniker, object docData)
		{
			Entry entry = new Entry { Cookie = (uint)_Entries.Count + 1, Moniker = moniker, DocData = docData };
			_Entries.Add(entry);
			foreach (IVsRunningDocTableEvents sink in new List<object>(_Sinks.Sinks.Values))
				sink.OnAfterFirstDocumentLock(entry.Cookie, (uint)_VSRDTFLAGS.RDT_EditLock, 0, 1);
			return entry;
		}

		public void Shown(Entry entry, IVsWindowFrame frame)
		{
			entry.Frame = frame;
			foreach (object sink in new List<object>(_Sinks.Sinks.Values))
				if (sink is IVsRunningDocTableEvents2)
					((IVsRunningDocTableEvents2)sink).OnBeforeDocumentWindowShow(entry.Cookie, 1, frame);
		}

		Entry Find(uint cookie) { return _Entries.Find(entry => entry.Cookie == cookie); }

		public int AdviseRunningDocTableEvents(IVsRunningDocTableEvents pSink, out uint pdwCookie)
		{
			_Sinks.Advise(pSink, out pdwCookie);
			return 0;
		}

		public int UnadviseRunningDocTableEvents(uint dwCookie) { _Sinks.Unadvise(dwCookie); return 0; }

		public int GetRunningDocumentsEnum(out IEnumRunningDocuments ppenum)
		{
			List<uint> cookies = _Entries.ConvertAll(entry => entry.Cookie);
			ppenum = ComStandIn.Create<IEnumRunningDocuments>(new Enumerator<uint>(cookies));
			return 0;
		}

		public int GetDocumentInfo(uint docCookie, out uint pgrfRDTFlags, out uint pdwReadLocks, out uint pdwEditLocks, out string pbstrMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData)
		{
			Entry entry = Find(docCookie);
			pgrfRDTFlags = 0;
			pdwReadLocks = 0;
			pdwEditLocks = entry == null ? 0u : 1u;
			pbstrMkDocument = entry == null ? null : entry.Moniker;
			ppHier = null;
			pitemid = 0;
			ppunkDocData = entry == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(entry.DocData);
			return entry == null ? HResult.E_INVALIDARG : 0;
		}

		public int FindAndLockDocument(uint dwRDTLockType, string pszMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData, out uint pdwCookie)
		{
			Entry entry = _Entries.Find(e => string.Equals(e.Moniker, pszMkDocument, StringComparison.OrdinalIgnoreCase));
			ppHier = null;
			pitemid = 0;
			ppunkDocData = entry == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(entry.DocData);
			pdwCookie = entry == null ? 0 : entry.Cookie;
			return entry == null ? 1 : 0;
		}
	}

	/// <summary>An enumerator of the IDE's IEnum* interfaces over a list.</summary>
	public class Enumerator<T>
	{
		readonly List<T> _Items;
		int _Next;

		public Enumerator(List<T> items) { _Items = items; }

		public int Next(uint celt, T[] rgelt, out uint pceltFetched)
		{
			pceltFetched = 0;
			while (pceltFetched < celt && _Next < _Items.Count)
				rgelt[pceltFetched++] = _Items[_Next++];
			return pceltFetched == celt ? 0 : 1;
		}

		public int Reset() { _Next = 0; return 0; }
		public int GetCount(out uint pCount) { pCount = (uint)_Items.Count; return 0; }
		public int Skip(uint celt) { _Next += (int)celt; return _Next <= _Items.Count ? 0 : 1; }
	}

	/// <summary>The text manager (IVsTextManager): the active view of each buffer.</summary>
	public class VsTextManager
	{
		public readonly Dictionary<IVsTextBuffer, IVsTextView> ActiveViews = new Dictionary<IVsTextBuffer, IVsTextView>();

		public int GetActiveView(int fMustHaveFocus, IVsTextBuffer pBuffer, out IVsTextView ppView)
		{
			ppView = null;
			if (pBuffer == null)
				foreach (IVsTextView view in ActiveViews.Values)
					ppView = view;
			else
				ActiveViews.TryGetValue(pBuffer, out ppView);
			return ppView == null ? HResult.E_INVALIDARG : 0;
		}

		/// <summary>
		/// The user's editor settings for a language (IVsTextManager2): the stand-in has no options
		/// dialog, so they are the IDE's defaults (tabs of 4, indents of 4 spaces, smart indenting).
		/// </summary>
		public int GetUserPreferences2(VIEWPREFERENCES2[] pViewPrefs, FRAMEPREFERENCES2[] pFramePrefs, LANGPREFERENCES2[] pLangPrefs, FONTCOLORPREFERENCES2[] pColorPrefs)
		{
			if (pLangPrefs != null && pLangPrefs.Length > 0)
			{
				pLangPrefs[0].uTabSize = 4;
				pLangPrefs[0].uIndentSize = 4;
				pLangPrefs[0].fInsertTabs = 0;
				pLangPrefs[0].IndentStyle = vsIndentStyle.vsIndentStyleSmart;
			}
			return 0;
		}

		/// <summary>The views of a buffer (one each here).</summary>
		public int EnumViews(IVsTextBuffer pBuffer, out IVsEnumTextViews ppEnum)
		{
			List<IVsTextView> views = new List<IVsTextView>();
			IVsTextView view;
			if (pBuffer != null && ActiveViews.TryGetValue(pBuffer, out view))
				views.Add(view);
			ppEnum = ComStandIn.Create<IVsEnumTextViews>(new Enumerator<IVsTextView>(views));
			return 0;
		}
	}

	/// <summary>
	/// The IDE's component model (SComponentModel): here only the editor's adapters, which find
	/// no WPF editor behind a view, since this stand-in's views have none (WPF can't run here).
	/// </summary>
	public class ComponentModel
	{
		public T GetService<T>() where T : class
		{
			if (typeof(T) == typeof(Microsoft.VisualStudio.Editor.IVsEditorAdaptersFactoryService))
				return ComStandIn.Create<T>(new EditorAdapters());
			throw new NotImplementedException(string.Format("The IDE stand-in's component model has no {0}.", typeof(T).Name));
		}
	}

	public class EditorAdapters
	{
		public Microsoft.VisualStudio.Text.Editor.IWpfTextView GetWpfTextView(IVsTextView viewAdapter) { return null; }
	}

	/// <summary>The shell's UI (IVsUIShell): the frames of its document windows.</summary>
	public partial class VsUIShell
	{
		public readonly List<IVsWindowFrame> DocumentFrames = new List<IVsWindowFrame>();

		public int GetDocumentWindowEnum(out IEnumWindowFrames ppenum)
		{
			ppenum = ComStandIn.Create<IEnumWindowFrames>(new Enumerator<IVsWindowFrame>(new List<IVsWindowFrame>(DocumentFrames)));
			return 0;
		}
	}
}
