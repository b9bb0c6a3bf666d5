using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using CoreTests;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Platform.Drawing;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using PlatformImage = DevExpress.ZenmeRix.Platform.Drawing.Image;
using PlatformPoint = DevExpress.ZenmeRix.Platform.Drawing.Point;
using DevExpress.ZenmeRix.Adornments;

namespace RefactoringTests
{
	/// <summary>
	/// An object the IDE would hand in, of one or more of its interfaces: a call goes to the
	/// handler of its name, which answers it (filling its out arguments); a call with no handler
	/// returns its type's default.
	/// </summary>
	class IdeObject : RealProxy, IRemotingTypeInfo
	{
		readonly Type[] _Types;
		public readonly Dictionary<string, Func<object[], object>> Handlers = new Dictionary<string, Func<object[], object>>();

		public IdeObject(params Type[] types) : base(types[0]) { _Types = types; }
		public string TypeName { get; set; }
		public bool CanCastTo(Type type, object o)
		{
			foreach (Type own in _Types)
				if (type.IsAssignableFrom(own))
					return true;
			return false;
		}
		public T Get<T>() { return (T)GetTransparentProxy(); }
		public IdeObject On(string name, Func<object[], object> handler)
		{
			Handlers[name] = handler;
			return this;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo method = (MethodInfo)call.MethodBase;
			object[] args = call.Args;
			Func<object[], object> handler;
			object result = null;
			// The object's own methods answer for the object itself, as the core keeps views and
			// markers in dictionaries and lists.
			if (method.DeclaringType == typeof(object))
				result = method.Name == "Equals" ? (object)(args[0] != null && RemotingServices.IsTransparentProxy(args[0]) && RemotingServices.GetRealProxy(args[0]) == this)
					: method.Name == "GetHashCode" ? (object)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this) : null;
			else if (Handlers.TryGetValue(method.Name, out handler))
				result = handler(args);
			else if (method.ReturnType == typeof(int) && method.DeclaringType.Namespace.StartsWith("Microsoft.VisualStudio"))
				result = VSConstants.E_NOTIMPL;
			if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
				result = Activator.CreateInstance(method.ReturnType);
			ParameterInfo[] parameters = method.GetParameters();
			for (int i = 0; i < parameters.Length; i++)
				if (parameters[i].ParameterType.IsByRef && args[i] == null && parameters[i].ParameterType.GetElementType().IsValueType)
					args[i] = Activator.CreateInstance(parameters[i].ParameterType.GetElementType());
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}
	}

	/// <summary>The editor's view as the core wraps it; its drawing side is not needed here.</summary>
	class EditorView : TextView
	{
		public EditorView(IVsTextView view) : base(view) { }
		public override void LockView() { }
		public override void UnlockView(bool invalidate) { }
		public override void Invalidate() { }
		public override void ShowCaret() { }
		public override void HideCaret() { }
		public override PlatformImage GetTextViewImage() { throw new NotSupportedException(); }
		public override PlatformImage GetTextViewImage(Rect rectangle) { throw new NotSupportedException(); }
		public override SizeF MeasureString(string text, Font font, bool useDisplayFormat) { return new SizeF(text.Length * 7, 14); }
		public override Size MeasureString(string text, string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle, bool useDisplayFormat) { return new Size(text.Length * 7, 14); }
		public override ElementFrameGeometry CalculateGeometry(SourceRange range, PlatformPoint startFraction, PlatformPoint endFraction) { throw new NotSupportedException(); }
	}

	/// <summary>The IDE version's text view manager: it wraps each editor view in an EditorView.</summary>
	class EditorViewManager : DevExpress.ZenmeRix.TextViews.TextViewManager
	{
		public override object CreateTextView(IVsTextView view) { return new EditorView(view); }
		public override bool ImeCompositionActive { get { return false; } }
	}

	/// <summary>
	/// The IDE's text buffer of one file: its lines in memory, read and replaced as the core asks
	/// (a class of its own, as the core asks the buffer for its interfaces through COM).
	/// </summary>
	class EditorBuffer : IVsTextLines, IVsTextStream, IVsCompoundAction
	{
		const int E_NOTIMPL = VSConstants.E_NOTIMPL;
		// The buffer's compound actions (the core's edits grouped as one undo step): it keeps no undo.
		public int OpenCompoundAction(string pszDescription) { return VSConstants.S_OK; }
		public int AbortCompoundAction() { return VSConstants.S_OK; }
		public int CloseCompoundAction() { return VSConstants.S_OK; }
		public int FlushEditActions() { return VSConstants.S_OK; }
		public readonly List<string> Lines = new List<string>();

		/// <summary>
		/// A line marker: a span of the text (positions in it) that follows the edits around it,
		/// as the core's edit points keep their places with them. Text put in at a left edge that
		/// tracks left (or a right edge that tracks right) goes into the span, else beside it.
		/// </summary>
		class Marker
		{
			public int Start, End;
			public uint Behavior;
			public IVsTextMarkerClient Client;
			public IdeObject Object;
		}
		readonly List<Marker> _Markers = new List<Marker>();
		static int Moved(int position, int start, int end, int newLength, bool trackLeft)
		{
			if (position < start)
				return position;
			if (position > end || (position == end && end > start))
				return position + newLength - (end - start);
			if (position > start || end > start || trackLeft)
				return start;
			return start + newLength;
		}
		void MoveMarkers(int start, int end, int newLength)
		{
			foreach (Marker marker in _Markers.ToArray())
			{
				int markerStart = Moved(marker.Start, start, end, newLength, (marker.Behavior & (uint)MARKERBEHAVIORFLAGS.MB_LEFTEDGE_LEFTTRACK) != 0);
				int markerEnd = Math.Max(markerStart, Moved(marker.End, start, end, newLength, (marker.Behavior & (uint)MARKERBEHAVIORFLAGS.MB_RIGHTEDGE_RIGHTTRACK) == 0));
				if (markerStart == marker.Start && markerEnd == marker.End)
					continue;
				marker.Start = markerStart;
				marker.End = markerEnd;
				if (marker.Client != null)
					marker.Client.OnAfterMarkerChange(marker.Object.Get<IVsTextMarker>());
			}
		}
		public int CreateLineMarker(int iMarkerType, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IVsTextMarkerClient pClient, IVsTextLineMarker[] ppMarker)
		{
			Marker marker = new Marker { Start = Position(iStartLine, iStartIndex), End = Position(iEndLine, iEndIndex), Client = pClient };
			marker.Object = new IdeObject(typeof(IVsTextLineMarker), typeof(IVsTextMarker))
				.On("GetCurrentSpan", args => {
					int startLine, startColumn, endLine, endColumn;
					LineOf(marker.Start, out startLine, out startColumn);
					LineOf(marker.End, out endLine, out endColumn);
					((TextSpan[])args[0])[0] = new TextSpan { iStartLine = startLine, iStartIndex = startColumn, iEndLine = endLine, iEndIndex = endColumn };
					return VSConstants.S_OK;
				})
				.On("ResetSpan", args => {
					marker.Start = Position((int)args[0], (int)args[1]);
					marker.End = Position((int)args[2], (int)args[3]);
					return VSConstants.S_OK;
				})
				.On("SetBehavior", args => { marker.Behavior = (uint)args[0]; return VSConstants.S_OK; })
				.On("GetBehavior", args => { args[0] = marker.Behavior; return VSConstants.S_OK; })
				.On("UnadviseClient", args => { marker.Client = null; return VSConstants.S_OK; })
				.On("Invalidate", args => { _Markers.Remove(marker); return VSConstants.S_OK; });
			_Markers.Add(marker);
			ppMarker[0] = marker.Object.Get<IVsTextLineMarker>();
			return VSConstants.S_OK;
		}

		public EditorBuffer(string text) { Lines.AddRange(text.Replace("\r\n", "\n").Split('\n')); }

		public string Text { get { return string.Join("\r\n", Lines); } }
		public int Position(int line, int column)
		{
			int result = 0;
			for (int i = 0; i < line && i < Lines.Count; i++)
				result += Lines[i].Length + 2;
			return result + column;
		}
		public void LineOf(int position, out int line, out int column)
		{
			line = 0;
			while (line < Lines.Count - 1 && position > Lines[line].Length + 1)
			{
				position -= Lines[line].Length + 2;
				line++;
			}
			column = Math.Min(position, Lines[line].Length);
		}
		public string Between(int startLine, int startColumn, int endLine, int endColumn)
		{
			string text = Text;
			int start = Math.Min(Position(startLine, startColumn), text.Length);
			int end = Math.Min(Position(endLine, endColumn), text.Length);
			return text.Substring(start, Math.Max(0, end - start));
		}

		public int GetLineCount(out int piLineCount) { piLineCount = Lines.Count; return VSConstants.S_OK; }
		public int GetLastLineIndex(out int piLine, out int piIndex) { piLine = Lines.Count - 1; piIndex = Lines[piLine].Length; return VSConstants.S_OK; }
		public int GetLengthOfLine(int iLine, out int piLength) { piLength = iLine < Lines.Count ? Lines[iLine].Length : 0; return VSConstants.S_OK; }
		public int GetSize(out int piLength) { piLength = Text.Length; return VSConstants.S_OK; }
		public int GetPositionOfLine(int iLine, out int piPosition) { piPosition = Position(iLine, 0); return VSConstants.S_OK; }
		public int GetPositionOfLineIndex(int iLine, int iIndex, out int piPosition) { piPosition = Position(iLine, iIndex); return VSConstants.S_OK; }
		public int GetLineIndexOfPosition(int iPosition, out int piLine, out int piColumn) { LineOf(iPosition, out piLine, out piColumn); return VSConstants.S_OK; }
		public int GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf) { pbstrBuf = Between(iStartLine, iStartIndex, iEndLine, iEndIndex); return VSConstants.S_OK; }
		public int GetLineData(int iLine, LINEDATA[] pLineData, MARKERDATA[] pMarkerData)
		{
			string line = Lines[iLine];
			pLineData[0].pszText = Marshal.StringToHGlobalUni(line);
			pLineData[0].iLength = line.Length;
			return VSConstants.S_OK;
		}
		public int ReleaseLineData(LINEDATA[] pLineData) { Marshal.FreeHGlobal(pLineData[0].pszText); return VSConstants.S_OK; }
		public int CanReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iNewLen) { return VSConstants.S_OK; }
		public int ReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan)
		{
			string newText = pszText == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(pszText, iNewLen);
			newText = newText.Replace("\r\n", "\n").Replace("\n", "\r\n");
			string text = Text;
			int start = Math.Min(Position(iStartLine, iStartIndex), text.Length);
			int end = Math.Min(Position(iEndLine, iEndIndex), text.Length);
			text = text.Substring(0, start) + newText + text.Substring(end);
			Lines.Clear();
			Lines.AddRange(text.Replace("\r\n", "\n").Split('\n'));
			MoveMarkers(start, end, newText.Length);
			if (pChangedSpan != null && pChangedSpan.Length > 0)
			{
				int line, column;
				LineOf(start + newText.Length, out line, out column);
				pChangedSpan[0] = new TextSpan { iStartLine = iStartLine, iStartIndex = iStartIndex, iEndLine = line, iEndIndex = column };
			}
			return VSConstants.S_OK;
		}
		public int GetStateFlags(out uint pdwReadOnlyFlags) { pdwReadOnlyFlags = 0; return VSConstants.S_OK; }
		public int GetLanguageServiceID(out Guid pguidLangService) { pguidLangService = Guid.Empty; return VSConstants.S_OK; }
		public int GetUndoManager(out Microsoft.VisualStudio.OLE.Interop.IOleUndoManager ppUndoManager) { ppUndoManager = null; return E_NOTIMPL; }
		public int LockBuffer() { return VSConstants.S_OK; }
		public int UnlockBuffer() { return VSConstants.S_OK; }
		public int LockBufferEx(uint dwFlags) { return VSConstants.S_OK; }
		public int UnlockBufferEx(uint dwFlags) { return VSConstants.S_OK; }
		public int InitializeContent(string pszText, int iLength) { return E_NOTIMPL; }
		public int SetStateFlags(uint dwReadOnlyFlags) { return E_NOTIMPL; }
		public int SetLanguageServiceID(ref Guid guidLangService) { return E_NOTIMPL; }
		public int Reserved1() { return E_NOTIMPL; }
		public int Reserved2() { return E_NOTIMPL; }
		public int Reserved3() { return E_NOTIMPL; }
		public int Reserved4() { return E_NOTIMPL; }
		public int Reload(int fUndoable) { return E_NOTIMPL; }
		public int Reserved5() { return E_NOTIMPL; }
		public int Reserved6() { return E_NOTIMPL; }
		public int Reserved7() { return E_NOTIMPL; }
		public int Reserved8() { return E_NOTIMPL; }
		public int Reserved9() { return E_NOTIMPL; }
		public int Reserved10() { return E_NOTIMPL; }
		public int GetMarkerData(int iTopLine, int iBottomLine, MARKERDATA[] pMarkerData) { return E_NOTIMPL; }
		public int ReleaseMarkerData(MARKERDATA[] pMarkerData) { return E_NOTIMPL; }
		public int CopyLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszBuf, ref int pcchBuf) { return E_NOTIMPL; }
		public int EnumMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint dwFlags, out IVsEnumLineMarkers ppEnum) { ppEnum = null; return E_NOTIMPL; }
		public int FindMarkerByLineIndex(int iMarkerType, int iStartingLine, int iStartingIndex, uint dwFlags, out IVsTextLineMarker ppMarker) { ppMarker = null; return E_NOTIMPL; }
		public int AdviseTextLinesEvents(IVsTextLinesEvents pSink, out uint pdwCookie) { pdwCookie = 0; return E_NOTIMPL; }
		public int UnadviseTextLinesEvents(uint dwCookie) { return E_NOTIMPL; }
		public int GetPairExtents(TextSpan[] pSpanIn, TextSpan[] pSpanOut) { return E_NOTIMPL; }
		public int ReloadLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan) { return E_NOTIMPL; }
		public int IVsTextLinesReserved1(int iLine, LINEDATA[] pLineData, int fAttributes) { return E_NOTIMPL; }
		public int GetLineDataEx(uint dwFlags, int iLine, int iStartIndex, int iEndIndex, LINEDATAEX[] pLineData, MARKERDATA[] pMarkerData) { return E_NOTIMPL; }
		public int ReleaseLineDataEx(LINEDATAEX[] pLineData) { return E_NOTIMPL; }
		/// <summary>The IDE's automation point at a place of the buffer (one-based line and column), as a target picker drops its target.</summary>
		public int CreateEditPoint(int iLine, int iIndex, out object ppEditPoint)
		{
			ppEditPoint = new IdeObject(typeof(EnvDTE.EditPoint)).On("get_Line", a => iLine + 1).On("get_LineCharOffset", a => iIndex + 1).GetTransparentProxy();
			return VSConstants.S_OK;
		}
		public int ReplaceLinesEx(uint dwFlags, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan) { return E_NOTIMPL; }
		public int CreateTextPoint(int iLine, int iIndex, out object ppTextPoint) { ppTextPoint = null; return E_NOTIMPL; }

		public int GetStream(int iPos, int iLength, IntPtr pszDest)
		{
			string text = Text.Substring(iPos, iLength) + "\0";
			Marshal.Copy(text.ToCharArray(), 0, pszDest, text.Length);
			return VSConstants.S_OK;
		}
		public int ReplaceStream(int iPos, int iOldLen, IntPtr pszText, int iNewLen)
		{
			int startLine, startColumn, endLine, endColumn;
			LineOf(iPos, out startLine, out startColumn);
			LineOf(iPos + iOldLen, out endLine, out endColumn);
			return ReplaceLines(startLine, startColumn, endLine, endColumn, pszText, iNewLen, null);
		}
		public int CanReplaceStream(int iPos, int iOldLen, int iNewLen) { return VSConstants.S_OK; }
		public int CreateStreamMarker(int iMarkerType, int iPos, int iLength, IVsTextMarkerClient pClient, IVsTextStreamMarker[] ppMarker) { return E_NOTIMPL; }
		int IVsTextStream.EnumMarkers(int iPos, int iLen, int iMarkerType, uint dwFlags, out IVsEnumStreamMarkers ppEnum) { ppEnum = null; return E_NOTIMPL; }
		public int FindMarkerByPosition(int iMarkerType, int iStartingPos, uint dwFlags, out IVsTextStreamMarker ppMarker) { ppMarker = null; return E_NOTIMPL; }
		public int AdviseTextStreamEvents(IVsTextStreamEvents pSink, out uint pdwCookie) { pdwCookie = 0; return E_NOTIMPL; }
		public int UnadviseTextStreamEvents(uint dwCookie) { return E_NOTIMPL; }
		public int ReloadStream(int iPos, int iOldLen, IntPtr pszText, int iNewLen) { return E_NOTIMPL; }
		int IVsTextStream.CreateEditPoint(int iPosition, out object ppEditPoint) { ppEditPoint = null; return E_NOTIMPL; }
		public int ReplaceStreamEx(uint dwFlags, int iPos, int iOldLen, IntPtr pszText, int iNewLen, out int piActualLen) { piActualLen = iNewLen; return ReplaceStream(iPos, iOldLen, pszText, iNewLen); }
		int IVsTextStream.CreateTextPoint(int iPosition, out object ppTextPoint) { ppTextPoint = null; return E_NOTIMPL; }
	}

	/// <summary>
	/// One open file of the editor: its text in lines (the IDE's text buffer, edited in place),
	/// its view with the caret and selection, its window frame and its automation document.
	/// </summary>
	class EditorDocument
	{
		public readonly EditorBuffer Buffer;
		public readonly string Path;
		public readonly uint Cookie;
		public readonly IdeObject View = new IdeObject(typeof(IVsTextView));
		public readonly IdeObject Frame = new IdeObject(typeof(IVsWindowFrame));
		public readonly IdeObject Document = new IdeObject(typeof(EnvDTE.Document));
		public readonly IdeObject TextDocumentObject = new IdeObject(typeof(EnvDTE.TextDocument));
		public readonly IdeObject Window = new IdeObject(typeof(EnvDTE.Window));
		int _CaretLine, _CaretColumn, _AnchorLine, _AnchorColumn;

		public EditorDocument(string path, string text, uint cookie, string language)
		{
			Path = path;
			Cookie = cookie;
			Buffer = new EditorBuffer(text);
			SetUpView();
			Frame.On("GetProperty", args => {
				if ((int)args[0] == (int)__VSFPROPID.VSFPROPID_pszMkDocument)
					args[1] = Path;
				else if ((int)args[0] == (int)__VSFPROPID.VSFPROPID_DocCookie)
					args[1] = Cookie;
				else if ((int)args[0] == (int)__VSFPROPID.VSFPROPID_DocData || (int)args[0] == (int)__VSFPROPID.VSFPROPID_DocView)
					args[1] = (int)args[0] == (int)__VSFPROPID.VSFPROPID_DocData ? (object)Buffer : View.GetTransparentProxy();
				else
					return VSConstants.E_FAIL;
				return VSConstants.S_OK;
			});
			Window.On("get_Document", args => Document.GetTransparentProxy());
			Document.On("get_FullName", args => Path)
				.On("get_Name", args => System.IO.Path.GetFileName(Path))
				.On("get_Language", args => language)
				.On("get_ActiveWindow", args => Window.GetTransparentProxy())
				.On("Object", args => "TextDocument".Equals(args[0]) ? TextDocumentObject.GetTransparentProxy() : null);
			TextDocumentObject.On("get_Parent", args => Document.GetTransparentProxy())
				.On("get_Language", args => language);
		}

		/// <summary>The text as it stands now, lines ending with "\r\n".</summary>
		public string Text { get { return Buffer.Text; } }
		/// <summary>
		/// The text with each run of white space made one space: the code without its layout,
		/// which the IDE's formatter (not here) would set after a refactoring's edit.
		/// </summary>
		public string Code { get { return System.Text.RegularExpressions.Regex.Replace(Text, @"\s+", " ").Trim(); } }

		/// <summary>Puts the caret at the line and column (both from 1), with nothing selected, as the user does: the core hears of the move.</summary>
		public void SetCaret(int line, int column)
		{
			CodeRush.Caret.MoveTo(line, column);
		}
		/// <summary>Selects from the start to the end point (lines and columns from 1); the caret at the end.</summary>
		public void Select(int startLine, int startColumn, int endLine, int endColumn)
		{
			CodeRush.Selection.SelectRange(startLine, startColumn, endLine, endColumn);
		}

		void SetUpView()
		{
			// Each view has a window of its own (the core finds its views by their windows too).
			View.On("GetBuffer", args => { args[0] = Buffer; return VSConstants.S_OK; })
				.On("GetWindowHandle", args => new IntPtr(0x10000 + (int)Cookie))
				.On("GetCaretPos", args => { args[0] = _CaretLine; args[1] = _CaretColumn; return VSConstants.S_OK; })
				.On("SetCaretPos", args => {
					// As the IDE, a place outside the text is refused.
					if ((int)args[0] < 0 || (int)args[0] >= Buffer.Lines.Count || (int)args[1] < 0)
						return VSConstants.E_INVALIDARG;
					_CaretLine = _AnchorLine = (int)args[0]; _CaretColumn = _AnchorColumn = (int)args[1];
					return VSConstants.S_OK;
				})
				.On("GetSelection", args => {
					args[0] = _AnchorLine; args[1] = _AnchorColumn; args[2] = _CaretLine; args[3] = _CaretColumn;
					// S_FALSE: nothing is selected (the anchor is at the caret).
					return _AnchorLine == _CaretLine && _AnchorColumn == _CaretColumn ? VSConstants.S_FALSE : VSConstants.S_OK;
				})
				.On("SetSelection", args => {
					_AnchorLine = (int)args[0]; _AnchorColumn = (int)args[1]; _CaretLine = (int)args[2]; _CaretColumn = (int)args[3];
					return VSConstants.S_OK;
				})
				.On("GetSelectionSpan", args => {
					TextSpan[] span = (TextSpan[])args[0];
					bool forward = _AnchorLine < _CaretLine || (_AnchorLine == _CaretLine && _AnchorColumn <= _CaretColumn);
					span[0] = forward
						? new TextSpan { iStartLine = _AnchorLine, iStartIndex = _AnchorColumn, iEndLine = _CaretLine, iEndIndex = _CaretColumn }
						: new TextSpan { iStartLine = _CaretLine, iStartIndex = _CaretColumn, iEndLine = _AnchorLine, iEndIndex = _AnchorColumn };
					return VSConstants.S_OK;
				})
				.On("GetSelectedText", args => {
					bool forward = _AnchorLine < _CaretLine || (_AnchorLine == _CaretLine && _AnchorColumn <= _CaretColumn);
					args[0] = forward ? Buffer.Between(_AnchorLine, _AnchorColumn, _CaretLine, _CaretColumn) : Buffer.Between(_CaretLine, _CaretColumn, _AnchorLine, _AnchorColumn);
					return VSConstants.S_OK;
				})
				.On("GetScrollInfo", args => { args[1] = 0; args[2] = Buffer.Lines.Count; args[3] = 50; args[4] = 0; return VSConstants.S_OK; })
				.On("GetLineHeight", args => { args[0] = 14; return VSConstants.S_OK; })
				.On("GetNearestPosition", args => {
					int line = (int)args[0], column = (int)args[1];
					int length = line < Buffer.Lines.Count ? Buffer.Lines[line].Length : 0;
					args[2] = Buffer.Position(line, Math.Min(column, length));
					args[3] = Math.Max(0, column - length);
					return VSConstants.S_OK;
				})
				.On("GetLineAndColumn", args => { int line, column; Buffer.LineOf((int)args[0], out line, out column); args[1] = line; args[2] = column; return VSConstants.S_OK; });
		}
	}

	/// <summary>
	/// The editor side of the IDE for the refactoring tests, over text in memory: the running
	/// documents, the text manager, the selection monitor and the documents' events, as the core
	/// asks for them. The core starts as the loader starts it (029's test host), with the C#
	/// language plug-in created, so the core parses the open files and the refactorings run on
	/// them through the core's documents, views, caret and source model.
	/// </summary>
	static class Editor
	{
		static readonly Dictionary<uint, EditorDocument> _Documents = new Dictionary<uint, EditorDocument>();
		static readonly IdeObject _RunningDocuments = new IdeObject(typeof(IVsRunningDocumentTable));
		static readonly IdeObject _TextManager = new IdeObject(typeof(IVsTextManager), typeof(IVsTextManager2));
		static readonly IdeObject _Selection = new IdeObject(typeof(IVsMonitorSelection));
		// The IDE's linked undo (the core's edits across files as one undo step): the editor keeps
		// no undo, so opening, closing and aborting one succeed.
		static readonly IdeObject _LinkedUndo = new IdeObject(typeof(IVsLinkedUndoTransactionManager))
			.On("OpenLinkedUndo", args => VSConstants.S_OK).On("CloseLinkedUndo", args => VSConstants.S_OK).On("AbortLinkedUndo", args => VSConstants.S_OK);
		static readonly List<IVsRunningDocTableEvents> _DocumentTableSinks = new List<IVsRunningDocTableEvents>();
		static EditorDocument _Active;
		static uint _LastCookie;
		static bool _Started;

		/// <summary>The service provider the package is sited with, answering the editor's services.</summary>
		class Services : IOleServiceProvider
		{
			public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
			{
				IdeObject service = null;
				if (guidService == typeof(SVsRunningDocumentTable).GUID)
					service = _RunningDocuments;
				else if (guidService == typeof(SVsTextManager).GUID)
					service = _TextManager;
				else if (guidService == typeof(SVsShellMonitorSelection).GUID)
					service = _Selection;
				else if (guidService == typeof(SVsLinkedUndoTransactionManager).GUID)
					service = _LinkedUndo;
				if (service == null)
				{
					ppvObject = IntPtr.Zero;
					return VSConstants.E_NOINTERFACE;
				}
				ppvObject = Marshal.GetIUnknownForObject(service.GetTransparentProxy());
				return VSConstants.S_OK;
			}
		}

		/// <summary>Starts the core over the editor, once for all tests; <paramref name="plugIns"/> create the plug-ins the tests need.</summary>
		public static void Start(params Func<object>[] plugIns)
		{
			if (_Started)
				return;
			_Started = true;
			// The IDE's settings are read under its registry root, in a machine registry of the
			// tests' own (Mono's registry folder); it knows no language service.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", System.IO.Path.Combine(Core.SettingsHome, "registry"));
			const string registryRoot = @"Software\Microsoft\VisualStudio\14.0";
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(registryRoot + @"\Languages\Language Services").Close();
			Core.Host.Answers["get_RegistryRoot"] = registryRoot;
			_RunningDocuments
				.On("AdviseRunningDocTableEvents", args => { _DocumentTableSinks.Add((IVsRunningDocTableEvents)args[0]); args[1] = (uint)_DocumentTableSinks.Count; return VSConstants.S_OK; })
				.On("FindAndLockDocument", args => {
					foreach (EditorDocument document in _Documents.Values)
						if (string.Equals(document.Path, (string)args[1], StringComparison.OrdinalIgnoreCase))
						{
							args[2] = null; args[3] = 0u; args[4] = Marshal.GetIUnknownForObject(document.Buffer); args[5] = document.Cookie;
							return VSConstants.S_OK;
						}
					return VSConstants.S_FALSE;
				})
				.On("GetDocumentInfo", args => {
					EditorDocument document;
					if (!_Documents.TryGetValue((uint)args[0], out document))
						return VSConstants.E_FAIL;
					args[1] = 0u; args[2] = 1u; args[3] = 1u; args[4] = document.Path; args[5] = null; args[6] = 0u;
					args[7] = Marshal.GetIUnknownForObject(document.Buffer);
					return VSConstants.S_OK;
				});
			_TextManager.On("GetActiveView", args => {
				if (_Active == null)
					return VSConstants.E_FAIL;
				args[2] = _Active.View.GetTransparentProxy();
				return VSConstants.S_OK;
			});
			// The views of a buffer: each document has one.
			_TextManager.On("EnumViews", args => {
				List<IVsTextView> views = new List<IVsTextView>();
				foreach (EditorDocument document in _Documents.Values)
					if (document.Buffer == args[0])
						views.Add(document.View.Get<IVsTextView>());
				args[1] = new IdeObject(typeof(IVsEnumTextViews))
					.On("GetCount", a => { a[0] = (uint)views.Count; return VSConstants.S_OK; })
					.On("Next", a => {
						IVsTextView[] result = (IVsTextView[])a[1];
						int count = Math.Min((int)(uint)a[0], views.Count);
						views.CopyTo(0, result, 0, count);
						a[2] = (uint)count;
						return VSConstants.S_OK;
					}).Get<IVsEnumTextViews>();
				return VSConstants.S_OK;
			});
			_Selection.On("GetCurrentElementValue", args => {
				args[1] = _Active == null ? null : _Active.Frame.GetTransparentProxy();
				return VSConstants.S_OK;
			});
			Core.Host.Answers["get_Documents"] = new IdeObject(typeof(EnvDTE.Documents)).On("GetEnumerator", args => new List<object>().GetEnumerator()).GetTransparentProxy();
			DevExpress.ZenmeRix.Interop.VisualStudioServices.Start(new Services());
			// The IDE-version build of VSCore (057) is not here: the IDE core starts over the editor
			// stand-in, whose views its text view manager wraps.
			// (its solution manager is in that build too: the manager is marked started without it).
			DevExpress.CodeRush.Common.VisualStudioManager.Start(Core.Dte);
			DevExpress.CodeRush.VSCore.Manager.Initialize(Core.Dte);
			FieldInfo state = typeof(DevExpress.CodeRush.VSCore.Manager).GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
			state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
			typeof(DevExpress.CodeRush.VSCore.Manager).GetField("g_TextViewManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new EditorViewManager());
			Core.Start();
			foreach (Func<object> plugIn in plugIns)
				plugIn();
		}

		/// <summary>
		/// Opens the file with the text in the editor and makes it the active document: the IDE
		/// locks it in its running documents (the core's text buffers hear of it), then raises
		/// the document's opening to the core.
		/// </summary>
		public static EditorDocument Open(string fileName, string text, string language = "CSharp")
		{
			EditorDocument document = new EditorDocument(System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName), text, ++_LastCookie, language);
			// The IDE keeps one document of a file: one opened again (by an earlier test, whose core has stopped) gives
			// its place in the running documents to the new one, which the core then finds by the file's name.
			foreach (EditorDocument open in new List<EditorDocument>(_Documents.Values))
				if (string.Equals(open.Path, document.Path, StringComparison.OrdinalIgnoreCase))
					_Documents.Remove(open.Cookie);
			_Documents.Add(document.Cookie, document);
			_Active = document;
			foreach (IVsRunningDocTableEvents sink in _DocumentTableSinks)
				sink.OnAfterFirstDocumentLock(document.Cookie, (uint)_VSRDTFLAGS.RDT_EditLock, 0, 1);
			RaiseDocumentOpened(document);
			// The file is in no project, so the core hears of its language as the IDE tells it
			// when the active document's language changes.
			CodeRush.Language.ActivateLanguage(language);
			return document;
		}

		/// <summary>Makes an open document the active one again, as the user switching to its window.</summary>
		public static void Activate(EditorDocument document, string language = "CSharp")
		{
			_Active = document;
			CodeRush.Language.ActivateLanguage(language);
		}

		static void RaiseDocumentOpened(EditorDocument document)
		{
			InterfaceDouble events = (InterfaceDouble)RemotingServices.GetRealProxy(Core.Host.Answers["get_Events"]);
			object documentEvents;
			if (!events.Answers.TryGetValue("get_DocumentEvents", out documentEvents))
				return;
			InterfaceDouble source = (InterfaceDouble)RemotingServices.GetRealProxy(documentEvents);
			for (int i = 0; i < source.Calls.Count; i++)
				if (source.Calls[i].StartsWith("add_DocumentOpened"))
					((EnvDTE._dispDocumentEvents_DocumentOpenedEventHandler)source.CallArgs[i][0])(document.Document.Get<EnvDTE.Document>());
		}
	}
}
