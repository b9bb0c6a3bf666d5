/*
 * Wraps one Visual Studio text document so the rest of the program can read, edit, format and
 * parse it with 1-based line and offset coordinates. It ties together three handles: the EnvDTE
 * text document, the IVsTextBuffer COM object and an internal TextBuffer. Most reads and writes go
 * through the TextBuffer, while VS-only tasks such as finding text, enumerating hidden regions,
 * line data and stream positions use the COM buffer and convert coordinates to 0-based first. Text
 * changes reported by the buffer come back through nested COM event sinks, are recorded in the
 * document history and are re-raised on EventNexus. Edit points are tracked by cookie in a table
 * of weak references, and named insertion points are kept by name. Parse state, queued edits and
 * the cached source model decide when FullParse actually runs, and Dispose detaches the sinks and
 * event handlers that the constructor set up.
 */
using System;
using HResult = DevExpress.CodeRush.Win32.HResult;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core.Replacement;
using EnvDTE;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Collections;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Threading;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Undo;
using DevExpress.CodeRush.Diagnostics.Documents;
using TextPoint = EnvDTE.TextPoint;
using TextBuffer = DevExpress.ZenmeRix.TextBuffers.TextBuffer;
using VisualStudioServices = DevExpress.ZenmeRix.Interop.VisualStudioServices;
using IComConnectionPoint = DevExpress.CodeRush.Win32.IComConnectionPoint;
using ComUtilities = DevExpress.CodeRush.Win32.ComUtilities;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// A Document that also implements the parser's IDocument and the ITextBuffer interface. The
	/// explicit ITextBuffer members at the end forward straight to the wrapped TextBuffer, while
	/// the public methods of the same names add coordinate clamping, whitespace padding, caret
	/// handling and statistics on top of it.
	/// </summary>
	public class TextDocument : Document, DevExpress.CodeRush.StructuralParser.IDocument, IDisposableEditPointFactory, ITextBuffer {
		/// <summary>
		/// True only while FullParse is inside its try block, so a nested FullParse call returns at
		/// once instead of parsing again.
		/// </summary>
		bool _InFullParseState = false;
		/// <summary>
		/// Another TextDocument already registered for the same EnvDTE text document, if one
		/// exists; this instance then takes that document's cookie and doc data.
		/// </summary>
		TextDocument _SourceDocument;
		/// <summary>
		/// The three event-args objects are reused for every raise: values are set just before the
		/// EventNexus call and cleared right after it, so a handler must not keep a reference to
		/// them.
		/// </summary>
		TextChangedEventArgs _TextChangedEventArgs = new TextChangedEventArgs();
		TextChangeCommitEventArgs _PreliminaryTextChangeCommitArgs = new TextChangeCommitEventArgs();
		TextChangeCommitEventArgs _FinalTextChangeCommitArgs = new TextChangeCommitEventArgs();
		MixedNamespaceCollection _Namespaces  = new MixedNamespaceCollection();
		ParserBase _Parser = null;
		/// <summary>
		/// Maps an int cookie from AddEditPoint to a WeakReference to an EditPoint, so this table
		/// alone does not keep edit points alive; lookups skip references whose target has been
		/// collected.
		/// </summary>
		Hashtable _EditPoints;
		/// <summary>
		/// Maps an insertion point name to the EditPoint that tracks it. It is created on the first
		/// StoreInsertionPoint call and stays null until then.
		/// </summary>
		Hashtable _InsertionPoints;
		/// <summary>
		/// Starts at int.MinValue, so the first cookie that AddEditPoint hands out is int.MinValue
		/// + 1.
		/// </summary>
		int _LastEditPointCookie = int.MinValue;
		TextDocument.TextBufferDataEventsSink _TextBufferDataEventSink;
		TextDocument.TextLinesEventsSink _TextLinesEventSink;
		TextDocument.PreliminaryTextChangeCommitEventsSink _PreliminaryTextChangeCommitEventSink;
		TextDocument.FinalTextChangeCommitEventsSink _FinalTextChangeCommitEventSink;
		/// <summary>
		/// Text command names checked in expansion text to decide whether the caret or selection
		/// must be restored after an embedding.
		/// </summary>
		const string STR_CaretCommand = "Caret";
		const string STR_CursorCommand = "Cursor";
		const string STR_BlockAnchorCommand = "BlockAnchor";
		/// <summary>
		/// Set by HandleTextChange for every recorded change and cleared when the final commit
		/// event arrives.
		/// </summary>
		bool _HasUncommittedTextChanges = false;
		EnvDTE.TextDocument _TextDocumentObject;
		TextBuffer _TextBuffer;
		IVsTextBuffer _TextBufferObject;
		/// <summary>
		/// Starts out of sync, so the first FullParse gets past its InSyncFromFullParse check and
		/// really parses.
		/// </summary>
		DocumentParseState _ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
		SourceModelCache _SourceModelCache;
		DocumentHistory _History;
		/// <summary>
		/// Created by the QueuedEdits getter on demand and set back to null after each
		/// ApplyQueuedEdits run.
		/// </summary>
		LanguageElementCollection _QueuedEdits;
		TextFields _TextFields;
		TextFieldTarget _TextFieldTarget = TextFieldTarget.Default;
		TextFieldTarget _FinalTextFieldTarget = TextFieldTarget.Default;
		TextField _LastActiveField;
		bool _ClearFieldsOnExpanding = true;
		bool _UnableToParseMessageLogged;
		/// <summary>
		/// True while queued edits or a bound move are being applied; FullParse returns at once
		/// during that time.
		/// </summary>
		bool _ApplyingQueuedEdits = false;
		/// <summary>
		/// Cached result of GetTextViews. It is dropped whenever a view is created, activated or
		/// deactivated or a window closes, and also when any cached view turns out to be null or
		/// disposed.
		/// </summary>
		TextView[] _StoredViews = null;
 
		/// <summary>
		/// Lock object for _AnalysisCounter; while the counter is above zero, ParseIfNeeded does
		/// not start a parse.
		/// </summary>
		object _AnalysisSync = new object();
		int _AnalysisCounter = 0;

		/// <summary>
		/// Returns null both when no document is registered for the object and when the registered
		/// one is not a TextDocument.
		/// </summary>
		TextDocument FindExistingTextDocumentByObject(EnvDTE.TextDocument textDocumentObject) {
			Document existingDoc = DevExpress.CodeRush.Core.CodeRush.Documents.Find(textDocumentObject);
			return existingDoc as TextDocument;
		}
		/// <summary>
		/// Throws ArgumentException when the document has no "TextDocument" object and
		/// InvalidOperationException when no TextBuffer matches its cookie. The COM event sinks are
		/// created only when a COM text buffer could be found.
		/// </summary>
		internal TextDocument(EnvDTE.Document document) : base(document) {
			_TextDocumentObject = document.Object("TextDocument") as EnvDTE.TextDocument;
			if (_TextDocumentObject == null)
				throw new ArgumentException("'document' parameter is not an EnvDTE.TextDocument.");
			// Must run before the TextBuffer lookup below, because it may replace DocCookie and
			// DocData with the values of the already registered document.
			_SourceDocument = FindExistingTextDocumentByObject(_TextDocumentObject);
			if (_SourceDocument != null) {
				_DocCookie = _SourceDocument.DocCookie;
				_DocData = _SourceDocument.DocData;
			}
			_TextBuffer = ((TextBufferService)CodeRush.TextBuffers).FromDocCookie(DocCookie);
			if (_TextBuffer == null)
				throw new InvalidOperationException(string.Format("Could not find TextBuffer for DOCCOOKIE: 0x{0:x8}.", DocCookie));
			// DocData is either the text buffer itself or a provider that can hand out one; a
			// failed GetTextBuffer call simply leaves _TextBufferObject null.
			_TextBufferObject = DocData as IVsTextBuffer;
			if (_TextBufferObject == null) {
				IVsTextBufferProvider provider = DocData as IVsTextBufferProvider;
				if (provider != null) {
					IVsTextLines textLines;
					int result = provider.GetTextBuffer(out textLines);
					if (HResult.Succeeded(result)) {
						_TextBufferObject = textLines;
					} 
				}	
			}
			// Each sink constructor reads VsTextBuffer to find its connection point, so the sinks
			// can only be built after _TextBufferObject is assigned.
			if (_TextBufferObject != null) {
				_TextLinesEventSink = new TextLinesEventsSink(this);
				_TextBufferDataEventSink = new TextBufferDataEventsSink(this);
				_PreliminaryTextChangeCommitEventSink = new PreliminaryTextChangeCommitEventsSink(this);
				_FinalTextChangeCommitEventSink = new FinalTextChangeCommitEventsSink(this);
			}
			// Only the edit point table is created here; the insertion point table is created on
			// first use.
			_EditPoints = DictionaryFactory.CreateAdaptiveHash();
			// These four subscriptions exist only to invalidate _StoredViews, and Dispose removes
			// them.
			EventNexus.TextViewCreated += ehTextViewCreated;
			EventNexus.TextViewActivated += ehTextViewActivated;
			EventNexus.TextViewDeactivated += ehTextViewDeactivated;
			EventNexus.WindowClosing += ehWindowClosing;
		}

		/// <summary>
		/// Each of these handlers only drops the cached view list, so the next GetTextViews call
		/// asks Visual Studio for the views again.
		/// </summary>
		void ehWindowClosing(EnvDTE.Window window) {
			_StoredViews = null;
		}
		void ehTextViewDeactivated(TextViewEventArgs ea) {
			_StoredViews = null;
		}
		void ehTextViewActivated(TextViewEventArgs ea) {
			_StoredViews = null;
		}
		void ehTextViewCreated(TextViewEventArgs ea) {
			_StoredViews = null;
		}
		/// <summary>
		/// Undoes the constructor's work when disposing is true: it removes the event handlers,
		/// closes the adornments host, disposes the namespaces, the COM sinks and the source model
		/// cache, disposes the insertion points and clears all other tables.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				EventNexus.TextViewCreated -= ehTextViewCreated;
				EventNexus.TextViewActivated -= ehTextViewActivated;
				EventNexus.TextViewDeactivated -= ehTextViewDeactivated;
				EventNexus.WindowClosing -= ehWindowClosing;
				DocumentAdornmentsHost host = GetAdornmentsHost();
				if (host != null)
					host.Close();
				// Removes the host from Storage after closing it, so GetAdornmentsHost returns
				// null from then on.
				Storage.RemoveObject("DocumentAdornments");
				_StoredViews = null;
				if (_Namespaces != null) {
					CleanUpNamespaces();
					_Namespaces = null;
				}
				if (_TextLinesEventSink != null) {
					_TextLinesEventSink.Dispose();
					_TextLinesEventSink = null;
				}
				if (_SourceModelCache != null) {
					_SourceModelCache.DiposeCache();
					_SourceModelCache = null;
				}
				if (_TextBufferDataEventSink != null) {
					_TextBufferDataEventSink.Dispose();
					_TextBufferDataEventSink = null;
				}
				if (_PreliminaryTextChangeCommitEventSink != null) {
					_PreliminaryTextChangeCommitEventSink.Dispose();
					_PreliminaryTextChangeCommitEventSink = null;
				}
				if (_FinalTextChangeCommitEventSink != null) {
					_FinalTextChangeCommitEventSink.Dispose();
					_FinalTextChangeCommitEventSink = null;
				}
				_TextChangedEventArgs = null;
				// ClearInsertionPoints disposes each insertion EditPoint before the table itself
				// is dropped.
				ClearInsertionPoints();
				_InsertionPoints = null;
				if (_EditPoints != null) {
					_EditPoints.Clear();
					_EditPoints = null;
				}
				_TextBufferObject = null;
				_TextDocumentObject = null;
				if (_QueuedEdits != null) {
					_QueuedEdits.Clear();
					_QueuedEdits = null;
				}
				if (_TextFields != null) {
					_TextFields.Clear();
					_TextFields = null;
				}
			}
			// Runs whether or not disposing is true; only the managed cleanup above depends on the
			// flag.
			base.Dispose(disposing);
		}
		/// <summary>
		/// The adornments host is kept in the document's Storage under the "DocumentAdornments" key
		/// rather than in a field.
		/// </summary>
		public DocumentAdornmentsHost GetAdornmentsHost() {
			return Storage.GetObject("DocumentAdornments") as DocumentAdornmentsHost;
		}
		public void SetAdornmentsHost(DocumentAdornmentsHost host) {
			Storage.AttachObject("DocumentAdornments", host);
		}
		/// <summary>
		/// Returns quietly when the view, the host or its decorator list is null, and skips null
		/// decorators.
		/// </summary>
		public void ProcessDecoratorsForView(TextView view) {
			if (view == null)
				return;
			DocumentAdornmentsHost host = GetAdornmentsHost();
			if (host == null)
				return;
			IEnumerable<AdornmentDecorator> decorators = host.Decorators;
			if (decorators == null)
				return;
			List<AdornmentDecorator> decoratorsClone = new List<AdornmentDecorator>(decorators);
			// Using cloned Decorators property to prevent "Collection was modified" exceptions.
			foreach (AdornmentDecorator decorator in decoratorsClone)
				if (decorator != null)
					decorator.DecorateView(view);
		}
		/// <summary>
		/// Each of these shortcuts passes a fixed holder name to AddAdornment(string, ...).
		/// </summary>
		public void AddAdornment(TextDocumentAdornment adornment) {
			AddAdornment("CR_Editor", adornment);
		}
		public void AddForegroundAdornment(TextDocumentAdornment adornment) {
			AddAdornment("CR_EditorForeground", adornment);
		}
		public void AddBackgroundAdornment(TextDocumentAdornment adornment) {
			AddAdornment("CR_EditorBackground", adornment);
		}
		public void AddRightBottomCornerAdornment(TextDocumentAdornment adornment) {
			AddAdornment("CR_RightBottomCorner", adornment);
		}
		/// <summary>
		/// Does nothing when the adornment is null or no adornments host is attached.
		/// </summary>
		public void AddAdornment(string holder, TextDocumentAdornment adornment) {
			if (adornment == null)
				return;
			DocumentAdornmentsHost host = GetAdornmentsHost();
			if (host == null)
				return;
			host.AddAdornment(holder, adornment);
		}
		/// <summary>
		/// Does nothing when the adornment is null or no adornments host is attached.
		/// </summary>
		public void RemoveAdornment(TextDocumentAdornment adornment) {
			if (adornment == null)
				return;
			DocumentAdornmentsHost host = GetAdornmentsHost();
			if (host == null)
				return;
			host.RemoveAdornment(adornment);
		}
		/// <summary>
		/// Iterates host.Decorators directly, without the copy that ProcessDecoratorsForView makes
		/// and without a null check on the list.
		/// </summary>
		public void UpdateAdornments() {
			DocumentAdornmentsHost host = GetAdornmentsHost();
			if (host == null)
				return;
			IEnumerable<AdornmentDecorator> decorators = host.Decorators;
			foreach (AdornmentDecorator decorator in decorators)
				decorator.UpdateAdornments();
		}
		/// <summary>
		/// Same walk over host.Decorators as the overload above, but each decorator is asked to
		/// update only the given range.
		/// </summary>
		public void UpdateAdornments(SourceRange range) {
			DocumentAdornmentsHost host = GetAdornmentsHost();
			if (host == null)
				return;
			IEnumerable<AdornmentDecorator> decorators = host.Decorators;
			foreach (AdornmentDecorator decorator in decorators)
				decorator.UpdateAdornments(range);
		}
		/// <summary>
		/// Marks the document as needing a full parse and flags the source model cache, so the next
		/// parse reflects the new macro definitions.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MacrosRedefined() {
			ParseState = DocumentParseState.WaitingForFullParse;
			SourceModelCache.MacrosRedefined = true;
		}
		/// <summary>
		/// Called by TextLinesEventsSink for each line-change notification. It returns without
		/// recording anything when VSExtensionsManager.TextChangedEventIsExtended is set; otherwise
		/// HandleTextChange updates the history, invalidates code issues and raises TextChanged.
		/// </summary>
		void ChangeLineText(TextLineChange textLineChange, bool last) {
			if (VSExtensionsManager.TextChangedEventIsExtended)
				return;
			_TextChangedEventArgs.SetValues(this, textLineChange);
			HandleTextChange(_TextChangedEventArgs);
			_TextChangedEventArgs.ClearValues();
		}
		/// <summary>
		/// The uncommitted flag is cleared before the event is raised, so handlers already see the
		/// document as committed.
		/// </summary>
		void FinalChangesCommitted(ChangeCommitGestureFlags flags, TextSpan changedSpan) {
			_HasUncommittedTextChanges = false;
			_FinalTextChangeCommitArgs.SetValues(this, flags, changedSpan);
			EventNexus.OnFinalTextChangeCommit(_FinalTextChangeCommitArgs);
			_FinalTextChangeCommitArgs.ClearValues();
		}
		/// <summary>
		/// Raised through TextBufferDataEventsSink; the existing text fields are cleared before the
		/// reload event goes out.
		/// </summary>
		void LoadCompleted(bool reload) {
			if (reload) { // We only want to treat "RELOADING FROM DISK" as a "document reload", not "opening for the first time".
				if (_TextFields != null)
					_TextFields.Clear();
				EventNexus.OnTextDocumentReloaded(this);
			}
		}
		/// <summary>
		/// Fills the shared preliminary args, raises the event and clears the args again; no
		/// document state changes here.
		/// </summary>
		void PreliminaryChangesCommitted(ChangeCommitGestureFlags flags, TextSpan changedSpan) {
			_PreliminaryTextChangeCommitArgs.SetValues(this, flags, changedSpan);
			EventNexus.OnPreliminaryTextChangeCommit(_PreliminaryTextChangeCommitArgs);
			_PreliminaryTextChangeCommitArgs.ClearValues();
		}
		/// <summary>
		/// The message is passed to string.Format only when arguments were given, so a message with
		/// no arguments may contain braces. The executing plug-in's name is put in front when it is
		/// known.
		/// </summary>
		void ReportBufferCoordinateWarning(string methodName, string message, params object[] args) {
			string formattedMessage;
			if (args != null && args.Length > 0)
				formattedMessage = string.Format(message, args);
			else
				formattedMessage = message;
			string plugInName = Log.GetExecutingPlugIn();
			if (plugInName == null || plugInName.Length == 0)
				Log.SendWarningWithStackTrace(methodName + " called " + formattedMessage);
			else
				Log.SendWarningWithStackTrace(plugInName + " called " + methodName + formattedMessage);
		}
		/// <summary>
		/// Clamps a 1-based line and offset into the buffer and logs a warning with a stack trace
		/// for each correction. A line below 1 becomes (1,1), and a line past the end becomes the
		/// end of the last line. An offset below 1 becomes 1 and the method returns. An offset past
		/// the line becomes length+1: for example, offset 15 on a line of length 8 gives 8+1 = 9.
		/// </summary>
		void AdjustBufferCoordinates(ref int line, ref int offset, string methodName, string coordinateName) {
			if (line < 1) {
				ReportBufferCoordinateWarning(methodName, "with a bad {0}line coordinate: {1}.", coordinateName, line);
				line = 1;
				offset = 1;
			}
			else if (line > LineCount) {
				ReportBufferCoordinateWarning(methodName, "with a bad {0}line coordinate: {1} (Line count = {2}).", coordinateName, line, LineCount);
				line = LineCount;
				offset = GetLineLength(line) + 1;
			}
			// The early return skips the line-length check, which a value of 1 always passes
			// anyway.
			if (offset < 1) {
				ReportBufferCoordinateWarning(methodName, "with a bad {0}offset coordinate: {1}.", coordinateName, offset);
				offset = 1;
				return;
			}
			int columns = GetLineLength(line) + 1;
			if (offset > columns) {
				ReportBufferCoordinateWarning(methodName, "with a bad {0}offset coordinate: {1} (Length of line = {2}).", coordinateName, offset, columns);
				offset = columns;
			}
		}
		void AdjustBufferCoordinates(ref int line, ref int offset, string methodName) {
			AdjustBufferCoordinates(ref line, ref offset, methodName, string.Empty);
		}
		/// <summary>
		/// Clamps both ends and then swaps them if the start comes after the end. For example,
		/// (5,3)-(2,7) becomes (2,7)-(5,3), with one extra warning for the swap.
		/// </summary>
		void AdjustBufferCoordinates(ref int startLine, ref int startOffset, ref int endLine, ref int endOffset, string methodName) {
			int lineCount = LineCount;
			AdjustBufferCoordinates(ref startLine, ref startOffset, methodName, "starting ");
			AdjustBufferCoordinates(ref endLine, ref endOffset, methodName, "ending ");
			bool badCoordinates = startLine > endLine || (startLine == endLine && startOffset > endOffset);
			if (badCoordinates) {
				int swapLine = startLine;
				int swapOffset = startOffset;
				startLine = endLine;
				startOffset = endOffset;
				endLine = swapLine;
				endOffset = swapOffset;
				ReportBufferCoordinateWarning(methodName, "with bad coordinates -- they had to be swapped.");
			}
		}
		/// <summary>
		/// Both helpers shift only the line numbers by numLines; offsets are kept as they are.
		/// </summary>
		SourcePoint AdjustPoint(SourcePoint point, int numLines) {
			return new SourcePoint(point.Line + numLines, point.Offset);
		}
		SourceRange AdjustRange(SourceRange range, int numLines) {
			return new SourceRange(range.Start.Line + numLines, range.Start.Offset, range.End.Line + numLines, range.End.Offset);
		}
		/// <summary>
		/// Puts the given whitespace before each line and ends every line with CRLF, so two lines
		/// with a tab prefix give "\ta\r\n\tb\r\n". A null whitespace counts as empty, an empty
		/// array gives an empty string, and a null array throws ArgumentNullException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetExpansion(string[] lines, string whitespace) {
			if (lines == null)
				throw new ArgumentNullException("lines");
			string expansion = (whitespace == null) ? string.Empty : whitespace;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < lines.Length; i++)
				sb.Append(expansion + lines[i] + "\r\n");
			return sb.ToString();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PostEmbedSelectionAdjustment(PostEmbeddingCaretPosition caret, PostEmbeddingSelectionAdjustment adjustment, TextViewSelection selection, SourceRange range) {
			switch (adjustment) {
				case PostEmbeddingSelectionAdjustment.Extend: ExtendSelection(caret, selection, range); break;
				case PostEmbeddingSelectionAdjustment.Clear: ClearSelection(caret, selection); break;
				case PostEmbeddingSelectionAdjustment.Leave: LeaveSelection(caret, selection); break;
			}
		}
		/// <summary>
		/// Default clears the selection plainly. For Start and End, the flag passed to Clear(bool)
		/// depends on which side the anchor was on, and End always passes the opposite of Start.
		/// </summary>
		void ClearSelection(PostEmbeddingCaretPosition caret, TextViewSelection selection) {
			switch (caret) {
				case PostEmbeddingCaretPosition.Default:
					selection.Clear();
					break;
				case PostEmbeddingCaretPosition.Start:
					if (selection.AnchorIsAtStart)
						selection.Clear(true);
					else
						selection.Clear(false);
					break;
				case PostEmbeddingCaretPosition.End:
					if (selection.AnchorIsAtStart)
						selection.Clear(false);
					else
						selection.Clear(true);
					break;
			}
		}
		/// <summary>
		/// Set's first point is the anchor and the second the active point, the same order
		/// SelectText uses. Start therefore leaves the caret at range.Start, End leaves it at
		/// range.End, and Default keeps the anchor on the side where it already was.
		/// </summary>
		void ExtendSelection(PostEmbeddingCaretPosition caret, TextViewSelection selection, SourceRange range) {
			switch (caret) {
				case PostEmbeddingCaretPosition.Default:
					if (selection.AnchorIsAtStart)
						selection.Set(range.Start, range.End);
					else
						selection.Set(range.End, range.Start);
					break;
				case PostEmbeddingCaretPosition.Start:
					selection.Set(range.End, range.Start);
					break;
				case PostEmbeddingCaretPosition.End:
					selection.Set(range.Start, range.End);
					break;
			}
		}
		/// <summary>
		/// Swaps the selection's ends only when the caret would otherwise be on the wrong side;
		/// Default leaves the selection untouched.
		/// </summary>
		void LeaveSelection(PostEmbeddingCaretPosition caret, TextViewSelection selection) {
			switch (caret) {
				case PostEmbeddingCaretPosition.Start:
					if (selection.AnchorIsAtStart)
						selection.SwapPoints();
					break;
				case PostEmbeddingCaretPosition.End:
					if (selection.AnchorIsAtEnd)
						selection.SwapPoints();
					break;
			}
		}
		/// <summary>
		/// Start moves upward through the file and End moves downward.
		/// </summary>
		int GetNextLineNumber(int line, EmptyLine option) {
			if (option == EmptyLine.Start)
				line--;
			else
				line++;
			return line;
		}
		int GetEmptyLinePoint(int line, EmptyLine option) {
			line = GetNextLineNumber(line, option);
			if (line <= 0 || line > LineCount)
				return -1;
			int returnLine = -1;
			string text = GetText(line).Trim();
			while (text == null || text.Length == 0) {
				returnLine = line;
				line = GetNextLineNumber(line, option);
				if (line <= 0 || line > LineCount)
					break;
				text = GetText(line).Trim();
			}
			return returnLine;
		}
		/// <summary>
		/// Leaves the point unchanged when there is non-blank text before it (Start) or after it
		/// (End) on its own line, or when no neighbouring blank line exists. Otherwise it returns
		/// column 1 of the farthest blank line found by the walk.
		/// </summary>
		SourcePoint GetEmptyLinePoint(SourcePoint point, EmptyLine option) {
			if (point.IsEmpty)
				return point;
			string leftText, rightText;
			GetSurroundingText(point, out leftText, out rightText);
			if (leftText != null)
				leftText = leftText.Trim();
			if (rightText != null)
				rightText = rightText.Trim();
			if (option == EmptyLine.Start) {
				if (leftText != null && leftText.Length > 0)
					return point;
			}
			else if (rightText != null && rightText.Length > 0)
				return point;
			int line = GetEmptyLinePoint(point.Line, option);
			if (line <= 0)
				return point;
			return new SourcePoint(line, 1);
		}
		/// <summary>
		/// Moves every queued insert whose start falls inside a queued delete to that delete's
		/// start, so the inserted text is placed at the start of the removed region instead of
		/// inside it. Only the first matching delete is used.
		/// </summary>
		void AdjustInsertPoints(LanguageElementCollection edits) {
			if (edits == null)
				return;
			int count = edits.Count;
			for (int i = 0; i < count; i++) {
				QueuedInsert insert = edits[i] as QueuedInsert;
				if (insert != null) {
					QueuedDelete lastPostDelete = FindDelete(edits, insert.Range.Start);
					if (lastPostDelete != null)
						insert.SetStart(lastPostDelete.Range.Start);
				}
			}
		}
		/// <summary>
		/// Returns the first queued delete, in queue order, whose range contains the point, or null
		/// if there is none.
		/// </summary>
		QueuedDelete FindDelete(LanguageElementCollection edits, SourcePoint point) {
			if (edits == null)
				return null;
			int count = edits.Count;
			for (int i = 0; i < count; i++) {
				QueuedDelete d = edits[i] as QueuedDelete;
				if (d != null) {
					if (d.Range.Contains(point))
						return d;
				}
			}
			return null;
		}
		/// <summary>
		/// Resets UseStoring only on the points that ProtectEditPointsInRange returned, which are
		/// the ones it switched on itself.
		/// </summary>
		void ClearProtection(EditPoint[] points) {
			if (points == null || points.Length == 0)
				return;
			int len = points.Length;
			for (int index = 0; index < len; index++)
				points[index].UseStoring = false;
		}
		/// <summary>
		/// Turns on UseStoring only for points in the range that do not have it yet, and returns
		/// just those points, so ClearProtection later leaves earlier protection in place.
		/// </summary>
		EditPoint[] ProtectEditPointsInRange(SourceRange range) {
			ArrayList protected_points = new ArrayList();
			EditPoint[] editPoints = GetCurrentEditPoints(range);
			foreach (EditPoint editPoint in editPoints) {
				if (!editPoint.UseStoring) {
					protected_points.Add(editPoint);
					editPoint.UseStoring = true;
				}
			}
			return (EditPoint[])protected_points.ToArray(typeof(EditPoint));
		}
		/// <summary>
		/// Hands out the next free cookie. The counter runs upward, jumps from int.MaxValue back to
		/// int.MinValue without using MaxValue, and skips cookies still in the table. The point is
		/// stored as a WeakReference, so registering it does not keep it alive.
		/// </summary>
		internal int AddEditPoint(EditPoint point) {
			do {
				++_LastEditPointCookie;
				if (_LastEditPointCookie == int.MaxValue)
					_LastEditPointCookie = int.MinValue;
			} while (_EditPoints.ContainsKey(_LastEditPointCookie));
			_EditPoints.Add(_LastEditPointCookie, new WeakReference(point));
			return _LastEditPointCookie;
		}
		/// <summary>
		/// Each namespace is disposed and asked to release its owned references before the
		/// collection is emptied.
		/// </summary>
		internal void CleanUpNamespaces() {
			if (_Namespaces == null)
				return;
			foreach (Namespace ns in _Namespaces) {
				ns.Dispose();
				ns.CleanUpOwnedReferences();
			}
			_Namespaces.Clear();
		}
		/// <summary>
		/// The parameterless lock and unlock wrappers throw on failure.
		/// </summary>
		internal void LockViews() {
			LockViews(true);
		}
		/// <summary>
		/// With throwOnError false, any error while getting or locking the views is swallowed and
		/// the remaining views are left as they are.
		/// </summary>
		internal void LockViews(bool throwOnError) {
			try {
				TextView[] textViews = GetTextViews(throwOnError);
				if (textViews != null) {
					for (int i = 0; i < textViews.Length; i++) {
						TextView textView = textViews[i];
						if (textView != null)
							textView.LockView();
					}
				}
			}
			catch (System.Exception ex) {
				if (throwOnError)
					throw ex;
			}
		}
		/// <summary>
		/// Does nothing after Dispose has set the table to null.
		/// </summary>
		internal void RemoveEditPoint(int cookie) {
			if (_EditPoints == null)
				return;
			_EditPoints.Remove(cookie);
		}
		internal void UnlockViews() {
			UnlockViews(true);
		}
		internal void UnlockViews(bool throwOnError) {
			try {
				TextView[] textViews = GetTextViews(throwOnError);
				if (textViews != null) {
					for (int i = 0; i < textViews.Length; i++) {
						TextView textView = textViews[i];
						if (textView != null)
							textView.UnlockView();
					}
				}
			}
			catch (System.Exception ex) {
				if (throwOnError)
					throw ex;
			}
		}
		/// <summary>
		/// Reads hidden regions straight from the VS hidden-text session. Every failed HRESULT
		/// gives an empty array. DirectivesOnly is always removed from the flags, and
		/// CollapsedRegionsOnly is removed too and applied afterwards by filtering on
		/// region.Collapsed.
		/// </summary>
		internal CollapsibleRegion[] GetCollapsibleRegionsVSIP(GetCollapsibleRegionFlags flags, SourceRange range) {
			bool collapsedRegionsOnly = false;
			if ((flags & GetCollapsibleRegionFlags.CollapsedRegionsOnly) == GetCollapsibleRegionFlags.CollapsedRegionsOnly) {
				// Remove VSIP collapsed region flag since their "CollapsedRegionsOnly" flag doesn't work as expected
				flags &= ~GetCollapsibleRegionFlags.CollapsedRegionsOnly;
				collapsedRegionsOnly = true;
			}
			flags &= ~GetCollapsibleRegionFlags.DirectivesOnly;
			IVsHiddenTextSession hiddenTextSession;
			int result = VisualStudioServices.VsHiddenTextManager.GetHiddenTextSession(VsTextBuffer, out hiddenTextSession);
			if (HResult.Failed(result))
				return new CollapsibleRegion[0];
			TextSpan[] span = new TextSpan[1];
			span[0].iStartLine = range.Start.Line - 1;
			span[0].iStartIndex = range.Start.Offset - 1;
			span[0].iEndLine = range.End.Line - 1;
			span[0].iEndIndex = range.End.Offset - 1;
			IVsEnumHiddenRegions enumerator;
			result = hiddenTextSession.EnumHiddenRegions((uint)flags, IntPtr.Zero, span, out enumerator);
			if (HResult.Failed(result))
				return new CollapsibleRegion[0];
			uint count;
			result = enumerator.GetCount(out count);
			if (HResult.Failed(result))
				return new CollapsibleRegion[0];
			IVsHiddenRegion[] vsipRegions = new IVsHiddenRegion[count];
			uint retreiveCount;
			// Only the regions actually returned in retreiveCount are wrapped, which may be fewer
			// than the count asked for.
			result = enumerator.Next(count, vsipRegions, out retreiveCount);
			if (HResult.Failed(result))
				return new CollapsibleRegion[0];

			List<CollapsibleRegion> regions = new List<CollapsibleRegion>((int)retreiveCount);
			for (int i = 0; i < (int)retreiveCount; i++)
				regions.Add(new VSIPCollapsibleRegion(vsipRegions[i]));
			if (collapsedRegionsOnly)
				regions = regions.FindAll( // Client wants regions that are collapsed, from VSIP.
					delegate(CollapsibleRegion region) {
						return region.Collapsed;
				});
			return regions.ToArray();
		}
		internal TextDocument SourceDocument { 
			get { return _SourceDocument; } 
		}
		/// <summary>
		/// Throws ObjectDisposedException once Dispose has cleared the EnvDTE object.
		/// </summary>
		internal EnvDTE.TextDocument TextDocumentObject {
			get { 
				if (_TextDocumentObject == null)
					throw new ObjectDisposedException("TextDocumentObject");
				return _TextDocumentObject; 
			}
		}
		/// <summary>
		/// Null when the COM buffer does not implement IVsCompoundViewChange or has been released.
		/// </summary>
		internal IVsCompoundViewChange VsCompoundViewChange { 
			get { return _TextBufferObject as IVsCompoundViewChange; }
		}
		/// <summary>
		/// Unlike the VsTextFind, VsTextLines and VsTextStream getters below, this one logs an
		/// error and returns null instead of throwing once the COM buffer is gone.
		/// </summary>
		internal IVsTextBuffer VsTextBuffer { 
			get { 
				if (_TextBufferObject == null) {
					DevExpress.CodeRush.Diagnostics.Documents.Log.SendError("VsTextBuffer is null");
					return null;
				}
				return _TextBufferObject; 
			}
		}
		internal IVsTextFind VsTextFind { 
			get { 
				if (_TextBufferObject == null) 
					throw new ObjectDisposedException("TextBufferObject");
				return _TextBufferObject as IVsTextFind; 
			}
		}
		internal IVsTextLines VsTextLines { 
			get { 
				if (_TextBufferObject == null) 
					throw new ObjectDisposedException("TextBufferObject");
				return _TextBufferObject as IVsTextLines;
			}
		}
		internal IVsTextStream VsTextStream { 
			get { 
				if (_TextBufferObject == null) 
					throw new ObjectDisposedException("TextBufferObject");
				return _TextBufferObject as IVsTextStream;
			}
		}
		/// <summary>
		/// Null when the buffer reports a failed HRESULT for its undo manager.
		/// </summary>
		public IOleUndoManager UndoManager { 
			get {
				IOleUndoManager undoManager;
				int result = VsTextBuffer.GetUndoManager(out undoManager);
				if (HResult.Failed(result))
					return null;
				return undoManager;
			}
		}
        /// <summary>
        /// Null when the buffer reports no language service or the ID is Guid.Empty; otherwise the
        /// service is looked up by its ID.
        /// </summary>
        internal IVsLanguageInfo LanguageService {
            get {
                Guid serviceId;
                int result = VsTextBuffer.GetLanguageServiceID(out serviceId);
                if (HResult.Succeeded(result) && serviceId != Guid.Empty) 
					return VisualStudioServices.QueryLanguageService(serviceId);
                return null;
           }
        }
		/// <summary>
		/// A failed lookup gives Guid.Empty, which HasLanguageService treats as having no language
		/// service.
		/// </summary>
		internal Guid LanguageServiceId {
			get {
				Guid serviceId;
				int result = VsTextBuffer.GetLanguageServiceID(out serviceId);
				if (HResult.Failed(result))
					return Guid.Empty;
				return serviceId;
			}
		}
		internal bool HasLanguageService {
			get {
				return LanguageServiceId != Guid.Empty;
			}
		}
		/// <summary>
		/// Null namespaces are ignored.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddNamespace(Namespace aNamespace) {
			if (aNamespace == null)
				return;
			_Namespaces.Add(aNamespace);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearNamespaces() {
			_Namespaces.Clear();
		}
		/// <summary>
		/// A TextBuffer counts as equal only when it is the very buffer this document wraps; any
		/// other object is compared by the base class.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is TextBuffer)
				return obj == _TextBuffer;
			return base.Equals(obj);
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		/// <summary>
		/// These four conversions pass the line text and the document's TabSize to StrUtil; the
		/// line-number overloads read the line from the buffer first.
		/// </summary>
		public int TabColumnToOffset(int lineNumber, int column) {
			return DevExpress.CodeRush.Core.CodeRush.StrUtil.TabColumnToOffset(GetLine(lineNumber), TabSize, column);
		}
		public int TabColumnToOffset(string lineText, int column) {
			return DevExpress.CodeRush.Core.CodeRush.StrUtil.TabColumnToOffset(lineText, TabSize, column);
		}
		public int OffsetToTabColumn(int lineNumber, int offset) {
			return DevExpress.CodeRush.Core.CodeRush.StrUtil.OffsetToTabColumn(GetLine(lineNumber), TabSize, offset);
		}
		public int OffsetToTabColumn(string lineText, int offset) {
			return DevExpress.CodeRush.Core.CodeRush.StrUtil.OffsetToTabColumn(lineText, TabSize, offset);
		}
		/// <summary>
		/// Counts how many columns a tab at this offset takes to reach the next tab stop. For
		/// example, with TabSize 4 and the offset at column 6, the 0-based column is 5, 5 % 4 = 1,
		/// so the tab takes 4 - 1 = 3 columns and ends before column 9.
		/// </summary>
		int GetNumSpacesForTabAt(int lineNumber, int offset) {
			int column0Index = OffsetToTabColumn(lineNumber, offset) - 1;
			int tabsMod = column0Index % TabSize;
			int diff = TabSize - tabsMod;
			return diff;
		}
		public string GetSpacesForTabAt(int lineNumber, int offset) {
			int diff = GetNumSpacesForTabAt(lineNumber, offset);
			return new string(' ', diff);
		}
		/// <summary>
		/// Only the offset is checked; the line is not read.
		/// </summary>
		public bool AtStartOfLine(int line, int offset) {
			return (offset == 1);
		}
		public bool AtStartOfLine(SourcePoint point) {
			return AtStartOfLine(point.Line, point.Offset);
		}
		/// <summary>
		/// True for any offset past the last character: on a line of length 5, offsets 6 and above
		/// count as the end.
		/// </summary>
		public bool AtEndOfLine(int line, int offset) {
			return offset > GetLine(line).Length;
		}
		public bool AtEndOfLine(SourcePoint point) {
			return AtEndOfLine(point.Line, point.Offset);
		}
		/// <summary>
		/// Wraps an element's full block in header and footer lines: header lines are inserted
		/// above the block's start line with that line's leading whitespace, and footer lines after
		/// the block's end. Edit points keep the block end and the old selection valid while the
		/// header shifts lines down. With no active view the method returns before any text is
		/// changed.
		/// </summary>
		public void AddHeaderFooter(LanguageElement element, string[] header, string[] footer, bool selectText) {
			if (element == null)
				return;
			int startLine, startOffset, endLine, endOffset;
			element.GetFullBlockCoordinates(out startLine, out startOffset, out endLine, out endOffset, BlockElements.All);
			// workingEndLine holds the block's end offset; when that offset is 0, each footer line
			// gets its own trailing CRLF, and otherwise each footer line starts with CRLF after
			// the block's last character.
			int workingEndLine = endOffset;
			// An end offset of 0 is moved to 1, because edit points use 1-based offsets.
			EditPoint endPoint = CodeRush.EditPoints.New(this, endLine, endOffset == 0 ? 1 : endOffset, true);
			string lineWhitespace = CodeRush.Documents.GetLeadingWhiteSpace(startLine);
			TextView activeView = CodeRush.TextViews.Active;
			if (activeView == null)
				return;
			EditPoint selectionAnchor = CodeRush.EditPoints.New(this, activeView.Selection.AnchorSourcePoint, true);
			EditPoint selectionActiveP = CodeRush.EditPoints.New(this, activeView.Selection.ActiveSourcePoint, true);
			SourceRange inserted1Range, inserted2Range;
			// Add the header to the template:
			using (SharedStringBuilder buffer = CodeRush.StrUtil.GetSharedStringBuilder()) {
				for (int i = 0; i < header.Length; i++)
					buffer.Append(lineWhitespace + header[i] + "\r\n");
				// The header goes in at column 1 of the start line, pushing the whole block down
				// by the header's line count.
				inserted1Range = SetText(startLine, 1, startLine, 1, buffer.ToString());
			}
			// The end is read back from the edit point because the header insert has moved the
			// block down.
			endLine = endPoint.Line;
			endOffset = endPoint.Offset;
			// Add the footer to the template:
			using (SharedStringBuilder buffer = CodeRush.StrUtil.GetSharedStringBuilder()) {
				if (workingEndLine == 0) {
					for (int i = 0; i < footer.Length; i++)
						buffer.Append(lineWhitespace + footer[i] + "\r\n");
				}
				else {
					for (int i = 0; i < footer.Length; i++)
						buffer.Append("\r\n" + lineWhitespace + footer[i]);
				}
				inserted2Range = SetText(endLine, endOffset, endLine, endOffset, buffer.ToString());
			}
			// With selectText the selection runs from the original start position, where the
			// header now begins, to the block end tracked after the footer insert; otherwise the
			// old selection is restored from its edit points.
			if (selectText)
				activeView.Selection.Set(startLine, startOffset, endPoint.Line, endPoint.Offset);
			else
				activeView.Selection.Set(selectionAnchor.ToSourcePoint(), selectionActiveP.ToSourcePoint());
		}
		/// <summary>
		/// Throws ObjectDisposedException after Dispose, like the other methods that use the EnvDTE
		/// object.
		/// </summary>
		public void ClearBookmarks() {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			_TextDocumentObject.ClearBookmarks();
		}
		public void CollectNamespaces(string namespaceName, NamespaceCollection namespaceCollection) {
			_Namespaces.CollectNamespaces(namespaceName, namespaceCollection);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EnvDTE.EditPoint CreateEditPoint() {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			return _TextDocumentObject.CreateEditPoint(null);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EnvDTE.EditPoint CreateEditPoint(int lineNumber, int offset) {
			int line = lineNumber - 1;
			int index = offset - 1;
			object retObject;
			if (HResult.Failed(VsTextLines.CreateEditPoint(line, index, out retObject)))
				return null;
			return retObject as EnvDTE.EditPoint;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EnvDTE.EditPoint CreateEditPoint(TextPoint aTextPoint) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			return _TextDocumentObject.CreateEditPoint(aTextPoint);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EnvDTE.EditPoint CreateEditPoint(SourcePoint aSourcePoint) {
			return CreateEditPoint(aSourcePoint.Line, aSourcePoint.Offset);
		}
		/// <summary>
		/// "TextDocument" is the default name given to the edit point.
		/// </summary>
		public EditPoint CreateEditPoint(int line, int column, out int virtualSpaces) {
			return CreateEditPoint(line, column, "TextDocument", out virtualSpaces);
		}
		/// <summary>
		/// The column is split into a buffer offset plus virtual spaces by
		/// GetOffsetAndVirtualSpace, and the edit point is placed at the offset only; the caller
		/// gets the extra spaces back.
		/// </summary>
		public EditPoint CreateEditPoint(int line, int column, string name, out int virtualSpaces) {
			int offset;
			GetOffsetAndVirtualSpace(line, column, out offset, out virtualSpaces);
			return CodeRush.EditPoints.New(this, line, offset, true, name);
		}
		/// <summary>
		/// These return disposable edit points made by the EditPoints service at the given 1-based
		/// position.
		/// </summary>
		public IDisposableEditPoint CreateDisposableEditPoint(int lineNumber, int columnOffset) {
			return CodeRush.EditPoints.New(this, lineNumber, columnOffset);
		}
		public IDisposableEditPoint CreateDisposableEditPoint(int lineNumber, int columnOffset, string name) {
			return CodeRush.EditPoints.New(this, lineNumber, columnOffset, name);
		}
		/// <summary>
		/// Resets the log-once flag, so the "Unable to parse" error can be logged again after the
		/// document is activated.
		/// </summary>
		internal override void Activated() {
			_UnableToParseMessageLogged = false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DoParse() {
			CodeRush.Language.ParseDocument(this);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FullParse() {
			if (_ApplyingQueuedEdits)
				return;
			if (_InFullParseState) // VS will still try to parse a tooltip or context menu control 
				return;			   // even thought VS is already in an edit operation.

			if (CodeRush.Language.IsCPlusPlus) {
				SolutionElement activeSolution = CodeRush.Source.ActiveSolution;
				if (activeSolution != null && !activeSolution.IsEmpty && !activeSolution.IsParsed) // Do not attempt to parse files until "Parse" or "Parse Definitions" command has parsed the solution.
					return;
			}
			try {
				_InFullParseState = true;
				SourceModelCache cache = this.SourceModelCache;
				if (cache == null) {
					DevExpress.CodeRush.Diagnostics.Documents.Log.SendError("SourceModelCache is null");
					return;
				}
				// When the document is already in sync from a full parse, or no parser exists for
				// it, only the cache's fields are cleared and no parse runs.
				if ((ParseState == DocumentParseState.InSyncFromFullParse) || Parser == null) {
					cache.ClearFields();
					return;
				}
				cache.OnAboutToParse();
				// The result is not stored in cache.FileNode here; only a null result clears it,
				// and the check below reads whatever the cache holds.
				LanguageElement fileNode = CodeRush.Language.Parse(this, cache.UsePostponedParsing);
				if (fileNode == null)
					cache.FileNode = null;
				if (cache.FileNode == null || cache.FileNode.NodeCount == 0) {
					// For C++ on VS2012 and later, an empty result moves the state back to
					// OutOfSyncDueToCommittedChanges, so the InSync check above no longer stops
					// the next FullParse.
					if (CodeRush.Language.IsCPlusPlus && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2012) && ParseState == DocumentParseState.InSyncFromFullParse)
						ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
					// The error is logged only once until Activated resets the flag.
					if (!_UnableToParseMessageLogged) {
						Log.SendErrorWithStackTrace("Unable to parse document '{0}'. FileNode is empty.", Name);
						_UnableToParseMessageLogged = true;
					}
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			finally {
				_InFullParseState = false;
			}
		}
		/// <summary>
		/// Formats the whole document and does not keep the selection.
		/// </summary>
		public SourceRange Format() {
			return Format(false);
		}
		/// <summary>
		/// GetLastLineIndex is 0-based, so a last line index of 41 and character index 3 give the
		/// range (1,1)-(42,4).
		/// </summary>
		public SourceRange Format(bool keepSelection) {
			int lastLine, lastIndex;
			_TextBufferObject.GetLastLineIndex(out lastLine, out lastIndex);
			return Format(new SourceRange(1, 1, lastLine + 1, lastIndex + 1), keepSelection);
		}
		public SourceRange Format(SourceRange range) {
			return Format(range, false);
		}
		public SourceRange Format(SourceRange range, bool keepSelection) {
			return Format(range, keepSelection, false);
		}
		/// <summary>
		/// Returns the range after formatting on success and SourceRange.Empty for any other
		/// FormatResult.
		/// </summary>
		public SourceRange Format(SourceRange range, bool keepSelection, bool storeEditPoints) {
			SourceRange rangeAfterFormat;
			FormatResult result = Format(range, keepSelection, storeEditPoints, out rangeAfterFormat);
			if (result == FormatResult.Success)
				return rangeAfterFormat;
			return SourceRange.Empty;
		}
		/// <summary>
		/// Unlike the bool overload without an out parameter, this one passes storeEditPoints as
		/// true.
		/// </summary>
		public FormatResult Format(SourceRange range, bool keepSelection, out SourceRange rangeAfterFormat) {
			return Format(range, keepSelection, true, out rangeAfterFormat);
		}
		/// <summary>
		/// Formats a range while keeping track of where it ends up. Edit points at both ends of the
		/// logical range, and at the selection when keepSelection is set, move with the text as the
		/// buffer reformats it, and their new positions give rangeAfterFormat and the restored
		/// selection. BeginFormat and EndFormat are always paired through the outer finally.
		/// </summary>
		public FormatResult Format(SourceRange range, bool keepSelection, bool storeEditPoints, out SourceRange rangeAfterFormat) {
			DevExpress.CodeRush.Core.CodeRush.Documents.BeginFormat();
			try {
				// rangeAfterFormat starts as the input range, so the out value is set even before
				// formatting begins.
				rangeAfterFormat = range;
				SourceRange formatRange = range.LogicalRange;
				EditPoint editOne = CodeRush.EditPoints.New(this, formatRange.Start, "Format range start");
				EditPoint editTwo = CodeRush.EditPoints.New(this, formatRange.End, "Format range end");
				EditPoint activeP = null;
				EditPoint anchor = null;
				if (keepSelection) {
					SourcePoint activePoint, anchorPoint;
					GetSelection(out activePoint, out anchorPoint);
					activeP = CodeRush.EditPoints.New(this, activePoint, "Selection active point");
					anchor = CodeRush.EditPoints.New(this, anchorPoint, "Selection anchor point");
				}
				// Edit points inside the range are anchored before formatting and released right
				// after it.
				EditPoint[] forRestoration = AnchorPoints(formatRange);
				EditPoint[] protectedEditPoints = null;
				// Edit points are protected only when the caller asks for it and
				// CanRestoreEditPoints holds, which is for HTML or XML documents or when the VS
				// settings report breaking formatting.
				if (storeEditPoints && CanRestoreEditPoints)
					protectedEditPoints = ProtectEditPointsInRange(new SourceRange(editOne.ToSourcePoint(), editTwo.ToSourcePoint()));
				FormatResult ret;
				try {
					ret = _TextBuffer.Format(formatRange);
				}
				finally {
					// Protection is removed even if Format throws.
					ClearProtection(protectedEditPoints);
				}
				RemoveAnchors(forRestoration);
				// The new range comes from the two tracked edit points, because formatting can
				// change the length of the text.
				rangeAfterFormat = new SourceRange(editOne.ToSourcePoint(), editTwo.ToSourcePoint());
				if (keepSelection) {
					if (activeP != null && anchor != null)
						SelectText(anchor.ToSourcePoint(), activeP.ToSourcePoint());
					if (activeP != null)
						activeP.Dispose();
					if (anchor != null)
						anchor.Dispose();
				}
				if (editOne != null)
					editOne.Dispose();
				if (editTwo != null)
					editTwo.Dispose();
				return ret;
			}
			finally {
				DevExpress.CodeRush.Core.CodeRush.Documents.EndFormat();
			}
		}
		/// <summary>
		/// Formats the whole line from offset 1 to just past its last character; an out-of-range
		/// line gives an empty range.
		/// </summary>
		public void FormatLine(int line) {
			FormatLine(line, false);
		}
		public void FormatLine(int line, bool keepSelection) {
			Format(GetLineRange(line), keepSelection);
		}
		/// <summary>
		/// Without a selection, the caret's line is formatted from offset 1 to length+1. The
		/// selection is always kept, and null is never returned: an empty range stands for no
		/// active view.
		/// </summary>
		public SourceRange FormatSelection() {
			TextView activeView = ActiveView;
			if (activeView == null)
				return SourceRange.Empty;
			SourceRange selectedRange;
			if (activeView.Selection.Exists) {
				selectedRange = activeView.Selection.LogicalRange;
			}
			else {
				 int currentLine = activeView.Caret.Line;
				 selectedRange = new SourceRange(currentLine, 1, currentLine, GetLineLength(currentLine) + 1);
			}
			return Format(selectedRange, true);
		}
		internal EditPoint[] GetAllEditPoints() {
			return GetAllEditPoints(false);
		}
		/// <summary>
		/// Copies the weak references into an array before filtering them. Dead references are
		/// skipped but stay in the table until RemoveEditPoint removes them. Sorting uses the
		/// EditPoints' own ordering.
		/// </summary>
		internal EditPoint[] GetAllEditPoints(bool sorted) {
			if (_EditPoints == null || _EditPoints.Count == 0)
				return new EditPoint[0];
			int count = _EditPoints.Count;
			WeakReference[] refs = new WeakReference[count];
			_EditPoints.Values.CopyTo(refs, 0);
			ArrayList points = new ArrayList(count);
		  for (int i = 0; i < count; i++) {
				WeakReference reference = refs[i];
				if (reference.IsAlive && reference.Target != null)
					points.Add(refs[i].Target);
			}
			if (sorted)
				points.Sort();
			return (EditPoint[])points.ToArray(typeof(EditPoint));
		}
		internal EditPoint[] GetCurrentEditPoints(int line) {
			return GetCurrentEditPoints(line, false);
		}
		/// <summary>
		/// Matches on the point's current Line, while GetRecentEditPoints(int) matches on
		/// RecentLine.
		/// </summary>
		internal EditPoint[] GetCurrentEditPoints(int line, bool sorted) {
			if (_EditPoints == null || _EditPoints.Count == 0)
				return new EditPoint[0];
			ArrayList points = new ArrayList();
			foreach (WeakReference reference in _EditPoints.Values) {
				if (reference.IsAlive && reference.Target != null) {
					EditPoint point = (EditPoint)reference.Target;
					if (point.Line == line)
						points.Add(point);
				}
			}
			if (sorted)
				points.Sort();
			return (EditPoint[])points.ToArray(typeof(EditPoint));
		}
		internal EditPoint[] GetCurrentEditPoints(SourceRange range) {
			return GetCurrentEditPoints(range, false);
		}
		/// <summary>
		/// Collects live points whose recent position, from ToRecentSourcePoint, lies inside the
		/// range.
		/// </summary>
		internal EditPoint[] GetCurrentEditPoints(SourceRange range, bool sorted) {
			if (_EditPoints == null || _EditPoints.Count == 0)
				return new EditPoint[0];
			ArrayList points = new ArrayList();
			foreach (WeakReference reference in _EditPoints.Values) {
				if (reference.IsAlive && reference.Target != null) {
					EditPoint point = (EditPoint)reference.Target;
					if (range.Contains(point.ToRecentSourcePoint()))
						points.Add(point);
				}
			}
			if (sorted)
				points.Sort();
			return (EditPoint[])points.ToArray(typeof(EditPoint));
		}
		internal EditPoint[] GetCurrentEditPoints(SourcePoint start, SourcePoint end) {
			return GetCurrentEditPoints(new SourceRange(start, end));
		}
		internal EditPoint[] GetCurrentEditPoints(SourcePoint start, SourcePoint end, bool sorted) {
			return GetCurrentEditPoints(new SourceRange(start, end), sorted);
		}
		internal EditPoint[] GetCurrentEditPoints(int startLine, int startOffset, int endLine, int endOffset) {
			return GetCurrentEditPoints(new SourceRange(startLine, startOffset, endLine, endOffset));
		}
		internal EditPoint[] GetCurrentEditPoints(int startLine, int startOffset, int endLine, int endOffset, bool sorted) {
			return GetCurrentEditPoints(new SourceRange(startLine, startOffset, endLine, endOffset), sorted);
		}
		/// <summary>
		/// A single point is turned into a zero-width range, so only points the range's Contains
		/// accepts at that exact position are returned.
		/// </summary>
		internal EditPoint[] GetCurrentEditPoints(SourcePoint point) {
			return GetCurrentEditPoints(new SourceRange(point, point));
		}
		internal EditPoint[] GetCurrentEditPoints(SourcePoint point, bool sorted) {
			return GetCurrentEditPoints(new SourceRange(point, point), sorted);
		}
		internal EditPoint[] GetRecentEditPoints(int line) {
			return GetRecentEditPoints(line, false);
		}
		/// <summary>
		/// Matches on RecentLine rather than the current Line.
		/// </summary>
		internal EditPoint[] GetRecentEditPoints(int line, bool sorted) {
			if (_EditPoints == null || _EditPoints.Count == 0)
				return new EditPoint[0];
			ArrayList points = new ArrayList();
			foreach (WeakReference reference in _EditPoints.Values) {
				if (reference.IsAlive && reference.Target != null) {
					EditPoint point = (EditPoint)reference.Target;
					if (point.RecentLine == line)
						points.Add(point);
				}
			}
			if (sorted)
				points.Sort();
			return (EditPoint[])points.ToArray(typeof(EditPoint));
		}
		internal EditPoint[] GetRecentEditPoints(SourceRange range) {
			return GetRecentEditPoints(range, false);
		}
		/// <summary>
		/// Collects live points whose recent position, from ToRecentSourcePoint, lies inside the
		/// range.
		/// </summary>
		internal EditPoint[] GetRecentEditPoints(SourceRange range, bool sorted) {
			if (_EditPoints == null || _EditPoints.Count == 0)
				return new EditPoint[0];
			ArrayList points = new ArrayList();
			foreach (WeakReference reference in _EditPoints.Values) {
				if (reference.IsAlive && reference.Target != null) {
					EditPoint point = (EditPoint)reference.Target;
					if (range.Contains(point.ToRecentSourcePoint()))
						points.Add(point);
				}
			}
			if (sorted)
				points.Sort();
			return (EditPoint[])points.ToArray(typeof(EditPoint));
		}
		internal EditPoint[] GetRecentEditPoints(SourcePoint start, SourcePoint end) {
			return GetRecentEditPoints(new SourceRange(start, end));
		}
		internal EditPoint[] GetRecentEditPoints(SourcePoint start, SourcePoint end, bool sorted) {
			return GetRecentEditPoints(new SourceRange(start, end), sorted);
		}
		internal EditPoint[] GetRecentEditPoints(int startLine, int startOffset, int endLine, int endOffset) {
			return GetRecentEditPoints(new SourceRange(startLine, startOffset, endLine, endOffset));
		}
		internal EditPoint[] GetRecentEditPoints(int startLine, int startOffset, int endLine, int endOffset, bool sorted) {
			return GetRecentEditPoints(new SourceRange(startLine, startOffset, endLine, endOffset), sorted);
		}
		internal EditPoint[] GetRecentEditPoints(SourcePoint point) {
			return GetRecentEditPoints(new SourceRange(point, point));
		}
		internal EditPoint[] GetRecentEditPoints(SourcePoint point, bool sorted) {
			return GetRecentEditPoints(new SourceRange(point, point), sorted);
		}
		/// <summary>
		/// Anchors the sorted points in the range and returns them, so the caller can pass the same
		/// array to RemoveAnchors after editing.
		/// </summary>
		internal EditPoint[] AnchorPoints(SourceRange range) {
			EditPoint[] editPoints = GetCurrentEditPoints(range, true);
			foreach (EditPoint editPoint in editPoints)
				editPoint.AnchorPosition();
			return editPoints;
		}
		internal void RemoveAnchors(EditPoint[] points) {
			if (points == null)
				return;
			foreach (EditPoint editPoint in points)
				editPoint.RemoveAnchor();
		}
		/// <summary>
		/// Anchors and releases every live edit point in sorted order; these two calls are meant to
		/// be used as a pair.
		/// </summary>
		internal void AnchorPoints() {
			EditPoint[] editPoints = GetAllEditPoints(true);
			foreach (EditPoint editPoint in editPoints)
				editPoint.AnchorPosition();
		}
		internal void RemoveAnchors() {
			EditPoint[] editPoints = GetAllEditPoints(true);
			foreach (EditPoint editPoint in editPoints)
				editPoint.RemoveAnchor();
		}
		/// <summary>
		/// The line is converted to 0-based for GetLineData, and the line data is always released
		/// in finally. A failed call gives EolType.Unknown.
		/// </summary>
		public EolType GetEolType(int line) {
			IVsTextLines lines = VsTextLines;
			LINEDATA[] lineData = new LINEDATA[1];
			int result = lines.GetLineData(line - 1,  lineData, null);
			if (HResult.Failed(result))
				return EolType.Unknown;
			try {
				return (EolType)lineData[0].iEolType;
			}
			finally {
				lines.ReleaseLineData(lineData);
			}
		}
		/// <summary>
		/// A null line or any exception while reading it gives an empty string; the result is
		/// always trimmed.
		/// </summary>
		public string GetCodeOnLine(int line) {
			string lineText;
			try {
				lineText = GetLine(line);
				if (lineText == null)
					lineText = "";
			}
			catch {
				lineText = "";
			}
			return lineText.Trim();
		}
		public CollapsibleRegion[] GetCollapsibleRegions(GetCollapsibleRegionFlags flags, SourceRange range) {
			return GetCollapsibleRegions(flags, range, null);
		}
		/// <summary>
		/// Uses the registered collapsible-regions provider when one exists; otherwise it falls
		/// back to the VS hidden-text session, which ignores textView.
		/// </summary>
		public CollapsibleRegion[] GetCollapsibleRegions(GetCollapsibleRegionFlags flags, SourceRange range, TextView textView) {
			ICollapsibleRegionsProvider provider = CodeRush.Documents.CollapsibleRegionsProvider;
			if (provider == null)
				return GetCollapsibleRegionsVSIP(flags, range);
			return provider.GetCollapsibleRegions(this, textView, flags, range);
		}
		public CollapsibleRegion GetCollapsibleRegion(RegionDirective region) {
			if (region == null)
				throw new ArgumentNullException("region");
			return GetCollapsibleRegion(region.Range);
		}
		public CollapsibleRegion GetCollapsibleRegion(SourceRange range) {
			return GetCollapsibleRegion(range, null);
		}
		public CollapsibleRegion GetCollapsibleRegion(RegionDirective region, TextView textView) {
			if (region == null)
				throw new ArgumentNullException("region");
			return GetCollapsibleRegion(region.Range, textView);
		}
		/// <summary>
		/// Asks for regions that match the range exactly and returns the first one, or null when
		/// there is none.
		/// </summary>
		public CollapsibleRegion GetCollapsibleRegion(SourceRange range, TextView textView) {
			CollapsibleRegion[] regions = GetCollapsibleRegions(GetCollapsibleRegionFlags.MatchesRange, range, textView);
			if (regions.Length == 0)
				return null;
			return regions[0];
		}
		/// <summary>
		/// Returns true when the element or the view is missing, and false unless some visible,
		/// collapsed region intersecting the element fully contains its range.
		/// </summary>
		public bool InCollapsedRange(LanguageElement languageElement, IDXCoreTextView textView) {
			TextView view = textView as TextView;
			if (languageElement == null || view == null)
				return true;
			SourceRange range = languageElement.Range;
			CollapsibleRegion[] regions = GetCollapsibleRegions(GetCollapsibleRegionFlags.IntersectsRange | GetCollapsibleRegionFlags.VisibleOnly | GetCollapsibleRegionFlags.CollapsedRegionsOnly, range, view);
			if (regions == null || regions.Length == 0)
				return false;
			foreach (CollapsibleRegion region in regions)
				if (region != null)
					if (region.Range.Contains(range))
						return true;
			return false;
		}
		/// <summary>
		/// The offset just past the last character: 11 for a line of length 10.
		/// </summary>
		public int GetLastCharacterOffset(int line) {
			return GetLineLength(line) + 1;
		}
		[Obsolete("Use GetLastCharacterOffset instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetLastColumnOfLine(int lineNumber) {
			return GetLastCharacterOffset(lineNumber);
		}
		public string GetLine(int line) {
			return _TextBuffer.GetLine(line);
		}
		public int GetLineLength(int line) {
			return _TextBuffer.GetLineLength(line);
		}
		/// <summary>
		/// Lines outside 1..LineCount give SourceRange.Empty instead of throwing.
		/// </summary>
		public SourceRange GetLineRange(int line) {
			if (line < 1 || line > LineCount)
				return SourceRange.Empty;
			return new SourceRange(line, 1, line, GetLastCharacterOffset(line));
		}
		public NamespaceCollection GetNamespaces(string namespaceName) {
			return _Namespaces.GetNamespaces(namespaceName);
		}
		public LanguageElement GetNodeAt(int line, int column) {
			return GetNodeAt(line, column, true);
		}
		/// <summary>
		/// With canParse the FileNode getter may start a parse first; without it the cached tree is
		/// used as it is. When no child is found but the root contains the position, the root
		/// itself is returned.
		/// </summary>
		public LanguageElement GetNodeAt(int line, int column, bool canParse) {
			LanguageElement parent = null;
			if (canParse)
				parent = FileNode;
			else
				parent = FileNodeWithoutParse;
			if (parent == null)
				return null;
			LanguageElement child = parent.GetChildAt(line, column) ;
			if (child == null && parent.Contains(line, column))
				child = parent;
			return child;
		}
		public LanguageElement GetNodeAt(EditPoint editPoint) {
			if (editPoint == null)
				return null;
			return GetNodeAt(editPoint.Line, editPoint.Offset);
		}
		public LanguageElement GetNodeAt(SourcePoint sourcePoint) {
			if (sourcePoint == SourcePoint.Empty)
				return null;
			return GetNodeAt(sourcePoint.Line, sourcePoint.Offset);
		}
		public LanguageElement GetNodeAt(TextPoint textPoint) {
			if (textPoint == null)
				return null;
			return GetNodeAt(textPoint.Line, textPoint.LineCharOffset);
		}
		/// <summary>
		/// Looks for the child before the point inside topNode, then takes topNode's previous
		/// sibling, then asks each ancestor in turn until one has a child before the point.
		/// </summary>
		public LanguageElement GetNodeBefore(SourcePoint point, LanguageElement topNode) {
			if (topNode == null) {
				topNode = GetNodeAt(point);
				if (topNode == null)
					return null;
			}
			LanguageElement result = topNode.GetChildBefore(point.Line, point.Offset);
			if (result == null) {
				result = topNode.PreviousSibling;
				LanguageElement parent = topNode.Parent;
				while (result == null && parent != null) {
					result = parent.GetChildBefore(point.Line, point.Offset);
					parent = parent.Parent;
				}
			}
			return result;
		}
		public LanguageElement GetNodeBefore(SourcePoint point) {
			return GetNodeBefore(point, null);
		}
		/// <summary>
		/// Climbs from the node at the range's top until a node starts strictly before the top and
		/// ends strictly after the bottom. For example, a method whose range equals the selection
		/// is skipped in favour of its class; the result is null if no such node exists.
		/// </summary>
		public LanguageElement GetNonBorderingParent(SourceRange range) {
			LanguageElement parent = GetNodeAt(range.Top);
			while (parent != null && (parent.Range.Start >= range.Top || parent.Range.End <= range.Bottom))
				parent = parent.Parent;
			return parent;
		}
		[Obsolete("Use GetOffset instead if you do not need virtual space added to the end of this result.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetOffsetFromColumn(int line, int column) {
			return GetOffset(line, column, true);
		}
		public int GetOffset(int line, int column) {
			return GetOffset(line, column, false);
		}
		/// <summary>
		/// Turns a visual column into a 1-based offset by walking the characters and counting a tab
		/// as its width to the next stop. For example, with line "\tab" and TabSize 4, column 6
		/// gives tab 4, 'a' 5, 'b' 6, and the result is offset 3. Index 0 after the loop, for an
		/// empty line or a column below 1, is raised to offset 1. With includeVirtualSpaces,
		/// columns past the line end are added on: column 5 on an empty line gives 1 + 4 = 5.
		/// </summary>
		int GetOffset(int line, int column, bool includeVirtualSpaces) {
			int lengthOfLine;
			VsTextBuffer.GetLengthOfLine(line - 1, out lengthOfLine);
			int virtual_spaces = 0;
			string lineText = GetLine(line);
			int index = 0;
			int currentColumn = 0;
			for (; currentColumn < column && index < lengthOfLine; index++) {
				if (lineText[index] == '\t')
					currentColumn += GetNumSpacesForTabAt(line, index + 1);
				else
					currentColumn += 1;
			}
			if (index == 0) {
				index = 1;
				currentColumn = 1;
			}
			if (includeVirtualSpaces)
				if (column > currentColumn)
					virtual_spaces = column - currentColumn;
			return index + virtual_spaces;
		}
		/// <summary>
		/// On a line that is blank after trimming, and when no text expansion is running, the
		/// offset is 1 and the whole column minus one becomes virtual space. Otherwise the column
		/// is used as an offset and clamped to length+1: column 12 on a line of length 8 gives
		/// offset 9 and 3 virtual spaces.
		/// </summary>
		public void GetOffsetAndVirtualSpace(int line, int column, out int offset, out int virtualSpaces) {
			virtualSpaces = 0;
			string code = GetCodeOnLine(line);
			int lineLength = GetLineLength(line) + 1;
			if (!CodeRush.TextExpansions.IsExpanding && code.Length == 0) {
				virtualSpaces = column - 1;
				offset = 1;
				return;
			}
			if (lineLength < column)
				virtualSpaces = column - lineLength;
			offset = Math.Min(column, lineLength);
		}
		/// <summary>
		/// Converts to 0-based for VS and returns a 1-based stream position; the HRESULT of the
		/// call is not checked.
		/// </summary>
		public int GetPositionOfLineOffset(int line, int offset) {
			int position;
			VsTextBuffer.GetPositionOfLineIndex(line - 1, offset - 1, out position);
			return position + 1;
		}
		public int GetPositionOfLineOffset(SourcePoint point) {
			return GetPositionOfLineOffset(point.Line, point.Offset);
		}
		/// <summary>
		/// Finds the project element by the project's full name, or by ProjectFileName when there
		/// is no project. For a document in a shared project, the non-shared project that holds the
		/// file is used instead, and the shared project's name is kept on the parsed SourceFile.
		/// </summary>
		public ProjectElement GetProjectElement() {
			string projectName = null;
			Project project = this.Project;
			if (project != null)
				projectName = project.FullName;
			if (projectName == null) 
				projectName = ProjectFileName;
			ProjectItem item = this.ProjectItem;
			if (item != null && item.ContainingProject != null && ProjectLoaderBase.IsSharedProject(item.ContainingProject)) {
				string sourceProjectFullName = SourceModelServices.FindNonSharedProjectByDocumentName(this.FullName, DevExpress.CodeRush.Core.CodeRush.Source.ActiveSolution);
				if (!string.IsNullOrEmpty(sourceProjectFullName)) {
					SourceFile sourceFile = FileNodeWithoutParse as SourceFile;
					if (sourceFile != null)
						sourceFile.SharedProjectName = projectName;
					projectName = sourceProjectFullName;
				}
			}
			return CodeRush.Source.ActiveSolution.GetProjectByFullName(projectName);
		}
		/// <summary>
		/// Null when the document has no project item.
		/// </summary>
		public EnvDTE.Project GetProject() {
			ProjectItem projectItem = DocumentObject.ProjectItem;
			if (projectItem == null)
				return null;
			return projectItem.ContainingProject;
		}
		public ProjectItem GetProjectItem() {
			return DocumentObject.ProjectItem;
		}
		/// <summary>
		/// Uses the parsed file's region tree and returns null when the file node is not a
		/// SourceFile or has no region root.
		/// </summary>
		internal LanguageElement GetRegionChildNodeAt(int line, int column) {
			LanguageElement docElement = FileNode;
			if (!(docElement is SourceFile))
				return null;
			SourceFile file = (SourceFile)docElement;
			if (file.RegionRootNode == null)
				return null;
			return file.RegionRootNode.GetChildAt(line, column);
		}
		public RegionDirective GetRegionAt(SourcePoint sourcePoint) {
			return GetRegionAt(sourcePoint.Line, sourcePoint.Offset);
		}
		/// <summary>
		/// Skips Comment nodes by climbing to their parents. A RegionDirective without a parent,
		/// that is the region root, is not returned.
		/// </summary>
		public RegionDirective GetRegionAt(int line, int column) {
			LanguageElement result = GetRegionChildNodeAt(line, column);
			while (result != null && result is Comment)
				result = result.Parent;
			if (result is RegionDirective && result.Parent != null)
				return (RegionDirective) result;
			return null;
		}
		/// <summary>
		/// Reads the globally active view, which may belong to another document, and not this
		/// document's ActiveView. The bounds are filled even when no selection exists; only the
		/// return value tells the two cases apart.
		/// </summary>
		public bool GetSelectionBounds(out int startLine, out int startOffset, out int endLine, out int endOffset) {
			TextView view = CodeRush.TextViews.Active;
			if (view == null) {
				startLine = endLine = startOffset = endOffset = 0;
				return false;
			}
			SourceRange range = view.Selection.LogicalRange;
			startLine = range.Start.Line;
			startOffset = range.Start.Offset;
			endLine = range.End.Line;
			endOffset = range.End.Offset;
			return view.Selection.Exists;
		}
		public bool GetSelectionBounds(out SourcePoint startPoint, out SourcePoint endPoint) {
			int sl, so, el, eo;
			bool selection = GetSelectionBounds(out sl, out so, out el, out eo);
			startPoint = new SourcePoint(sl, so);
			endPoint = new SourcePoint(el, eo);
			return selection;
		}
		public bool GetSelectionBounds(out SourceRange range) {
			int sl, so, el, eo;
			bool selection = GetSelectionBounds(out sl, out so, out el, out eo);
			range = new SourceRange(sl, so, el, eo);
			return selection;
		}
		/// <summary>
		/// Selection.Get fills the anchor first and the active point second, which is the reverse
		/// of this method's parameter order.
		/// </summary>
		public bool GetSelection(out int activeLine, out int activeColumn, out int anchorLine, out int anchorColumn) {
			TextView view = CodeRush.TextViews.Active;
			if (view == null) {
				activeLine = anchorLine = activeColumn = anchorColumn = 0;
				return false;
			}
			view.Selection.Get(out anchorLine, out anchorColumn, out activeLine, out activeColumn);
			return view.Selection.Exists;
		}
		public bool GetSelection(out SourcePoint activePoint, out SourcePoint anchorPoint) {
			TextView view = CodeRush.TextViews.Active;
			if (view == null) {
				activePoint = SourcePoint.Empty;
				anchorPoint = SourcePoint.Empty;
				return false;
			}
			view.Selection.Get(out anchorPoint, out activePoint);
			return view.Selection.Exists;
		}
		/// <summary>
		/// Despite its name, this returns the logical bounds, exactly like GetSelectionBounds(out
		/// SourceRange).
		/// </summary>
		public bool GetSelection(out SourceRange range) {
			int sl, so, el, eo;
			bool selection = GetSelectionBounds(out sl, out so, out el, out eo);
			range = new SourceRange(sl, so, el, eo);
			return selection;
		}
		/// <summary>
		/// Reads the text through the parser's document services by file name, not from this
		/// buffer, and returns null when no document services are registered.
		/// </summary>
		public ISourceReader GetSourceReader() {
			if (!ParserServices.HasDocumentServices)
				return null;
			IDocumentServices docServices = ParserServices.DocumentServices;
			string text = docServices.GetText(this.FullName, false);
			return new SourceStringReader(text);
		}
		/// <summary>
		/// The reader is seeded with range.Top, so the positions it reports match document
		/// coordinates.
		/// </summary>
		public ISourceReader GetSourceReader(SourceRange range) {
			if (_TextBufferObject == null)
				throw new ObjectDisposedException("TextBufferObject");
			SourcePoint start = range.Top;
			return new SourceStringReader(GetText(range), start.Line, start.Offset);
		}
		/// <summary>
		/// A side with no text gives '\0'; otherwise leftChar is the character just before the
		/// offset and rightChar the one at the offset.
		/// </summary>
		public void GetSurroundingCharacters(int line, int offset, out char leftChar, out char rightChar) {
			string leftText, rightText;
			GetSurroundingText(line, offset, out leftText, out rightText);
			if (leftText != string.Empty)
				leftChar = leftText[leftText.Length - 1];
			else
				leftChar = '\0';
			if (rightText != string.Empty)
				rightChar = rightText[0];
			else
				rightChar = '\0';
		}
		public void GetSurroundingCharacters(SourcePoint point, out char leftChar, out char rightChar) {
			GetSurroundingCharacters(point.Line, point.Offset, out leftChar, out rightChar);
		}
		public void GetSurroundingText(int line, int offset, out string leftText, out string rightText) {
			string lineText = GetLine(line);
			CodeRush.StrUtil.SplitCodeLine(lineText, offset, out leftText, out rightText);
		}
		public void GetSurroundingText(SourcePoint point, out string leftText, out string rightText) {
			GetSurroundingText(point.Line, point.Offset, out leftText, out rightText);
		}
		/// <summary>
		/// Reading Strings may start a parse. The first string element containing the position is
		/// returned.
		/// </summary>
		public TextString GetStringAt(int line, int offset) {
			if (Strings == null || Strings.Count == 0)
				return null;
			foreach (LanguageElement element in Strings) {
				if (element != null && element.Contains(line, offset)) {
					if (element is TextString)
						return (TextString)element;
				}
			}
			return null;
		}
		public TextView[] GetTextViews() {
			return GetTextViews(true);
		}
		/// <summary>
		/// Returns true only when the call failed and throwOnError is false. With throwOnError
		/// true, a failure is thrown as the matching exception by Marshal.ThrowExceptionForHR.
		/// </summary>
		bool OperationFailed(int hRetVal, bool throwOnError) {
			if (HResult.Succeeded(hRetVal))
				return false;
			else if (!throwOnError)
				return true;
			else
				Marshal.ThrowExceptionForHR(hRetVal);
			return false;
		}
		/// <summary>
		/// A single null, disposed or disposing entry throws away the whole cache, so a list that
		/// holds a view still initializing is enumerated again on every call.
		/// </summary>
		bool StoredViewsAreValid() {
			if (_StoredViews == null)
				return false;
			int len = _StoredViews.Length;
			for (int index = 0; index < len; index++) {
				TextView textView = _StoredViews[index];
				if (textView == null || textView.IsDisposed || textView.IsDisposing) {
					_StoredViews = null;
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns the cached list while it is valid; otherwise it enumerates the buffer's views
		/// through the VS text manager and maps each to its TextView, which may be null for a view
		/// not yet known. Any failure gives an empty array when throwOnError is false. After
		/// Dispose it throws ObjectDisposedException or returns an empty array.
		/// </summary>
		public TextView[] GetTextViews(bool throwOnError) {
			if (_TextBufferObject == null) {
				if (throwOnError)
					throw new ObjectDisposedException("TextBufferObject");
				return new TextView[0];
			}

			if (StoredViewsAreValid())
				return _StoredViews;
			IVsEnumTextViews enumTextViews;
			int hRetVal = VisualStudioServices.VsTextManager.EnumViews(_TextBufferObject, out enumTextViews);
			if (OperationFailed(hRetVal, throwOnError))
				return new TextView[0];
			uint count = 0;
			hRetVal = enumTextViews.GetCount(ref count);
			if (OperationFailed(hRetVal, throwOnError))
				return new TextView[0];
			IVsTextView[] views = new IVsTextView[(uint)count];
			uint fetched = 0;
			hRetVal = enumTextViews.Next(count, views, ref fetched);
			if (OperationFailed(hRetVal, throwOnError))
				return new TextView[0];
			// The array is sized by the number of views actually fetched, which may be less than
			// the count reported.
			TextView[] textViews = new TextView[(uint)fetched];
			for (int i = 0; i < (uint)fetched; i++) 
				textViews[i] = DevExpress.CodeRush.Core.CodeRush.TextViews.FindTextView(views[i]);
			_StoredViews = textViews;
			return textViews;
		}
		/// <summary>
		/// Uses the non-throwing view list and invalidates only the views that implement
		/// IGdiTextView.
		/// </summary>
		public void GdiInvalidateViews(TextPoint textPoint, int width, int height) {
			TextView[] views = GetTextViews(false);
			if (views != null) {
				for (int i = 0; i < views.Length; i++) {
					IGdiTextView textView = views[i] as IGdiTextView;
					if (textView != null)
						textView.Invalidate(textPoint, width, height);
				}
			}
		}
		public void GdiInvalidateViews(int line, int columnOffset, int width, int height) {
			TextView[] views = GetTextViews(false);
			if (views != null) {
				for (int i = 0; i < views.Length; i++) {
					IGdiTextView textView = views[i] as IGdiTextView;
					if (textView != null)
						textView.Invalidate(line, columnOffset, width, height);
				}
			}
		}
		public bool InsideVirtualSpace(SourcePoint point) {
			return InsideVirtualSpace(point.Line, point.Offset);
		}
		/// <summary>
		/// The offset just past the last character is still inside the line: on a line of length 8,
		/// offset 9 is false and offset 10 is true. Invalid lines or offsets throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public bool InsideVirtualSpace(int line, int offset) {
			if (line < 1 || line > LineCount)
				throw new ArgumentOutOfRangeException("line", line, String.Format("Argument cannot be less than one or greater than TextDocument.LineCount ({0}).", LineCount));
			if (offset < 1)
				throw new ArgumentOutOfRangeException("offset", offset, "Argument cannot be less than 1.");
			return offset > (GetLineLength(line) + 1);
		}
		/// <summary>
		/// Lock and Unlock call straight into the COM buffer and must be paired by the caller.
		/// </summary>
		public void Lock() {
			VsTextBuffer.LockBuffer();
		}
		/// <summary>
		/// Passes 0 as the find options.
		/// </summary>
		public bool MarkText(string aPattern) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			return _TextDocumentObject.MarkText(aPattern, 0);
		}
		public bool MarkText(string aPattern, vsFindOptions aFlags) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			return _TextDocumentObject.MarkText(aPattern, Convert.ToInt32(aFlags));
		}
		/// <summary>
		/// Hides the caret while the handler paints on each GDI view and always shows it again in
		/// finally. Views still initializing, which appear as null entries, are skipped with a
		/// warning, and the clip region is set to the full view before each call.
		/// </summary>
		public void GdiPaintOnViews(EditorPaintEventHandler handler) {
			if (handler == null)
				throw new ArgumentNullException("handler");
			TextView[] textViews = GetTextViews();
			DevExpress.CodeRush.Win32.NativeMethods.HideCaret();
			try {
				for (int i = 0; i < textViews.Length; i++) {
					TextView textView = textViews[i];
					if (textView == null) {
						Log.SendWarning("TextDocument.PaintOnViews: could not paint on a view because it is still initializing.");
						continue;
					}
					EditorPaintEventArgs ea = new EditorPaintEventArgs(textView);
					IGdiTextView gdiTextView = textView as IGdiTextView;
					if (gdiTextView != null) {
						gdiTextView.SetFullClipRegion();
						handler(ea);
					}
				}
			}
			finally {
				DevExpress.CodeRush.Win32.NativeMethods.ShowCaret();
			}
		}
		/// <summary>
		/// The counter is only read under the lock; the parse itself runs outside it. A parse
		/// starts when the cache asks for one or has no file node yet.
		/// </summary>
		public void ParseIfNeeded() {
			lock (_AnalysisSync) {
				if (_AnalysisCounter > 0)
					return;
			}
			if (SourceModelCache.NeedToParse || SourceModelCache.FileNode == null)
				FullParse();
		}
		/// <summary>
		/// Uses DoParse, the language-service parse, rather than FullParse, and only when the cache
		/// reports changed text.
		/// </summary>
		public void ParseIfTextChanged() {
			if (SourceModelCache.TextChanged)
				DoParse();
		}
		/// <summary>
		/// SortedList.Contains checks the keys of the using list; the list comes from FileNode,
		/// which may start a parse.
		/// </summary>
		public bool ReferenceDeclared(string reference) {
			SortedList referenceList = NamespaceReferences;
			if (referenceList == null)
				return false;
			return referenceList.Contains(reference);
		}
		/// <summary>
		/// Enumerates views without throwing and invalidates each one.
		/// </summary>
		public void RefreshViews() {
			Log.SendMsg("Refreshing views for {0}", System.IO.Path.GetFileName(FullName));
			TextView[] views;
			views = GetTextViews(false);
			foreach (TextView view in views)
				view.Invalidate();
		}
		/// <summary>
		/// Each ReplacePattern overload throws after Dispose; the first two pass a null ranges
		/// argument, and the first also passes 0 as the find options.
		/// </summary>
		public bool ReplacePattern(string pattern, string replaceText) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			EnvDTE.TextRanges inArray = null;
			return _TextDocumentObject.ReplacePattern(pattern, replaceText, 0, ref inArray);
		}
		public bool ReplacePattern(string pattern, string replaceText, vsFindOptions flags) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			EnvDTE.TextRanges inArray = null;
			return _TextDocumentObject.ReplacePattern(pattern, replaceText, Convert.ToInt32(flags), ref inArray);
		}
		public bool ReplacePattern(string pattern, string replaceText, vsFindOptions flags, ref TextRanges tags) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			return _TextDocumentObject.ReplacePattern(pattern, replaceText, Convert.ToInt32(flags), ref tags);
		}
		/// <summary>
		/// Throws after Dispose; the overload without flags passes 0 as the find options.
		/// </summary>
		public bool ReplaceText(string findText, string replaceText) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			return _TextDocumentObject.ReplaceText(findText, replaceText, 0);
		}
		public bool ReplaceText(string findText, string replaceText, vsFindOptions flags) {
			if (_TextDocumentObject == null)
				throw new ObjectDisposedException("TextDocumentObject");
			return _TextDocumentObject.ReplaceText(findText, replaceText, Convert.ToInt32(flags));
		}
		/// <summary>
		/// Works on the logical range, so the anchor side does not matter: the text is deleted, the
		/// new text is inserted at the range start, and with keepSelection the inserted range is
		/// selected.
		/// </summary>
		public void ReplaceSelection(string text, bool keepSelection) {
			TextViewSelection selection = ActiveViewSelection;
			if (selection == null)
				return;
			SourceRange range = selection.Range.LogicalRange;
			DeleteText(range);
			SourceRange inserted = InsertText(range.Start, text);
			if (keepSelection)
				selection.Set(inserted);
		}
		/// <summary>
		/// Uses this document's active view, unlike GetSelection, and does nothing when the
		/// document has none.
		/// </summary>
		public void SelectText(int startLine, int startOffset, int endLine, int endOffset) {
			TextViewSelection selection = ActiveViewSelection;
			if (selection == null)
				return;
			selection.Set(startLine, startOffset, endLine, endOffset);
		}
		public void SelectText(SourcePoint anchor, SourcePoint active) {
			SelectText(anchor.Line, anchor.Offset, active.Line, active.Offset);
		}
		public void SelectText(SourceRange range) {
			SelectText(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
		}
		public void Unlock() {
			VsTextBuffer.UnlockBuffer();
		}
		/// <summary>
		/// The project syncs its disk file only when a parsed file node already exists; a null
		/// project is stored but not synced.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetProjectElement(ProjectElement project) {
			base.SetProjectElement(project);
			if (_SourceModelCache == null || _SourceModelCache.FileNode == null)
				return;
			if (project != null)
				project.SynchronizeDiskFile(FullName, _SourceModelCache.FileNode as SourceFile);
		}
		/// <summary>
		/// Direction for the empty-line search: Start looks upward and End downward.
		/// </summary>
		enum EmptyLine {
			Start,
			End
		}
		/// <summary>
		/// When only whitespace comes before the start, the start moves to offset 1. Otherwise it
		/// moves back over the whitespace just before it: with "a  " before offset 4, it moves back
		/// 2 to offset 2.
		/// </summary>
		public SourceRange IncludeLeadingWhiteSpace(SourceRange sourceRange) {
			SourcePoint startPoint = sourceRange.Start;
			SourcePoint endPoint = sourceRange.End;
			string before, after;
			GetSurroundingText(startPoint, out before, out after);
			if (before.Trim() == string.Empty)
				startPoint = new SourcePoint(startPoint.Line, 1);
			else {
				int whiteSpaceCount = DevExpress.CodeRush.Core.CodeRush.StrUtil.GetClosingWhiteSpaceCharCount(before);
				startPoint = new SourcePoint(startPoint.Line, startPoint.Offset - whiteSpaceCount);
			}
			return new SourceRange(startPoint, endPoint);
		}
		/// <summary>
		/// When only whitespace follows the end, the range is extended to offset 1 of the next
		/// line, which takes in the line break, or to the end of the last line. Otherwise the end
		/// moves forward over the whitespace that follows it.
		/// </summary>
		public SourceRange IncludeTrailingWhiteSpace(SourceRange sourceRange) {
			SourcePoint startPoint = sourceRange.Start;
			SourcePoint endPoint = sourceRange.End;
			string before, after;
			GetSurroundingText(endPoint, out before, out after);
			if (after.Trim() == string.Empty) {
				int line = endPoint.Line + 1;
				int offset = 1;
				if (line > LineCount) {
					line = LineCount;
					offset = GetLineLength(line) + 1;
				}
				endPoint = new SourcePoint(line, offset);
			}
			else {
				int whiteSpaceCount = DevExpress.CodeRush.Core.CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(after);
				endPoint = new SourcePoint(endPoint.Line, endPoint.Offset + whiteSpaceCount);
			}
			return new SourceRange(startPoint, endPoint);
		}
		/// <summary>
		/// Leading whitespace is added first and trailing whitespace second; the two steps do not
		/// depend on each other.
		/// </summary>
		public SourceRange IncludeWhitespace(SourceRange sourceRange) {
			SourceRange range = IncludeLeadingWhiteSpace(sourceRange);
			return IncludeTrailingWhiteSpace(range);
		}
		/// <summary>
		/// The start moves to column 1 of the farthest blank line above it, but only if nothing but
		/// whitespace lies before it on its own line.
		/// </summary>
		public SourceRange IncludePrecedingEmptyLines(SourceRange sourceRange) {
			SourcePoint startPoint = GetStartEmptyLinePoint(sourceRange.Start);
			return new SourceRange(startPoint, sourceRange.End);
		}
		/// <summary>
		/// The end moves to column 1 of the farthest blank line below it, but only if nothing but
		/// whitespace follows it on its own line.
		/// </summary>
		public SourceRange IncludeTrailingEmptyLines(SourceRange sourceRange) {
			SourcePoint endPoint = GetEndEmptyLinePoint(sourceRange.End);
			return new SourceRange(sourceRange.Start, endPoint);
		}
		public SourcePoint GetStartEmptyLinePoint(SourcePoint sourcePoint) {
			return GetEmptyLinePoint(sourcePoint, EmptyLine.Start);
		}
		public SourcePoint GetEndEmptyLinePoint(SourcePoint sourcePoint) {
			return GetEmptyLinePoint(sourcePoint, EmptyLine.End);
		}
		public void EmbedLineFragmentSelection(string left, string right, string description, bool format) {
			EmbedLineFragmentSelection(left, right, description, format, true);
		}
		/// <summary>
		/// Builds the new text as left + selected text + right and passes it on; nothing happens
		/// without an active view or a selection.
		/// </summary>
		public void EmbedLineFragmentSelection(string left, string right, string description, bool format, bool setCursorAfter) {
			TextView view = ActiveView;
			if (view == null)
				return;
			if (!view.Selection.Exists)
				return;
			EmbedLineFragmentSelection(left + view.Selection.Text + right,  description, format, setCursorAfter);
		}
		public void EmbedLineFragmentSelection(string text, string description, bool format) {
			EmbedLineFragmentSelection(text, description, format, true);
		}
		/// <summary>
		/// In one undo unit that also saves the selection, the selection is deleted and the text is
		/// inserted through TextExpansions together with the Cursor text command. With
		/// setCursorAfter the command follows the text, so the caret ends after it; otherwise it
		/// comes first.
		/// </summary>
		public void EmbedLineFragmentSelection(string text, string description, bool format, bool setCursorAfter) {
			TextView view = ActiveView;
			if (view == null)
				return;
			if (!view.Selection.Exists)
				return;
			ITextBuffer editor = this;
			if (editor == null)
				return;
			using(editor.NewCompoundAction(description, true)) {
				string cursor = CodeRush.TextCommands.Format(STR_CursorCommand);
				string newText;
				if (setCursorAfter)
					newText = text + cursor;
				else
					newText = cursor + text;
				view.Selection.Delete();
				CodeRush.TextExpansions.Insert(newText, format);
			}
		}
		/// <summary>
		/// Shortcut with no left or right text, zero columns and modifyEmptyLines set.
		/// </summary>
		public void EmbedWholeLineSelection(string[] top, string[] bottom, string description, bool format, bool indent, PostEmbeddingCaretPosition caret, PostEmbeddingSelectionAdjustment adjustment) {
			string left = string.Empty;
			string right = string.Empty;
			int leadingColumn = 0;
			int trailingColumn = 0;
			bool modifyEmptyLines = true;
			EmbedWholeLineSelection(top, bottom, left, right, leadingColumn, trailingColumn, 
				modifyEmptyLines, description, format, indent, caret, adjustment);
		}
		/// <summary>
		/// Shortcut that always extends to whole lines and does not skip the first and last lines.
		/// </summary>
		public void EmbedWholeLineSelection(string[] top, string[] bottom, string left, string right, int leadingColumn, int trailingColumn, bool modifyEmptyLines, string description, bool format, bool indent, PostEmbeddingCaretPosition caret, PostEmbeddingSelectionAdjustment adjustment) {
			bool extendToWholeLines = true;
			bool skipFirstLast = false;
			EmbedWholeLineSelection(top, bottom, left, right, leadingColumn, trailingColumn, modifyEmptyLines, skipFirstLast, description, format, indent, extendToWholeLines, caret, adjustment);
		}
		/// <summary>
		/// Wraps the selection with top and bottom text and optional left and right text in one
		/// undo unit, then restores or adjusts the selection, indents and formats. VB pretty
		/// listing is switched off for the whole run and restored in finally. Nothing happens
		/// without an active view or a selection.
		/// </summary>
		public void EmbedWholeLineSelection(string[] top, string[] bottom, string left, string right, int leadingColumn, int trailingColumn, bool modifyEmptyLines, bool skipFirstLast, string description, bool format, bool indent, bool extendToWholeLines, PostEmbeddingCaretPosition caret, PostEmbeddingSelectionAdjustment adjustment) {
			TextView view = ActiveView;
			if (view == null)
				return;
			TextViewSelection selection = view.Selection;
			if (!selection.Exists)
				return;
			ITextBuffer editor = this;
			if (editor == null)
				return;
			bool needToSelectAgain = false;
			bool needToSpecialSelect = false;
			SourcePoint specialEditPoint = SourcePoint.Empty;
			SourceRange specialEditRange = SourceRange.Empty;
			CodeRush.VSSettings.SuppressVBPrettyListing();
			try {
				using(editor.NewCompoundAction(description, true)) {
					// True when the selection ends before the last line; only a selection that
					// reaches the last line gets an extra line terminator in step 1.
					bool endsMidFile = selection.EndLine < (int)LineCount;
					// Step #1 - Include whole lines if requested to do so
					if (extendToWholeLines && !endsMidFile && bottom != null && bottom.Length > 0) {
						// When the selection extends to the last line of the file,
						// add a line terminator.
						bool restore = view != null && CodeRush.VSSettings.GetWordWrap(LanguageServiceId);
						// With word wrap on, the selection start is tracked by an edit point and
						// set again after the CRLF insert, inside a view change.
						EditPoint selectionStartPoint = CodeRush.EditPoints.New(this, selection.LogicalRange.Start, true);
						int endLine = selection.EndLine;
						int endOffset = GetLineLength(endLine) + 1;
						// The CRLF goes just past the last character of the selection's end line.
						InsertText(new SourcePoint(endLine, endOffset), "\r\n");
						if (restore) {
							view.BeginViewChange(description);
							try {
								selection.Set(selectionStartPoint.ToSourcePoint(), selection.LogicalRange.End);
							}
							finally {
								view.EndViewChange();
							}
						}
					}
					// Must run after the CRLF insert, as the comment says, so the whole-line range
					// is measured on the final text.
					if (extendToWholeLines)
						// This action needs to occur after we add a line terminator (above) since
						// ExtendToWholeLines will compute a new range before inserting the line terminator - incorrectly.
						selection.ExtendToWholeLines();
					// Whichever holder is on the start side of the selection gets IsPushable: the
					// anchor when it is at the start, the active point when the anchor is at the
					// end. The end-side holder never does.
					EditPoint activePointHolder = CodeRush.EditPoints.New(this, selection.ActiveSourcePoint, "Selection active point");
					activePointHolder.IsPushable = selection.AnchorIsAtEnd;
					EditPoint anchorHolder = CodeRush.EditPoints.New(this, selection.AnchorSourcePoint, true, "Selection anchor point");
					anchorHolder.IsPushable = selection.AnchorIsAtStart;
					try {
						// Step #2 - Expand text if proper options were specified
						string initialWhitespace = (skipFirstLast) ? string.Empty : DevExpress.CodeRush.Core.CodeRush.Documents.GetLeadingWhiteSpace(selection.StartLine);
						// initialWhitespace is the start line's indentation, or empty when the
						// first and last lines are skipped.
						SourceRange selectionRange;
						SourcePoint[] selectionRanges = new SourcePoint[] { selection.StartSourcePoint, selection.EndSourcePoint };
						SourceRange[] preInsertRanges = null;
						if (top != null && bottom != null) {
							string topInsertedText = GetExpansion(top, initialWhitespace);
							string bottomInsertedText = GetExpansion(bottom, initialWhitespace);
							if (skipFirstLast) {
								TrimLastCarriageReturn(ref topInsertedText);
								TrimLastCarriageReturn(ref bottomInsertedText);
							}
							string[] expansionParsts = new string[] { topInsertedText, bottomInsertedText };
							// When the expansions hold Caret or Cursor commands, the caret left by
							// the insertion is saved, and with BlockAnchor also the selection, so
							// step 5 can bring it back instead of applying the normal adjustment.
							if (ExpansionsContainsCommand(expansionParsts, STR_CaretCommand) || ExpansionsContainsCommand(expansionParsts, STR_CursorCommand)) {
								needToSelectAgain = true;
								if (ExpansionsContainsCommand(expansionParsts, STR_BlockAnchorCommand))
									needToSpecialSelect = true;
								SourceRange oldRange = new SourceRange(selection.Range);
								preInsertRanges = CodeRush.TextExpansions.Insert(this, selectionRanges, expansionParsts, false, false);
								specialEditPoint = view.Caret.SourcePoint;
								if (needToSpecialSelect)
									specialEditRange = view.Selection.Range;
								// The old selection is moved onto the lines between the two
								// inserted parts: its start line becomes the top part's last line
								// and its end line the bottom part's first line, and both offsets
								// stay the same.
								oldRange.Start = new SourcePoint(preInsertRanges[0].End.Line, oldRange.Start.Offset);
								oldRange.End = new SourcePoint(preInsertRanges[1].Start.Line, oldRange.End.Offset);
								selection.Set(oldRange);
							}
							else
								preInsertRanges = CodeRush.TextExpansions.Insert(this, selectionRanges, expansionParsts, false, false);
							// The full embedded range runs from the start of the top part to the
							// end of the bottom part; this is what gets adjusted and formatted
							// later.
							selectionRange = new SourceRange(preInsertRanges[0].Start, preInsertRanges[1].End);
						}
						else {
							selectionRange = selection.Range;
							preInsertRanges = null;
						}
						SourceRange originalBeforeModifiedEmptyLines = selection.Range;
						// Before left and right text is added, the selection is narrowed to the
						// lines between the inserted top and bottom parts, so the added text goes
						// only around the original lines.
						if (preInsertRanges != null && preInsertRanges.Length == 2) {
							selection.SetStart(preInsertRanges[0].End);
							selection.SetEnd(preInsertRanges[1].Start);
						}
						// Step #3 - Add left/right characters if requested to do so
						if ((left != null && left.Length > 0) || (right != null && right.Length > 0))
							selection.AddLeftRight(left, right, leadingColumn, trailingColumn, modifyEmptyLines, skipFirstLast);
						// Step #4 - Compute the selection range
						SourcePoint restoredAnchorPoint = anchorHolder.ToSourcePoint();
						// The restored points are read before step 4 changes selectionRange;
						// without whole lines, the range is widened by the length of the left text
						// on its later end.
						SourcePoint restoredActiveP = activePointHolder.ToSourcePoint();
						if (!extendToWholeLines && (bottom == null || skipFirstLast) && left !=  null && left.Length > 0) {
							// Adjust the ending so the selection includes text inserted by the 'left' field.
							if (selectionRange.End > selectionRange.Start)
								selectionRange.End = selectionRange.End.OffsetPoint(0, left.Length);
							else
								selectionRange.Start = selectionRange.Start.OffsetPoint(0, left.Length);
						}
						// Step #5 - Adjust the selection
						selection.Set(restoredAnchorPoint, restoredActiveP);
						// The saved BlockAnchor selection comes first, then the saved caret
						// position, and only if neither applies the normal post-embedding
						// adjustment.
						if (needToSpecialSelect && !specialEditRange.IsEmpty)
							view.Selection.Set(specialEditRange);
						else if (needToSelectAgain && !specialEditPoint.IsEmpty)
							view.Caret.MoveTo(specialEditPoint);
						else 
							PostEmbedSelectionAdjustment(caret, adjustment, selection, selectionRange);
						// Step #6 - Indent the selection
						if (indent)
							selection.Indent();
						// Step #7 - Format the selection
						if (format) {
							// After formatting the embedded range, the line just above it is
							// formatted too, when it exists.
							Format(selectionRange, true);
							int preStartLine = selectionRange.Start.Line - 1;
							SourceRange preStartLineRange = GetLineRange(preStartLine);
							if (!preStartLineRange.IsEmpty)
								Format(preStartLineRange, true);
						}
					}
					finally {
						if (activePointHolder != null)
							activePointHolder.Dispose();
						if (anchorHolder != null)
							anchorHolder.Dispose();
					}
				}
			}
			finally {
				CodeRush.VSSettings.RestoreVBPrettyListing();
			}
		}
		/// <summary>
		/// An empty command name or no expansions gives false; otherwise the named text command
		/// decides whether it appears in the expansions.
		/// </summary>
		bool ExpansionsContainsCommand(string[] expansions, string textCommand) {
			if (String.IsNullOrEmpty(textCommand))
				return false;
			if (expansions == null || expansions.Length == 0)
				return false;
			TextCommand command = CodeRush.TextCommands[textCommand];
			return command != null && command.ParticipatesInExpansion(expansions);
		}
		/// <summary>
		/// Turns an Embedding into arguments for EmbedWholeLineSelection. The format flag comes
		/// from FormatStyle, or from the code style option for other styles. Left and right text is
		/// used only with left/right support, and top and bottom only with top/bottom or start/end
		/// support.
		/// </summary>
		public void EmbedSelection(Embedding embedding) {
			string workDescription = string.Format("Embed: {0}", embedding.Name);
			bool doFormat;
			if (embedding.FormatStyle == FormatStyle.None)
				doFormat = false;
			else if (embedding.FormatStyle == FormatStyle.Format)
				doFormat = true;
			else
				doFormat = CodeRush.CodeStyle.FormatMultiLineEmbedding;
			string left, right;
			int leftColumn, rightColumn;
			bool modifyEmptyLines;
			if (embedding.HasLeftRightSupport) {
				left = embedding.Left;
				right = embedding.Right;
				leftColumn = embedding.LeftColumn;
				rightColumn = embedding.RightColumn;
				modifyEmptyLines = embedding.ModifyEmptyLines;
			}
			else {
				left = string.Empty;
				right = string.Empty;
				leftColumn = 0;
				rightColumn = 0;
				modifyEmptyLines = false;
			}
			string[] top, bottom;
			// This value is passed as extendToWholeLines, so only top/bottom embeddings and the
			// LeftRight style extend the selection to whole lines.
			bool adjustSelection = embedding.HasTopBottomSupport || embedding.Style == EmbeddingStyle.LeftRight;
			if (embedding.HasTopBottomOrStartEndSupport) {
				top = embedding.Top;
				bottom = embedding.Bottom;
			}
			else {
				top = null;
				bottom = null;
			}
			bool ignoreFirstLast = embedding.HasStartEndSupport;
			EmbedWholeLineSelection(top, bottom, left, right, leftColumn, rightColumn, 
				modifyEmptyLines, ignoreFirstLast, workDescription, doFormat, 
				embedding.IndentSelection, adjustSelection, embedding.CaretPosition,
				embedding.AdjustSelection);
		}
		/// <summary>
		/// Removes exactly one trailing CRLF; a lone "\n" or "\r" is left as it is.
		/// </summary>
		void TrimLastCarriageReturn(ref string text) {
			if (text.EndsWith("\r\n"))
				text = text.Remove(text.Length - 2, 2);
		}
		/// <summary>
		/// Clamps and orders the range, converts it to 0-based for IVsTextFind and converts the
		/// found position back: a match at 0-based (4,2) is returned as (5,3). A failed HRESULT
		/// gives SourcePoint.Empty.
		/// </summary>
		public SourcePoint FindText(string searchText, SourceRange rangeToSearch, FindTextFlags flags) {
			int startLine, startIndex, endLine, endIndex;
			startLine = rangeToSearch.Start.Line;
			startIndex = rangeToSearch.Start.Offset;
			endLine = rangeToSearch.End.Line;
			endIndex = rangeToSearch.End.Offset;
			AdjustBufferCoordinates(ref startLine, ref startIndex, ref endLine, ref endIndex, "TextDocument.FindText");
			int normalizedStartLine = startLine - 1;
			int normalizedStartIndex = startIndex - 1;
			int normalizedEndLine = endLine - 1;
			int normalizedEndIndex = endIndex - 1;
			int foundLine, foundIndex;
			int result = VsTextFind.Find(searchText, normalizedStartLine, normalizedStartIndex, normalizedEndLine, normalizedEndIndex, (int)flags, out foundLine, out foundIndex);
			if (HResult.Failed(result))
				return SourcePoint.Empty;
			foundLine++;
			foundIndex++;
			return new SourcePoint(foundLine, foundIndex);
		}
		public SourcePoint FindText(string searchText, SourceRange rangeToSearch) {
			return FindText(searchText, rangeToSearch, FindTextFlags.None);
		}
		public SourcePoint FindText(string searchText, FindTextFlags flags) {
			return FindText(searchText, this.Range, flags);
		}
		public SourcePoint FindText(string searchText) {
			return FindText(searchText, this.Range, FindTextFlags.None);
		}
		/// <summary>
		/// Each Queue method only adds an edit to QueuedEdits and returns it; the text is not
		/// changed until ApplyQueuedEdits runs.
		/// </summary>
		public QueuedDelete QueueDelete(SourceRange range) {
			QueuedDelete edit = new QueuedDelete(range);
			this.QueuedEdits.Add(edit);
			return edit;
		}
		public QueuedDelete QueueDelete(LanguageElement element) {
			QueuedDelete edit = new QueuedDelete(element);
			this.QueuedEdits.Add(edit);
			return edit;
		}
		public QueuedDelete QueueDelete(LanguageElement firstSibling, LanguageElement lastSibling) {
			QueuedDelete edit = new QueuedDelete(firstSibling, lastSibling);
			this.QueuedEdits.Add(edit);
			return edit;
		}
		public QueuedInsert QueueInsert(SourcePoint insertionPoint, string newCode) {
			QueuedInsert edit = new QueuedInsert(insertionPoint, newCode);
			this.QueuedEdits.Add(edit);
			return edit;
		}
		public QueuedReplace QueueReplace(SourceRange range, string newCode) {
			QueuedReplace edit = new QueuedReplace(range, newCode);
			this.QueuedEdits.Add(edit);
			return edit;
		}
		public QueuedReplace QueueReplace(LanguageElement element, string newCode) {
			QueuedReplace edit = new QueuedReplace(element, newCode);
			this.QueuedEdits.Add(edit);
			return edit;
		}
		public QueuedReplace QueueReplace(LanguageElement firstSibling, LanguageElement lastSibling, string newCode) {
			QueuedReplace edit = new QueuedReplace(firstSibling, lastSibling, newCode);
			this.QueuedEdits.Add(edit);
			return edit;
		}
		/// <summary>
		/// The moved text is read when the move is queued, not when the edits are applied.
		/// </summary>
		public void QueueMove(SourceRange range, SourcePoint insertionPoint) {
			QueueDelete(range);
			QueueInsert(insertionPoint, GetText(range));
		}
		public void ApplyQueuedEdits(string operation) {
			ApplyQueuedEdits(operation, false); 
		}
		/// <summary>
		/// Applies and then throws away every queued edit. Inserts that start inside a queued
		/// delete are moved first, the queue is sorted with SortReverse, and the edits run with
		/// FullParse blocked. A compound undo action is opened only for a non-empty operation name.
		/// The queue is cleared and released even if an edit throws.
		/// </summary>
		public void ApplyQueuedEdits(string operation, bool format) {
			if (_QueuedEdits == null)
				return;
			AdjustInsertPoints(_QueuedEdits);
			_QueuedEdits.SortReverse();
			_ApplyingQueuedEdits = true;
			ICompoundAction action = null;
			if (!string.IsNullOrEmpty(operation))
				action = ((ITextBuffer)this).NewCompoundAction(operation);
			try {
				foreach (QueuedEdit edit in _QueuedEdits)
					edit.Apply(this, format);
			}
			finally {
				if (action != null)
					action.Close();
				_ApplyingQueuedEdits = false;
				_QueuedEdits.Clear();
				_QueuedEdits = null;
			}
		}
		public void ApplyQueuedEdits() {
			ApplyQueuedEdits(null);
		}
		/// <summary>
		/// An empty or null operation name is replaced by "Move Text", and the move is applied as a
		/// delete plus an insert through the edit queue.
		/// </summary>
		public void Move(SourceRange range, SourcePoint insertionPoint, string operation) {
#region Oddment
			if (operation == null || operation == string.Empty)
				operation = "Move Text";
#endregion
			QueueMove(range, insertionPoint);
			ApplyQueuedEdits(operation);
		}
		/// <summary>
		/// Unlike Move, this builds a DocChangeElement with an erase change and an insert change
		/// and applies them together, with FullParse blocked. The moved text gets a line terminator
		/// added when needed.
		/// </summary>
		public void MoveWithBinding(SourceRange range, SourcePoint insertionPoint, string operation) {
#region Oddment
			if (operation == null || operation == string.Empty)
				operation = "Move Text";
#endregion
			ICompoundAction action = ((ITextBuffer)this).NewCompoundAction(operation);
			_ApplyingQueuedEdits = true;
			try {
				DocChangeElement document = new DocChangeElement(this);
				SetTextChange erased = new SetTextChange(document, range, string.Empty);
				string erasedText = CodeRush.StrUtil.AddLineTerminatorIfNecessery(GetText(range));
				InsertTextChange inserted = new InsertTextChange(document, insertionPoint, erasedText);
				document.AddChange(erased);
				document.AddChange(inserted);
				document.ApplyChanges();
			}
			finally {
				if (action != null)
					action.Close();
				_ApplyingQueuedEdits = false;
			}
		}
		public void Replace(SourceRange range, string newCode, string operation) {
			Replace(range, newCode, operation, false);
		}
		/// <summary>
		/// An empty or null operation name is replaced by "Replace Text", and the replacement runs
		/// through the edit queue.
		/// </summary>
		public void Replace(SourceRange range, string newCode, string operation, bool format) {
#region Oddment
			if (operation == null || operation == string.Empty)
				operation = "Replace Text";
#endregion
			QueueReplace(range, newCode);
			ApplyQueuedEdits(operation, format);
		}
		/// <summary>
		/// Fills virtual space with spaces so the given offset exists in the line. For example, a
		/// line of length 5 and offset 9 gets 9-5-1 = 3 spaces at offset 6, which makes offset 9
		/// the end of the line. Edit points at or past the old end are saved first; pushable ones
		/// that were before the new end move to it, and the rest are put back at their saved
		/// offsets.
		/// </summary>
		void PadWhitespace(int line, int offset) {
			if (line < 1 || line > LineCount)
				throw new ArgumentOutOfRangeException("line", line, String.Format("Argument cannot be less than one or greater than LineCount ({0}).", LineCount));
			if (offset < 1)
				throw new ArgumentOutOfRangeException("offset", offset, "Argument cannot be less than 1.");
			if (!InsideVirtualSpace(line, offset))
				return;
			int lineLength = GetLineLength(line);
			EditPoint[] editPoints = GetCurrentEditPoints(line);
			ArrayList points = new ArrayList();
			foreach (EditPoint point in editPoints) 
				if (point.Offset >= lineLength + 1) 
					points.Add(point);
			editPoints = (EditPoint[])points.ToArray(typeof(EditPoint));
			int count = editPoints.Length;
			int[] offsets = new int[count];
			for (int i = 0; i < count; i++) 
				offsets[i] = editPoints[i].Offset;
			string whitespace = new string(' ', offset - lineLength - 1);
			SourceRange insertedRange = FastInsertText(line, lineLength + 1, whitespace);
			int offsetAfterInsert = insertedRange.End.Offset;
			for (int i = 0; i < count; i++) {
				int origOffset = offsets[i];
				if (origOffset < offsetAfterInsert && editPoints[i].IsPushable)
					editPoints[i].Move(line, offsetAfterInsert, true);
				else
					editPoints[i].Move(line, origOffset, true);
				editPoints[i].UpdateCoordinates();
			}
		}
		/// <summary>
		/// A document counts as split when it has more than one view.
		/// </summary>
		bool GetHasSplitView(TextView[] views) {
			if (views == null)
				return false;
			return views.Length > 1;
		}
		/// <summary>
		/// Returns the first non-null view flagged as primary, or null.
		/// </summary>
		TextView GetPrimaryView(TextView[] views) {
			if (views == null || views.Length == 0)
				return null;
			for (int i = 0; i < views.Length; i++) {
				TextView view = views[i];
				if (view != null && view.IsPrimaryView)
					return view;
			}
			return null;
		}
		/// <summary>
		/// Asks VS whether all editors allow the replacement. When they do not and the debugger is
		/// in break, run or edit-and-continue mode, the answer is AllowEditsWhileDebugging.
		/// Otherwise it is true only when the source-control option for editing read-only files not
		/// under source control is a boolean true.
		/// </summary>
		bool CanReplaceText(int startLine, int startOffset, int endLine, int endOffset, int textLength) {
			int result = VsTextLines.CanReplaceLines(startLine - 1, startOffset - 1, endLine - 1, endOffset - 1, textLength); // Can all participating editors edit this text?
			if (HResult.Succeeded(result)) // Let the edit procede...
				return true;
			// Check the debugger mode
			IVsDebugger debugger = VisualStudioServices.VsShellDebugger; 
			if (debugger != null) {
				DBGMODE[] mode = new DBGMODE[1];
				if (HResult.Succeeded(debugger.GetMode(mode))) {
					if (mode[0] == DBGMODE.DBGMODE_Break || mode[0] == DBGMODE.DBGMODE_Run || ((int)mode[0] & (int)DBGMODE.DBGMODE_EncMask) == (int)DBGMODE.DBGMODE_Enc)
						return AllowEditsWhileDebugging;
				}
			}
			// Check the scc tools option...
			object allowEdits;
			return HResult.Succeeded(VisualStudioServices.VsSccToolsOptions.GetSccToolsOption(SccToolsOptionsEnum.ksctoAllowReadOnlyFilesNotUnderSccToBeEdited, out allowEdits)) && allowEdits != null && allowEdits is bool && (bool)allowEdits;
		}
		/// <summary>
		/// The range is clamped and ordered first and checked as a replacement with empty text.
		/// </summary>
		public bool CanDeleteText(int startLine, int startOffset, int endLine, int endOffset) {
			AdjustBufferCoordinates(ref startLine, ref startOffset, ref endLine, ref endOffset, "TextDocument.CanDeleteText");
			return CanReplaceText(startLine, startOffset, endLine, endOffset, 0); 
		}
		public bool CanDeleteText(SourcePoint start, SourcePoint end) {
			return CanDeleteText(start.Line, start.Offset, end.Line, end.Offset);
		}
		public bool CanDeleteText(SourceRange range) {
			return CanDeleteText(range.Start, range.End);
		}
		/// <summary>
		/// The same point is passed as both ends, so it is clamped twice and never swapped; a null
		/// text counts as length 0.
		/// </summary>
		public bool CanInsertText(int line, int offset, string text) {
			AdjustBufferCoordinates(ref line, ref offset, ref line, ref offset, "TextDocument.CanInsertText");
			return CanReplaceText(line, offset, line, offset, (text==null) ? 0 : text.Length);
		}
		public bool CanInsertText(SourcePoint point, string text) {
			return CanInsertText(point.Line, point.Offset, text);
		}
		/// <summary>
		/// The range is clamped and ordered first; a null text counts as length 0.
		/// </summary>
		public bool CanSetText(int startLine, int startOffset, int endLine, int endOffset, string text) {
			AdjustBufferCoordinates(ref startLine, ref startOffset, ref endLine, ref endOffset, "TextDocument.CanSetText");
			return CanReplaceText(startLine, startOffset, endLine, endOffset, (text==null) ? 0 : text.Length);
		}
		public bool CanSetText(SourcePoint start, SourcePoint end, string text) {
			return CanSetText(start.Line, start.Offset, end.Line, end.Offset, text);
		}
		public bool CanSetText(SourceRange range, string text) {
			return CanSetText(range.Start, range.End, text);
		}
		/// <summary>
		/// Only an end line past the file is clamped here, to the end of the last line; SetText
		/// handles the rest.
		/// </summary>
		public void DeleteText(int startLine, int startOffset, int endLine, int endOffset) {
			if (endLine > LineCount) {
				endLine = LineCount;
				endOffset = GetLineLength(endLine) + 1;
			}
			SetText(startLine, startOffset, endLine, endOffset, string.Empty);
		}
		public void DeleteText(SourcePoint start, SourcePoint end) {
			DeleteText(start.Line, start.Offset, end.Line, end.Offset);
		}
		public void DeleteText(SourceRange range) {
			DeleteText(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
		}
		/// <summary>
		/// Inserts through TextExpansions, so text commands in the text are processed instead of
		/// being inserted as they are.
		/// </summary>
		public SourceRange ExpandText(int line, int offset, string text) {
			return ExpandText(new SourcePoint(line, offset), text);
		}
		public SourceRange ExpandText(SourcePoint point, string text) {
			return CodeRush.TextExpansions.Insert(this, point, text);
		}
		public string GetText(int startLine, int startOffset, int endLine, int endOffset) {
			return _TextBuffer.GetText(startLine, startOffset, endLine, endOffset);
		}
		/// <summary>
		/// Covers whole lines from offset 1 of the start line to the end of the end line, without
		/// the end line's line break.
		/// </summary>
		public string GetText(int startLine, int endLine) {
			int lengthOfEndLine = GetLineLength(endLine);
			return GetText(startLine, 1, endLine, lengthOfEndLine + 1);
		}
		public string GetText(SourcePoint startPoint, SourcePoint endPoint) {
			return GetText(startPoint.Line, startPoint.Offset, endPoint.Line, endPoint.Offset);
		}
		public string GetText(SourceRange range) {
			return GetText(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
		}
		public string GetText(int lineNumber) {
			return GetLine(lineNumber);
		}
		/// <summary>
		/// An insert is a SetText with a zero-width range at the point.
		/// </summary>
		public SourceRange InsertText(int line, int offset, string text) {
			return SetText(line, offset, line, offset, text);
		}
		public SourceRange InsertText(SourcePoint point, string text) {
			return InsertText(point.Line, point.Offset, text);
		}
		/// <summary>
		/// Replaces a range and returns the range of the new text. Virtual space at the start is
		/// padded first and an end offset past its line is clamped. With word wrap on, a caret
		/// inside the edited lines is tracked by an edit point and moved back afterwards. Any
		/// exception is logged and swallowed, and SourceRange.Empty is returned.
		/// </summary>
		public SourceRange SetText(int startLine, int startOffset, int endLine, int endOffset, string text) {
			string coolText = ((text==null) ? string.Empty : text);
			SourceRange range = SourceRange.Empty;
			try {
				PadWhitespace(startLine, startOffset);
				int lengthOfEndLine = GetLineLength(endLine) + 1;
				if (lengthOfEndLine < endOffset) // Lock to buffer if offset beyond length of last line.
					endOffset = lengthOfEndLine;
				TextView view = ActiveView;
				bool needsOptimizeSelection = false;
				EditPoint activePointHolder = null;
				SourcePoint anchorPoint =  SourcePoint.Empty;
				if (view != null) {
					int activeLine = view.Caret.Line;
					int activeOffset = view.Caret.Offset;
					// The caret counts as affected when it is on the start line at or after the
					// start offset, or on any line from start to end.
					if ((startLine == activeLine && startOffset <= activeOffset) || (startLine <= activeLine && activeLine <= endLine)) {
						if (CodeRush.VSSettings.GetWordWrap(LanguageServiceId)) {
							activePointHolder = CodeRush.EditPoints.New(this, activeLine, activeOffset, true);
							needsOptimizeSelection = true;
						}
					}
					TextViewSelection selection = view.Selection;
					// Only a selection whose end is its anchor and whose anchor sits exactly at
					// the edit start is remembered, so that it can be set again after the buffer
					// moves the anchor.
					if (selection != null && selection.Exists && selection.EndSourcePoint == selection.AnchorSourcePoint && startLine == selection.AnchorLine && startOffset ==  selection.AnchorOffset)
						anchorPoint = new SourcePoint(startLine, startOffset);
				}
				if (needsOptimizeSelection)
					view.BeginViewChange("Insert text");
				range = _TextBuffer.SetText(startLine, startOffset, endLine, endOffset, coolText);
				if (needsOptimizeSelection) {
					view.Caret.MoveTo(activePointHolder.ToSourcePoint());
					view.EndViewChange();
				}
				if (!anchorPoint.IsEmpty) {
					// SetText() will delete a selection, but leave the anchor in its same place.
					// This must fix the resulting selection by moving the anchor to just after the inserted text.
					TextViewSelection selection = view.Selection;
					if (selection != null && selection.Exists && selection.AnchorSourcePoint != anchorPoint)
						view.Selection.Set(anchorPoint, selection.ActiveSourcePoint);
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			// Statistics are recorded on every call, even when the edit failed and the range is
			// empty.
			int linesAdded = 0;
			int charsAdded = 0;
			if (coolText != string.Empty) {
				linesAdded += DocumentStatistics.LineCount(coolText);
				charsAdded += coolText.Length;
			}
			DocumentStatistics.TextSet(this, linesAdded, charsAdded, startLine, startOffset, endLine, endOffset, range);
			return range;
		}
		public SourceRange SetText(SourcePoint start, SourcePoint end, string text) {
			return SetText(start.Line, start.Offset, end.Line, end.Offset, text);
		}
		public SourceRange SetText(SourceRange range, string text) {
			return SetText(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, text);
		}
		/// <summary> Batch replace many text locations </summary>
		public void SetText(SourceRangeCollection ranges, string text) {
			if (ranges == null || text == null)
				return;
			SetText(ranges.ToArray(), text);
		}
		/// <summary> Batch replace many text locations </summary>
		public void SetText(SourceRange[] ranges, string text) {
			// The caller's array is cloned and not reordered. A null text returns early, while an
			// empty string deletes every range.
			if (ranges == null || text == null)
				return;
			// The text replacement should occur from the
			// end of the document to the beginning to
			// ensure source ranges remain valid for
			// each replacement - not necessary for
			// insertion-only edits
			SourceRange[] sortedRanges = (SourceRange[])ranges.Clone();
			Array.Sort(sortedRanges, new ReverseSourceRangeSorter());
			for (int i = 0, len = sortedRanges.Length; i < len; i++) {
				SourceRange range = sortedRanges[i];
				DeleteText(range);
				InsertText(range.Start, text);
			}
		}
		/// <summary>
		/// The Fast methods call VsTextLines.ReplaceLines directly. They skip whitespace padding,
		/// caret tracking and statistics and return the changed span converted to 1-based, or
		/// SourceRange.Empty after a warning when the call fails.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceRange FastInsertText(int line, int offset, string text) {
			return FastSetText(line, offset, line, offset, text);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceRange FastDeleteText(int startLine, int startOffset, int endLine, int endOffset) {
			return FastSetText(startLine, startOffset, endLine, endOffset, string.Empty);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceRange FastSetText(int startLine, int startOffset, int endLine, int endOffset, string text) {
			int lineZero = startLine - 1;
			int offsetZero = startOffset - 1;
			int endLineZero = endLine - 1;
			int endOffsetZero = endOffset - 1;
			TextSpan[] changedSpan = new TextSpan[1];
			// The text is copied to COM task memory for the call, and that memory is freed in
			// finally whatever the HRESULT is.
			IntPtr ptr = Marshal.StringToCoTaskMemUni(text);
			try {
				int hRetVal = VsTextLines.ReplaceLines(lineZero, offsetZero, endLineZero, endOffsetZero, ptr, text.Length, changedSpan);
				if (HResult.Failed(hRetVal)) {
					Log.SendWarningWithStackTrace("{0}: Problem calling TextDocument.FastSetText - could not set text at coordinates: {1}:{2} to {3}:{4}", DevExpress.CodeRush.Diagnostics.Documents.Log.GetExecutingPlugIn(), startLine, startOffset, endLine, endOffset);
					return SourceRange.Empty;
				}
			}
			finally {
				Marshal.FreeCoTaskMem(ptr);
			}
			TextSpan span = changedSpan[0];
			return new SourceRange(span.iStartLine + 1, span.iStartIndex + 1, span.iEndLine + 1, span.iEndIndex + 1);
		}
		/// <summary>
		/// Deletes one line together with the line break next to it.
		/// </summary>
		public void DeleteLine(int lineNumber) {
			DeleteLines(lineNumber, 1);
		}
		public void DeleteLines(int startLine, int count) {
			if (count < 1) {
				Log.SendWarningWithStackTrace("TextDocument.DeleteLines(): 'count' is less than zero (count={0}).", count);
				return;
			}
			if (startLine > LineCount) {
				Log.SendWarningWithStackTrace("TextDocument.DeleteLines(): 'startLine' is greater than LineCount (startLine={0}, LineCount={1}).", startLine, LineCount);
				return;
			}
			int startingLine, startingOffset, endingLine, endingOffset;
			if (startLine == 1) {
				startingLine = startLine;
				startingOffset = 1;
				endingLine = startingLine + count;
				if (endingLine <= LineCount) 
					endingOffset = 1;
				else {
					endingLine = this.LineCount;
					endingOffset = GetLineLength(endingLine) + 1;
				}
			}
			else {
				startingLine = startLine - 1;
				startingOffset = GetLineLength(startingLine) + 1;
				endingLine = startingLine + count;
				if (endingLine > this.LineCount)
					endingLine = LineCount;
				endingOffset = GetLineLength(endingLine) + 1;
			}
			DeleteText(startingLine, startingOffset, endingLine, endingOffset);
		}
		/// <summary>
		/// Reads count lines one by one from startLine; the range is not checked here.
		/// </summary>
		public string[] GetLines(int startLine, int count) {
			List<string> lines = new List<string>(count);
			for (int i = 0; i < count; i++)
				lines.Add(_TextBuffer.GetLine(startLine + i));
			return lines.ToArray();
		}
		/// <summary>
		/// The lines are joined with CRLF and inserted at column 1 of the given line.
		/// </summary>
		public SourceRange InsertLines(int lineNumber, string[] lines) {
			string text = DevExpress.CodeRush.Core.CodeRush.StrUtil.JoinLines(lines, LineTerminator.CarriageReturnLineFeed, true);
			return InsertText(lineNumber, 1, text);
		}
		/// <summary>
		/// Converts a 1-based stream position to a 1-based line and offset by passing position-1 to
		/// VS and adding 1 to both results.
		/// </summary>
		public void GetLineCoordinate(int position, out int line, out int offset) {
			VsTextBuffer.GetLineIndexOfPosition(position - 1, out line, out offset);
			line = line + 1;
			offset = offset + 1;
		}
		public SourcePoint GetLineCoordinate(int position) {
			int line, offset;
			GetLineCoordinate(position, out line, out offset);
			return new SourcePoint(line, offset);
		}
		/// <summary>
		/// The end point is the position length characters after the start.
		/// </summary>
		public void GetLineCoordinates(int position, int length, out int startLine, out int startOffset, out int endLine, out int endOffset) {
			GetLineCoordinate(position, out startLine, out startOffset);
			GetLineCoordinate(position + length, out endLine, out endOffset);
		}
		public void GetLineCoordinates(int position, int length, out SourcePoint startPoint, out SourcePoint endPoint) {
			startPoint = GetLineCoordinate(position);
			endPoint = GetLineCoordinate(position + length);
		}
		public SourceRange GetLineCoordinates(int position, int length) {
			int startLine, startOffset, endLine, endOffset;
			GetLineCoordinates(position, length, out startLine, out startOffset, out endLine, out endOffset);
			return new SourceRange(startLine, startOffset, endLine, endOffset);
		}
		/// <summary>
		/// Clamps the point first and returns a 1-based stream position; the HRESULT is not
		/// checked.
		/// </summary>
		public int GetStreamCoordinate(int line, int offset) {
			AdjustBufferCoordinates(ref line, ref offset, "TextDocument.GetStreamCoordinate");
			int position;
			VsTextBuffer.GetPositionOfLineIndex(line - 1, offset - 1, out position);
			position++;
			return position;
		}
		public int GetStreamCoordinate(SourcePoint point) {
			return GetStreamCoordinate(point.Line, point.Offset);
		}
		/// <summary>
		/// Returns the number of characters between the clamped ends and gives the 1-based start
		/// position through position. For example, 0-based positions 10 and 25 give position 11 and
		/// length 15. A failed lookup sets position to -1 and returns -1.
		/// </summary>
		public int GetStreamCoordinates(int startLine, int startOffset, int endLine, int endOffset, out int position) {
			AdjustBufferCoordinates(ref startLine, ref startOffset, ref endLine, ref endOffset, "TextDocument.GetStreamCoordinates");
			
			if (HResult.Failed(VsTextBuffer.GetPositionOfLineIndex(startLine - 1, startOffset - 1, out position))) {
				position = -1;
				return -1;
			}
			int endPosition;
			if (HResult.Failed(VsTextBuffer.GetPositionOfLineIndex(endLine - 1, endOffset - 1, out endPosition))) {
				position = -1;
				return -1;
			}
			position = position + 1;
			endPosition++;
			return endPosition - position;
		}
		public int GetStreamCoordinates(SourcePoint startPoint, SourcePoint endPoint, out int position) {
			return GetStreamCoordinates(startPoint.Line, startPoint.Offset, endPoint.Line, endPoint.Offset, out position);
		}
		public int GetStreamCoordinates(SourceRange range, out int position) {
			return GetStreamCoordinates(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, out position);
		}
		/// <summary>
		/// Converts spaces to tabs between the given offsets and rewrites the whole affected lines
		/// in one SetText. The selection is bound to the code first, because a multi-line
		/// replacement would clear it, and its start is marked as not pushable. Bindings are
		/// removed in finally.
		/// </summary>
		public void Tabify(int startLine, int startOffset, int endLine, int endOffset) {
			AdjustBufferCoordinates(ref startLine, ref startOffset, ref endLine, ref endOffset, "TextDocument.Tabify");
			string[] lines = GetLines(startLine, endLine - startLine + 1);
			int len = lines.Length;
			if (len == 0)
				return;
			CodeRush.StrUtil.TabifyLines(lines, TabSize, startOffset - 1, endOffset - 1);
			SourceRange originalSelection = ActiveViewSelection.Range; // Multiline replacements kill the selection...
			originalSelection.BindToCode(this);
			SourcePoint selectionStart = originalSelection.Start; // shares the binding of the selection's start
			selectionStart.IsAnchorPushable = false; // Special case where it should not get moved...
			try {
				SetText(startLine, 1, endLine, GetLineLength(endLine) + 1, CodeRush.StrUtil.JoinLines(lines));
				ActiveViewSelection.Set(originalSelection);
			}
			finally {
				originalSelection.RemoveAllBindings();
			}
		}
		public void Tabify(SourcePoint start, SourcePoint end) {
			Tabify(start.Line, start.Offset, end.Line, end.Offset);
		}
		public void Tabify(SourceRange range) {
			Tabify(range.Start, range.End);
		}
		/// <summary>
		/// TabifyLine(line) covers the line from offset 1 to its last character; the start offset
		/// overload covers from that offset to the end.
		/// </summary>
		public void TabifyLine(int line) {
			TabifyLine(line, 1, GetLineLength(line));
		}
		public void TabifyLine(int line, int startOffset) {
			TabifyLine(line, startOffset, GetLineLength(line) - startOffset + 1);
		}
		public void TabifyLine(int line, int startOffset, int length) {
			Tabify(line, startOffset, line, startOffset + length);
		}
		/// <summary>
		/// Same as Tabify but converts tabs to spaces and does not save or restore the selection.
		/// </summary>
		public void Untabify(int startLine, int startOffset, int endLine, int endOffset) {
			AdjustBufferCoordinates(ref startLine, ref startOffset, ref endLine, ref endOffset, "TextDocument.Untabify");
			string[] lines = GetLines(startLine, endLine - startLine + 1);
			int len = lines.Length;
			if (len == 0)
				return;
			CodeRush.StrUtil.UntabifyLines(lines, TabSize, startOffset - 1, endOffset - 1);
			SetText(startLine, 1, endLine, GetLineLength(endLine) + 1, CodeRush.StrUtil.JoinLines(lines));
		}
		public void Untabify(SourcePoint start, SourcePoint end) {
			Untabify(start.Line, start.Offset, end.Line, end.Offset);
		}
		public void Untabify(SourceRange range) {
			Untabify(range.Start, range.End);
		}
		/// <summary>
		/// UntabifyLine(line) covers the line from offset 1 to its last character; the start offset
		/// overload covers from that offset to the end.
		/// </summary>
		public void UntabifyLine(int line) {
			UntabifyLine(line, 1, GetLineLength(line));
		}
		public void UntabifyLine(int line, int startOffset) {
			UntabifyLine(line, startOffset, GetLineLength(line) - startOffset + 1);
		}
		public void UntabifyLine(int line, int startOffset, int length) {
			Untabify(line, startOffset, line, startOffset + length);
		}
		/// <summary>
		/// The name "$ZenmeRix$" is the default slot, and storing to it replaces any existing point.
		/// Any other name that already exists is rejected with a warning and not overwritten.
		/// </summary>
		public void StoreInsertionPoint(string name, int line, int offset, InsertionPointOptions options) {
			// Either Pushable or MultipleExpansion makes the point pushable, and only Anchorable
			// makes it anchorable.
			if (_InsertionPoints == null)
				_InsertionPoints = DictionaryFactory.CreateAdaptiveHash();
			if (name == "$ZenmeRix$") {
				if (_InsertionPoints.ContainsKey(name))
					_InsertionPoints.Remove(name);
			}
			else if (_InsertionPoints.ContainsKey(name)) {
				Log.SendWarning("Could not add insertion point with name, \"{0}\", because one already exists.", name);
				return;
			}
			EditPoint point = CodeRush.EditPoints.New(this, line, offset, true, name);
			point.IsPushable = (options & (InsertionPointOptions.Pushable | InsertionPointOptions.MultipleExpansion)) != 0;
			point.IsAnchorable = (options & InsertionPointOptions.Anchorable) == InsertionPointOptions.Anchorable;
			_InsertionPoints.Add(name, point);
		}
		public void StoreInsertionPoint(string name, int line, int offset) {
			StoreInsertionPoint(name, line, offset, InsertionPointOptions.None);
		}
		/// <summary>
		/// Moves the global caret to the tracked position; a missing name only logs a warning. With
		/// removePoint the edit point is then disposed.
		/// </summary>
		public void GotoInsertionPoint(string name, bool removePoint) {
			if (_InsertionPoints == null || !_InsertionPoints.ContainsKey(name)) {
				Log.SendWarning("Could not find insertion point with name, \"{0}\". Unable to go to this position.", name);
				return;
			}
			EditPoint point = (EditPoint)_InsertionPoints[name];
			CodeRush.Caret.MoveTo(point.ToSourcePoint());
			if (removePoint)
				RemoveInsertionPoint(name);
		}
		public void GotoInsertionPoint(string name) {
			GotoInsertionPoint(name, false);
		}
		public void GotoInsertionPoint() {
			GotoInsertionPoint("$ZenmeRix$", false);
		}
		public void StoreInsertionPoint(string name, SourcePoint point, InsertionPointOptions options) {
			StoreInsertionPoint(name, point.Line, point.Offset, options);
		}
		public void StoreInsertionPoint(string name, SourcePoint point) {
			StoreInsertionPoint(name, point.Line, point.Offset);
		}
		/// <summary>
		/// Stores to the "$ZenmeRix$" slot, which always replaces the existing point.
		/// </summary>
		public void StoreInsertionPoint(SourcePoint point) {
			StoreInsertionPoint("$ZenmeRix$", point.Line, point.Offset);
		}
		/// <summary>
		/// Disposes the edit point before removing its name; a missing name only logs a warning.
		/// </summary>
		public void RemoveInsertionPoint(string name) {
			if (_InsertionPoints == null || !_InsertionPoints.ContainsKey(name)) {
				Log.SendWarning("Could not find insertion point with the name, \"{0}\"", name);
				return;
			}
			EditPoint point = (EditPoint)_InsertionPoints[name];
			point.Dispose();
			_InsertionPoints.Remove(name);
		}
		public bool ContainsInsertionPoint(string name) {
			return _InsertionPoints != null && _InsertionPoints.ContainsKey(name);
		}
		/// <summary>
		/// A missing name logs a warning and gives SourcePoint.Empty.
		/// </summary>
		public SourcePoint GetInsertionPoint(string name) {
			if (_InsertionPoints == null || !_InsertionPoints.ContainsKey(name)) {
				Log.SendWarning("Could not find insertion point with the name, \"{0}\"", name);
				return SourcePoint.Empty;
			}
			EditPoint point = (EditPoint)_InsertionPoints[name];
			return point.ToSourcePoint();
		}
		public SourcePoint GetInsertionPoint() {
			return GetInsertionPoint("$ZenmeRix$");
		}
		/// <summary>
		/// Disposes every insertion point but keeps the table, so new points can be stored right
		/// away.
		/// </summary>
		public void ClearInsertionPoints() {
			if (_InsertionPoints == null)
				return;
			foreach (EditPoint point in _InsertionPoints.Values)
				point.Dispose();
			_InsertionPoints.Clear();
		}
		/// <summary>
		/// Returns one path per child project item, in the same order: the item's first file name,
		/// or an empty string when it has no files. Both COM collections are 1-based, hence i + 1
		/// and FileNames[1].
		/// </summary>
		public string[] GetChildFilePaths() {
			EnvDTE.ProjectItem projectItem = ProjectItem;
			if (projectItem == null)
				return new string[0];
			EnvDTE.ProjectItems projectItems = projectItem.ProjectItems;
			if (projectItems == null)
				return new string[0];
			int count = projectItems.Count;
			string[] paths = new string[count];
			for (int i = 0; i < count; i++) {
				EnvDTE.ProjectItem item = projectItems.Item(i + 1);
				short fileCount = item.FileCount;
				if (fileCount <= 0)
					paths[i] = string.Empty;
				else
					paths[i] = item.FileNames[1];
			}
			return paths;
		}
		/// <summary>
		/// Advises the buffer's data events connection point when it is built and unadvises it on
		/// Dispose. Only load completion is passed on, with fReload == 1 marking a reload from
		/// disk.
		/// </summary>
		class TextBufferDataEventsSink : DisposableObject, IVsTextBufferDataEvents {
			TextDocument m_TextDoument;
			IComConnectionPoint m_TextBufferDataEventsPoint;
			public TextBufferDataEventsSink(TextDocument textDoument) {
				m_TextDoument = textDoument;
				m_TextBufferDataEventsPoint = ComUtilities.GetConnectionPoint<IVsTextBufferDataEvents>(m_TextDoument.VsTextBuffer);
				if (m_TextBufferDataEventsPoint != null)
					m_TextBufferDataEventsPoint.Advise(this);
			}
			protected override void Dispose(bool disposing) {
				if (disposing) {
					if (m_TextBufferDataEventsPoint != null) {
						m_TextBufferDataEventsPoint.Unadvise();
						m_TextBufferDataEventsPoint = null;
					}
				}
			}
			#region IVsTextBufferDataEvents Members
			void IVsTextBufferDataEvents.OnFileChanged(uint grfChange, uint dwFileAttrs) {
			}
			int IVsTextBufferDataEvents.OnLoadCompleted(int fReload) {
				m_TextDoument.LoadCompleted(fReload == 1);
				return VSConstants.S_OK;
			}
			#endregion
		}
		/// <summary>
		/// Advises the buffer's line events when it is built and unadvises them on Dispose. Only
		/// the first TextLineChange of each notification is passed to the document; attribute
		/// changes are ignored.
		/// </summary>
		class TextLinesEventsSink : DisposableObject, IVsTextLinesEvents {
			TextDocument m_TextDoument;
			IComConnectionPoint m_TextLinesEventsPoint;
			public TextLinesEventsSink(TextDocument textDoument) {
				m_TextDoument = textDoument;
				m_TextLinesEventsPoint = ComUtilities.GetConnectionPoint<IVsTextLinesEvents>(m_TextDoument.VsTextBuffer);
				if (m_TextLinesEventsPoint != null)
					m_TextLinesEventsPoint.Advise(this);
			}
			protected override void Dispose(bool disposing) {
				if (disposing) {
					if (m_TextLinesEventsPoint != null) {
						m_TextLinesEventsPoint.Unadvise();
						m_TextLinesEventsPoint = null;
					}
				}
			}
			#region IVsTextLinesEvents Members
			void IVsTextLinesEvents.OnChangeLineAttributes(int iFirstLine, int iLastLine) {
			}
			void IVsTextLinesEvents.OnChangeLineText(TextLineChange[] pTextLineChange, int fLast) {
				m_TextDoument.ChangeLineText(pTextLineChange[0], fLast == 1);
			}
			#endregion
		}
		/// <summary>
		/// Connects only when VisualStudioVersion.VS2008 or earlier is running; on later versions
		/// the connection point stays null, so Advise and Unadvise are never called. The first
		/// changed span is passed to PreliminaryChangesCommitted.
		/// </summary>
		class PreliminaryTextChangeCommitEventsSink : DisposableObject, IVsPreliminaryTextChangeCommitEvents, IVsFinalTextChangeCommitEvents {
			TextDocument m_TextDoument;
			IComConnectionPoint m_PrelminaryTextChangeCommitEventsPoint;
			public PreliminaryTextChangeCommitEventsSink(TextDocument textDoument) {
				m_TextDoument = textDoument;
				if (DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2008))
					m_PrelminaryTextChangeCommitEventsPoint = ComUtilities.GetConnectionPoint<IVsPreliminaryTextChangeCommitEvents>(m_TextDoument.VsTextBuffer);
				if (m_PrelminaryTextChangeCommitEventsPoint != null)
					m_PrelminaryTextChangeCommitEventsPoint.Advise(this);
			}
			protected override void Dispose(bool disposing) {
				if (disposing) {
					if (m_PrelminaryTextChangeCommitEventsPoint != null) {
						m_PrelminaryTextChangeCommitEventsPoint.Unadvise();
						m_PrelminaryTextChangeCommitEventsPoint = null;
					}
				}
			}
			#region IVsPreliminaryTextChangeCommitEvents Members
			public void OnChangesCommitted(uint dwGestureFlags, TextSpan[] ptsChanged) {
				m_TextDoument.PreliminaryChangesCommitted((ChangeCommitGestureFlags)dwGestureFlags, ptsChanged[0]);
			}
			#endregion
		}
		/// <summary>
		/// Same version rule as the preliminary sink; on later versions no final commit events
		/// arrive, so _HasUncommittedTextChanges is never cleared through this path.
		/// </summary>
		class FinalTextChangeCommitEventsSink : DisposableObject, IVsFinalTextChangeCommitEvents {
			TextDocument m_TextDoument;
			IComConnectionPoint m_FinalTextChangeCommitEventsPoint;
			public FinalTextChangeCommitEventsSink(TextDocument textDoument) {
				m_TextDoument = textDoument;
				if (DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2008))
					m_FinalTextChangeCommitEventsPoint = ComUtilities.GetConnectionPoint<IVsFinalTextChangeCommitEvents>(m_TextDoument.VsTextBuffer);
				if (m_FinalTextChangeCommitEventsPoint != null)
					m_FinalTextChangeCommitEventsPoint.Advise(this);
			}
			protected override void Dispose(bool disposing) {
				if (disposing) {
					if (m_FinalTextChangeCommitEventsPoint != null) {
						m_FinalTextChangeCommitEventsPoint.Unadvise();
						m_FinalTextChangeCommitEventsPoint = null;
					}
				}
			}
			#region IVsFinalTextChangeCommitEvents Members
			public void OnChangesCommitted(uint dwGestureFlags, TextSpan[] ptsChanged) {
				m_TextDoument.FinalChangesCommitted((ChangeCommitGestureFlags)dwGestureFlags, ptsChanged[0]);
			}
			#endregion
		}
		/// <summary>
		/// Marks uncommitted changes and records the change in History; a replacement is stored as
		/// its deletion followed by its insertion. Code issues for the document are then
		/// invalidated and TextChanged is raised.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void HandleTextChange(TextChangedEventArgs ea) {
			_HasUncommittedTextChanges = true;
			switch (ea.ChangeType) {
				case TextChangeType.Insertion:
					History.Insert(ea.Insertion);
					break;
				case TextChangeType.Deletion:
					History.Delete(ea.Deletion);
					break;
				case TextChangeType.Replacement:
					History.Delete(ea.Deletion);
					History.Insert(ea.Insertion);
					break;
			}
			CodeRush.Issues.InvalidateCodeIssuesForRange(this);
			EventNexus.OnTextChanged(ea);
		}
		/// <summary>
		/// True for HTML or XML documents or when the VS settings report breaking formatting;
		/// Format protects edit points only in these cases.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CanRestoreEditPoints {
			get {
				return CodeRush.Language.IsHtmlOrXmlLanguage(this.Language) || CodeRush.VSSettings.HasBreakingFormatting;
			}
		}
		/// <summary>
		/// True only for HTML or XML documents on VS2010 or later.
		/// </summary>
		public bool NeedToManageEditPoints {
			get {
				return CodeRush.Language.IsHtmlOrXmlLanguage(this.Language) && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearHistory() {
			History.Clear();
		}
		/// <summary>
		/// Created on first access, so ClearHistory and HandleTextChange never see a null history.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DevExpress.CodeRush.StructuralParser.DocumentHistory History {
			get { 
				if (_History == null)
					_History = new DocumentHistory();
				return _History; 
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DevExpress.CodeRush.StructuralParser.DocumentHistorySlice CurrentHistorySlice {
			get { 
				return History.Current; 
			}
		}
		/// <summary>
		/// Compares the full name's ending by case, so ".XAML" does not match.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsXamlDocument {
			get {
				if (string.IsNullOrEmpty(FullName))
					return false;
				return FullName.EndsWith(".xaml");
			}
		}
		/// <summary>
		/// Uses the non-throwing view list and returns the first active view of this document, or
		/// null.
		/// </summary>
		public TextView ActiveView {
			get {
				TextView[] views = GetTextViews(false);
				if (views.Length == 0)
					return null;
				for (int i = 0; i < views.Length; i++) {
					TextView view = views[i];
					if (view != null && view.IsActive)
						return view;
				}
				return null;
			}
		}
		public TextViewSelection ActiveViewSelection {
			get {
				TextView activeView = ActiveView;
				if (activeView == null)
					return null;
				return activeView.Selection;
			}
		}
		/// <summary>
		/// Returns the first non-null view that is not active, or null.
		/// </summary>
		public TextView InactiveView {
			get {
				TextView[] views = GetTextViews(false);
				if (views.Length == 0)
					return null;
				for (int i = 0; i < views.Length; i++) {
					TextView view = views[i];
					if (view != null && !view.IsActive)
						return view;
				}
				return null;
			}
		}
		/// <summary>
		/// Aliases, CompilerDirectives, NamespaceReferences, IncludeDirectives, Regions and Strings
		/// all read FileNode, which may parse, and return null when the file node lacks the
		/// matching interface.
		/// </summary>
		public NameValueCollection Aliases {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is IAliasList))
					return null;
				IAliasList list = (IAliasList)file;
				return list.AliasList;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ClearFieldsOnExpanding {
			get { return _ClearFieldsOnExpanding; }
			set { _ClearFieldsOnExpanding = value; }
		}
		public CompilerDirectiveCollection CompilerDirectives {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is ICompilerDirectives))
					return null;
				ICompilerDirectives list = (ICompilerDirectives)file;
				return list.CompilerDirectives;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public CompilerDirective CompilerDirectiveRootNode {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is ICompilerDirectives))
					return null;
				ICompilerDirectives list = (ICompilerDirectives)file;
				return list.CompilerDirectiveRootNode;
			}
		}
		public TextPoint EndPoint {
			get {
				if (_TextDocumentObject == null)
					throw new ObjectDisposedException("TextDocumentObject");
				return _TextDocumentObject.EndPoint;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool FieldIsActive {
			get { return _LastActiveField != null; }
		}
		/// <summary>
		/// Parses first when needed, unless analysis is in progress, and then returns the cached
		/// tree.
		/// </summary>
		public LanguageElement FileNode {
			get {
				ParseIfNeeded();
				return this.SourceModelCache.FileNode;
			}
		}
		/// <summary>The language extension of the document's file type, or null.</summary>
		public LanguageExtensionBase LanguageExtension {
			// Null when the document has no full name; otherwise the language extension is looked
			// up by the file's extension.
			get {
				string fullName = FullName;
				if (string.IsNullOrEmpty(fullName))
					return null;
				return CodeRush.Language.GetLanguageExtensionFromFileExt(System.IO.Path.GetExtension(fullName));
			}
		}
		/// <summary>
		/// Never starts a parse; returns whatever tree the cache holds.
		/// </summary>
		public LanguageElement FileNodeWithoutParse{
			get {
				if (this.SourceModelCache == null)
					return null;
				return this.SourceModelCache.FileNode;
			}
		}
		/// <summary>
		/// FirstView and LastView use the throwing GetTextViews, so they raise
		/// ObjectDisposedException after Dispose instead of returning null.
		/// </summary>
		public TextView FirstView {
			get {
				TextView[] views = GetTextViews();
				if (views == null || views.Length == 0)
					return null;
				return views[0];
			}
		}
		public bool HasBuffer { get { return _TextBufferObject != null; } }
		[Obsolete("Don't use")]
		public bool HasUncommittedTextChanges {
			get { return _HasUncommittedTextChanges; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TextField LastActiveField {
			get { return _LastActiveField; }
			set { _LastActiveField = value; }
		}
		public TextView LastView {
			get {
				TextView[] views = GetTextViews();
				if (views == null || views.Length == 0)
					return null;
				return views[views.Length - 1];
			}
		}
		public int LineCount {
			get { return _TextBuffer.LineCount; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MixedNamespaceCollection Namespaces { 
			get { return _Namespaces; }
		}
		/// <summary>
		/// Looks up by file extension first and by language ID as a fallback; once found, the
		/// parser is cached for the document's lifetime.
		/// </summary>
		public ParserBase Parser {
			get {
				if (_Parser == null) {
					string fileExt = System.IO.Path.GetExtension(FullName);
					_Parser = CodeRush.Language.GetParserFromFileExt(fileExt);
				}
				if (_Parser == null)
					_Parser = CodeRush.Language.GetParserFromLanguageID(Language);
				return _Parser;
			}
		}
		public DocumentParseState ParseState {
			get { return _ParseState; }
			set {
				if (_ParseState == value)
					return;
				_ParseState = value;
			}
		}
		public SortedList NamespaceReferences {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is IUsingList))
					return null;
				IUsingList list = (IUsingList)file;
				return list.UsingList;
			}
		}
		public SortedList IncludeDirectives {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is IIncludeDirectiveList))
					return null;
				IIncludeDirectiveList list = (IIncludeDirectiveList)file;
				return list.IncludeDirectiveList;
			}
		}
		/// <summary>
		/// Creates the queue on demand; ApplyQueuedEdits sets it back to null afterwards.
		/// </summary>
		public LanguageElementCollection QueuedEdits {
			get {
				if (_QueuedEdits == null)
					_QueuedEdits = new LanguageElementCollection();
				return _QueuedEdits;
			}
		}
		public SourceRange Range {
			get { return _TextBuffer.Range; }
		}
		public RegionDirectiveCollection Regions {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is IRegions))
					return null;
				IRegions list = (IRegions)file;
				return list.Regions;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public RegionDirective RegionRootNode {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is IRegions))
					return null;
				IRegions list = (IRegions)file;
				return list.RegionRootNode;
			}
		}
		[Obsolete("Do not use -- deprecated")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TextSelection Selection {
			get {
				if (_TextDocumentObject == null)
					throw new ObjectDisposedException("TextDocumentObject");
				return new TextSelection(_TextDocumentObject.Selection);
			}
		}
		public int Size {
			get { return _TextBuffer.Size; }
		}
		/// <summary>
		/// Created on first access and disposed in Dispose.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceModelCache SourceModelCache {
			get {
				if (_SourceModelCache == null)
					_SourceModelCache = new SourceModelCache();
				return _SourceModelCache;
			}
		}
		public TextPoint StartPoint {
			get {
				if (_TextDocumentObject == null)
					throw new ObjectDisposedException("TextDocumentObject");
				return _TextDocumentObject.StartPoint;
			}
		}
		public TextStringCollection Strings {
			get {
				LanguageElement file = FileNode;
				if (file == null)
					return null;
				if (!(file is ITextStrings))
					return null;
				ITextStrings list = (ITextStrings)file;
				return list.TextStrings;
			}
		}
		public string Text {
			get { return _TextBuffer.Text; }
		}
		public bool AllowEditsWhileDebugging {
			get { return _TextBuffer.AllowEditsWhileDebugging; }
		}
		/// <summary>
		/// Reports 0 without creating the TextFields collection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int TextFieldCount {
			get { 
				if (_TextFields == null)
					return 0;
				return _TextFields.Count; 
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TextFields TextFields { 
			get { 
				if (_TextFields == null)
					_TextFields = new TextFields();
				return _TextFields; 
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TextFieldTarget TextFieldTarget { 
			get { return _TextFieldTarget; }
			set { _TextFieldTarget = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TextFieldTarget FinalTextFieldTarget { 
			get { return _FinalTextFieldTarget; }
			set { _FinalTextFieldTarget = value; }
		}
		public bool HasSplitView {
			get {
				TextView[] views = GetTextViews(false);
				return GetHasSplitView(views);
			}
		}
		public TextView PrimaryView {
			get {
				TextView[] views = GetTextViews(false);
				return GetPrimaryView(views);
			}
		}
		public TextView SecondaryView {
			get {
				TextView[] views = GetTextViews(false);
				if (views.Length == 0)
					return null;
				for (int i = 0; i < views.Length; i++) {
					TextView view = views[i];
					if (view != null && view.IsSecondaryView)
						return view;
				}
				return null;
			}
		}
		/// <summary>
		/// Without a split this is the primary view. With a split the code window is asked for its
		/// last active view, falling back to the primary view when there is no window, the call
		/// fails or it returns null.
		/// </summary>
		public TextView LastActiveView {
			get {
				TextView[] views = GetTextViews(false);
				if (!GetHasSplitView(views))
					return GetPrimaryView(views);
				TextView primaryView = GetPrimaryView(views);
				if (primaryView == null) {
					Log.SendErrorWithStackTrace("TextDocument.PrimaryView returned null even though TextDocument.HasSplitView returned true.");
					return null;
				}
				IVsCodeWindow window = primaryView.VsCodeWindow;
				if (window == null)
					return primaryView;
				IVsTextView lastActiveView;
				int result = window.GetLastActiveView(out lastActiveView);
				if (HResult.Failed(result)) {
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsCodeWindow.GetLastActiveView.", result);
					return primaryView;
				}
				if (lastActiveView == null)
					return primaryView;
				return DevExpress.CodeRush.Core.CodeRush.TextViews.FindTextView(lastActiveView);
			}
		}
		public static TextDocument Active {
			get { return CodeRush.Documents.ActiveTextDocument; }
		}
		/// <summary>
		/// BeginAnalysis and EndAnalysis keep a counter under _AnalysisSync; while it is above
		/// zero, ParseIfNeeded, and with it FileNode, skips parsing. EndAnalysis never lets the
		/// counter go below zero.
		/// </summary>
		public void BeginAnalysis() {
			lock (_AnalysisSync) {
				_AnalysisCounter++;
			}
		}
		public void EndAnalysis() {
			lock (_AnalysisSync) {
				_AnalysisCounter--;
				if (_AnalysisCounter < 0)
					_AnalysisCounter = 0;
			}
		}
		/// <summary>
		/// Both overloads hand out compound undo actions from the wrapped TextBuffer.
		/// </summary>
		public ICompoundAction NewCompoundAction(string description) {
			return _TextBuffer.NewCompoundAction(description);
		}
		public ICompoundAction NewCompoundAction(string description, bool saveSelection) {
			return _TextBuffer.NewCompoundAction(description, saveSelection);
		}
		/// <summary>
		/// A disposed document reports false. Otherwise, inside the ParseState check,
		/// _TextBuffer.IsModified decides; without a buffer the result is true when
		/// SynchronizationManager.InvokeRequired and otherwise !Saved. Any exception is logged and
		/// counts as modified.
		/// </summary>
		public bool HasChangesInMemory() {
			if (ParseState != DocumentParseState.InSyncFromFullParse || ParseState != DocumentParseState.InSyncFromIncrementalParse) {
				if (!IsDisposed) {
					try {
						if (_TextBuffer != null)
							return _TextBuffer.IsModified;
						else
							if (SynchronizationManager.InvokeRequired)
								return true;
							else
								return !Saved;
					}
					catch (Exception ex) {
						Log.SendException(ex);
						return true;
					}
				}
			}
			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool BufferAndFileSizesAreSame() {
			int bufferSize = _TextBuffer.Size;
			int fileSize = GetFileSize();
			return bufferSize == fileSize;
		}
		/// <summary>
		/// Any exception while reading the file info gives -1.
		/// </summary>
		int GetFileSize() {
			try {
				FileInfo info = new FileInfo(FullName);
				if (!info.Exists)
					return -1;
				return (int)info.Length;
			}
			catch {
				return -1;
			}
		}
		#region ITextBuffer Members
		/// <summary>
		/// These explicit members forward straight to the wrapped TextBuffer; for example,
		/// ITextBuffer.SetText skips the padding, caret handling and statistics of the public
		/// SetText.
		/// </summary>
		ITextBufferLock ITextBuffer.AddLock() {
			return _TextBuffer.AddLock();
		}
		int ITextBuffer.GetLineLength(int line) {
			return _TextBuffer.GetLineLength(line);
		}
		string ITextBuffer.GetLine(int line) {
			return _TextBuffer.GetLine(line);
		}
		string ITextBuffer.GetText(int startLine, int startOffset, int endLine, int endOffset) {
			return _TextBuffer.GetText(startLine, startOffset, endLine, endOffset);
		}
		string ITextBuffer.GetText(SourcePoint start, SourcePoint end) {
			return _TextBuffer.GetText(start, end);
		}
		string ITextBuffer.GetText(SourceRange range) {
			return _TextBuffer.GetText(range);
		}
		SourceRange ITextBuffer.SetText(int startLine, int startOffset, int endLine, int endOffset, string text) {
			return _TextBuffer.SetText(startLine, startOffset, endLine, endOffset, text);
		}
		SourceRange ITextBuffer.SetText(SourcePoint start, SourcePoint end, string text) {
			return _TextBuffer.SetText(start, end, text);
		}
		SourceRange ITextBuffer.SetText(SourceRange range, string text) {
			return _TextBuffer.SetText(range, text);
		}
		SourceRange ITextBuffer.SetText(string text) {
			return _TextBuffer.SetText(text);
		}
		FormatResult ITextBuffer.Format(SourceRange range) {
			return _TextBuffer.Format(range);
		}
		ICompoundAction ITextBuffer.NewCompoundAction(string description) {
			return _TextBuffer.NewCompoundAction(description);
		}
		ICompoundAction ITextBuffer.NewCompoundAction(string description, bool saveSelection) {
			return _TextBuffer.NewCompoundAction(description, saveSelection);
		}
		ITextEditPoint ITextBuffer.NewEditPoint(int line, int offset) {
			return _TextBuffer.NewEditPoint(line, offset);
		}
		IDocumentInfo ITextBuffer.GetDocumentInfo() {
			return _TextBuffer.GetDocumentInfo();
		}
		int ITextBuffer.Index {
			get { return _TextBuffer.Index; }
		}
		string ITextBuffer.FullName {
			get { return _TextBuffer.FullName; }
		}
		bool ITextBuffer.HasLanguageService {
			get { return _TextBuffer.HasLanguageService; }
		}
		Guid ITextBuffer.LanguageServiceId {
			get { return _TextBuffer.LanguageServiceId; }
		}
		bool ITextBuffer.IsChanging {
			get { return _TextBuffer.IsChanging; }
		}
		bool ITextBuffer.IsModified {
			get { return _TextBuffer.IsModified; }
		}
		bool ITextBuffer.IsReadOnly {
			get { return _TextBuffer.IsReadOnly; }
		}
		bool ITextBuffer.IsUserReadOnly {
			get { return _TextBuffer.IsUserReadOnly; }
		}
		int ITextBuffer.LineCount {
			get { return _TextBuffer.LineCount; }
		}
		SourceRange ITextBuffer.Range {
			get { return _TextBuffer.Range; }
		}
		int ITextBuffer.Size {
			get { return _TextBuffer.Size; }
		}
		string ITextBuffer.Text {
			get { return _TextBuffer.Text; }
		}
		int ITextBuffer.WindowCount {
			get { return _TextBuffer.WindowCount; }
		}
		ITextBufferUndoManager ITextBuffer.UndoManager {
			get { return _TextBuffer.UndoManager; }
		}
		/// <summary>
		/// Handlers are added to and removed from the wrapped buffer's Disposing event directly.
		/// </summary>
		event TextBufferDisposingEventHandler ITextBuffer.Disposing {
			add { _TextBuffer.Disposing += value; }
			remove { _TextBuffer.Disposing -= value; }
		}
		#endregion 
		#region IDocument Members
		/// <summary>
		/// A view that is not a TextView becomes null, so the lookup then behaves as if no view had
		/// been given.
		/// </summary>
		ICollapsibleRegion IDocument.GetCollapsibleRegion(RegionDirective region) {
			return GetCollapsibleRegion(region);
		}
		ICollapsibleRegion IDocument.GetCollapsibleRegion(SourceRange range) {
			return GetCollapsibleRegion(range);
		}
		ICollapsibleRegion IDocument.GetCollapsibleRegion(RegionDirective region, IDXCoreTextView textView) {
			return GetCollapsibleRegion(region, textView as TextView);
		}
		ICollapsibleRegion IDocument.GetCollapsibleRegion(SourceRange range, IDXCoreTextView textView) {
			return GetCollapsibleRegion(range, textView as TextView);
		}
		/// <summary>
		/// Both parse notifications are raised on EventNexus with the document's full name;
		/// OnAfterParse passes null for the argument after result.
		/// </summary>
		void IDocument.OnBeforeParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes) {
			EventNexus.OnBeforeParse(FullName, this, range, parent, nodeBefore, nodeAfter, invalidatedNodes);
		}
		void IDocument.OnAfterParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes, LanguageElement result, bool allChangesParsed) {
			EventNexus.OnAfterParse(FullName, this, range, parent, nodeBefore, nodeAfter, invalidatedNodes, result, null, allChangesParsed);
		}
		/// <summary>
		/// Parses the given context with postponed parsing turned off.
		/// </summary>
		LanguageElement IDocument.Parse(ParserContext context) {
			return CodeRush.Language.Parse(context, false);
		}
		IProjectElement IDocument.GetProjectElement() {
			return GetProjectElement();
		}
		IDXCoreTextView IDocument.ActiveView {
			get { return this.ActiveView; }
		}
		IDXCoreTextView IDocument.InactiveView {
			get { return this.InactiveView; }
		}
		IProjectElement IDocument.ProjectElement {
			get { return this.ProjectElement; }
		}
		#endregion
		#region Obsolete methods & properties:
		/// <summary>
		/// These obsolete members only forward to their replacements named in the attributes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextDocument.VsTextBuffer")]
		internal IVsTextBuffer BufferObject {
			get { return VsTextBuffer; }
		}
		[Obsolete("Use TextDocument.GetLineLength()")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int LengthOfLine(int line) {
			return GetLineLength(line);
		}
		[Obsolete("Use TextDocument.SetText")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceRange ReplaceLines(int startLine, int startOffset, int endLine, int endOffset, string text) {
			return SetText(startLine, startOffset, endLine, endOffset, text);
		}
		[Obsolete("Use TextDocument.InsertText")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceRange SetText(SourcePoint point, string text) {
			return SetText(new SourceRange(point, point), text);
		}
		/// <summary>
		/// These forward to the base Document's dispose state.
		/// </summary>
		bool IDocument.IsDisposed {
			get { return base.IsDisposed; }
		}
		bool IDocument.IsDisposing {
			get { return base.IsDisposing; }
		}
		#endregion Obsolete methods & properties.
	}
}
