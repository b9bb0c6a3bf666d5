/*
 * Wraps a Visual Studio editor text buffer behind the editor-neutral ITextBuffer interface. Every
 * query reads the buffer's current snapshot at call time, so results reflect the latest edit but
 * may differ between two calls. The constructor subscribes to the buffer's Changing and Changed
 * events. Each change is copied into a TextChangeInfo and re-raised as this object's event, then
 * passed on to CRTextDocumentServices.Instance. Undo calls go through a CRUndoManager that is
 * built lazily from the buffer adapter's OLE undo manager and then cached. Unregister reverses the
 * constructor's subscriptions.
 */
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.Platform.Collections;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Win32;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.VisualStudio.Text;
using References = Microsoft.CodeAnalysis.Text;
using ITextBuffer = DevExpress.CodeRush.TextEditor.ITextBuffer;
using ITextChange = DevExpress.CodeRush.TextEditor.ITextChange;
using ITrackingPoint = DevExpress.CodeRush.TextEditor.ITrackingPoint;
using ITrackingSpan = DevExpress.CodeRush.TextEditor.ITrackingSpan;
using ITextEdit = DevExpress.CodeRush.TextEditor.ITextEdit;
using ITextUndoTransaction = DevExpress.CodeRush.TextEditor.ITextUndoTransaction;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// Subscribes to the wrapped buffer in its constructor, so the buffer keeps this wrapper
	/// reachable until Unregister detaches the handlers.
	/// </summary>
	class CRTextBuffer : ITextBuffer {
		/// <summary>
		/// Key of the buffer property that Unregister removes from the wrapped buffer's property
		/// bag.
		/// </summary>
		public const string PropertyName = "CRTextBuffer";
		Microsoft.VisualStudio.Text.ITextBuffer textBuffer;
		/// <summary>
		/// Created on first access to Properties and reused afterwards.
		/// </summary>
		CRPropertyCollection properties;
		#region Construction
		public CRTextBuffer(Microsoft.VisualStudio.Text.ITextBuffer textBuffer) {
			this.textBuffer = textBuffer;
			textBuffer.Changed += ehTextBufferChanged;
			textBuffer.Changing += ehTextBufferChanging;
		}
		#endregion
		#region Event Handler
		/// <summary>
		/// Builds a list rather than a lazy sequence, so handlers can enumerate the changes more
		/// than once. Spans are start plus length: replacing "ab" at 10 with "xyz" gives old span
		/// (10,2) and new span (10,3).
		/// </summary>
		IEnumerable<ITextChange> GetTextBufferChanges(TextContentChangedEventArgs e) {
			List<ITextChange> changes = new List<ITextChange>();
			foreach(Microsoft.VisualStudio.Text.ITextChange change in e.Changes) {
				string oldText = change.OldText;
				TextSpan oldSpan = new TextSpan(change.OldPosition, change.OldLength);
				string newText = change.NewText;
				TextSpan newSpan = new TextSpan(change.NewPosition,change.NewLength);
				ITextChange textChange = new TextChangeInfo(oldText, oldSpan, newText, newSpan);
				changes.Add(textChange);
			}
			return changes;
		}
		/// <summary>
		/// Fires before the content changes, while the edit can still be cancelled.
		/// </summary>
		void ehTextBufferChanging(object sender, TextContentChangingEventArgs e) {
			OnTextBufferChanging(sender, e);
		}
		/// <summary>
		/// The tag given to CreateEdit comes back as e.EditTag, so listeners can tell which edit
		/// produced the change.
		/// </summary>
		void ehTextBufferChanged(object sender, TextContentChangedEventArgs e) {
			IEnumerable<ITextChange> textChanges =  GetTextBufferChanges(e);
			OnTextBufferChanged(e.EditTag, textChanges);
		}
		#endregion
		#region Event Emitters
		void OnTextBufferChanging(object sender, TextContentChangingEventArgs args) {
			// args.Cancel is passed as a delegate, so a handler of this event can cancel the
			// pending edit on the Visual Studio buffer.
			Changing?.Invoke(this, new TextBufferChangingEventArgs(args.EditTag,args.Canceled,args.Cancel));
		}
		void OnTextBufferChanged(object editTag, IEnumerable<ITextChange> changes) {
			TextBufferChangedEventArgs bufferChangedEventArgs = new TextBufferChangedEventArgs(editTag, changes);
			// Local subscribers are notified first; the document services call is skipped when
			// Instance is null.
			Changed?.Invoke(this, bufferChangedEventArgs);
			CRTextDocumentServices.Instance?.OnTextBufferChanged(this, bufferChangedEventArgs);
		}
		#endregion
		#region Helpers
		internal ITextSnapshotLine GetSnapshotLineFromLineNumber(int line) {
			// Returns null for a line outside the snapshot instead of letting the snapshot throw.
			if(line < 0 || line >= LineCount)
				return null;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line);
		}
		/// <summary>
		/// Treats its argument as an absolute character position, not a line number, and does no
		/// range check of its own.
		/// </summary>
		internal ITextSnapshotLine GetSnapshotLineFromPosition(int line) {
			return textBuffer.CurrentSnapshot.GetLineFromPosition(line);
		}
		#endregion
		#region ITextBuffer
		public event EventHandler<TextBufferChangingEventArgs> Changing;
		public event EventHandler<TextBufferChangedEventArgs> Changed;
		/// <summary>
		/// Both counts come from the snapshot at call time and change after any edit.
		/// </summary>
		public int LineCount { get { return textBuffer.CurrentSnapshot.LineCount; } }
		public int Length { get { return textBuffer.CurrentSnapshot.Length; } }
		public string GetText() {
			return textBuffer.CurrentSnapshot.GetText();
		}
		public string GetText(TextSpan textSpan) {
			// Converts the start/end of the TextSpan into a Visual Studio span over the same
			// range.
			Span span = Span.FromBounds(textSpan.Start, textSpan.End);
			return textBuffer.CurrentSnapshot.GetText(span);
		}
		public string GetText(int line) {
			// An out-of-range line yields an empty string; the text excludes the line break.
			if(line < 0 || line >= LineCount)
				return string.Empty;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).GetText();
		}
		public string GetTextIncludingLineBreak(int line) {
			if(line < 0 || line >= LineCount)
				return string.Empty;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).GetTextIncludingLineBreak();
		}
		/// <summary>
		/// Splits the line containing position at that point, both parts without the line break.
		/// With a line "abc def" starting at 20 and position 23, leftText is "abc" and rightText is
		/// " def".
		/// </summary>
		public void GetSurroundingText(int position, out string leftText, out string rightText) {
			SnapshotPoint point = new SnapshotPoint(textBuffer.CurrentSnapshot, position);
			ITextSnapshotLine line = textBuffer.CurrentSnapshot.GetLineFromPosition(point);
			SnapshotSpan leftSpan = new SnapshotSpan(line.Start, point);
			SnapshotSpan rightSpan = new SnapshotSpan(point, line.End);
			leftText = textBuffer.CurrentSnapshot.GetText(leftSpan.Span);
			rightText = textBuffer.CurrentSnapshot.GetText(rightSpan.Span);
		}
		public int GetLineLength(int line) {
			if(line < 0 || line >= LineCount)
				return 0;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).Length;
		}
		public int GetLineLengthIncludingLineBreak(int line) {
			if(line < 0 || line >= LineCount)
				return 0;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).LengthIncludingLineBreak;
		}
		public int GetLineStartPosition(int line) {
			if(line < 0 || line >= LineCount)
				return 0;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).Start.Position;
		}
		/// <summary>
		/// Counts leading whitespace, tabs included. "    foo" gives 7 - 3 = 4, and a line of three
		/// spaces gives 3.
		/// </summary>
		public int GetLineTextOffset(int line) {
			if(line < 0 || line >= LineCount)
				return 0;
			string lineText = textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).GetText();
			if(string.IsNullOrEmpty(lineText))
				return 0;
			string trimmedText = lineText.TrimStart();
			return lineText.Length - trimmedText.Length;
		}
		/// <summary>
		/// End position stops before the line break; the next method includes it.
		/// </summary>
		public int GetLineEndPosition(int line) {
			if(line < 0 || line >= LineCount)
				return 0;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).End.Position;
		}
		public int GetLineEndPositionIncludingLineBreak(int line) {
			if(line < 0 || line >= LineCount)
				return 0;
			return textBuffer.CurrentSnapshot.GetLineFromLineNumber(line).EndIncludingLineBreak.Position;
		}
		public int GetLineNumberContainingPosition(int position) {
			ITextSnapshotLine line = textBuffer.CurrentSnapshot.GetLineFromPosition(position);
			// -1 is returned only when the snapshot gives back no line.
			if(line == null)
				return -1;
			return line.LineNumber;
		}
		/// <summary>
		/// Both outputs start at -1 and stay -1 if no line is found or the lookup throws; the
		/// exception is logged and not rethrown. With a line starting at 20, position 25 gives
		/// character 5.
		/// </summary>
		public void GetLineAndCharacterFromPosition(int position, out int line, out int character) {
			line = -1;
			character = -1;
			try {
				ITextSnapshotLine lineNumber = null;
				lineNumber = textBuffer.CurrentSnapshot.GetLineFromPosition(position);
				if(lineNumber == null)
					return;
				line = lineNumber.LineNumber;
				character = position - lineNumber.Start.Position;
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Packs the two outputs of GetLineAndCharacterFromPosition into one value.
		/// </summary>
		public References.LinePosition GetLinePositionFromPosition(int position) {
			GetLineAndCharacterFromPosition(position, out int line, out int character);
			return new References.LinePosition(line, character);
		}
		/// <summary>
		/// A character past the line end is clamped to the end. With a line from 20 to 25,
		/// character 8 gives min(28, 25) = 25.
		/// </summary>
		public int GetPositionFromLineAndCharacter(int line, int virtualCharacter) {
			ITextSnapshotLine lineText = textBuffer.CurrentSnapshot.GetLineFromLineNumber(line);
			if(lineText == null)
				return -1;
			return Math.Min(lineText.Start.Position + virtualCharacter, lineText.End.Position);
		}
		public int GetPositionFromLineAndCharacter(int line, int virtualCharacter, out int virtualCharacters) {
			virtualCharacters = 0;
			ITextSnapshotLine lineText = textBuffer.CurrentSnapshot.GetLineFromLineNumber(line);
			if(lineText == null)
				return -1;
			virtualCharacters = Math.Max(0, lineText.Start.Position + virtualCharacter - lineText.End.Position);
			return Math.Min(lineText.Start.Position + virtualCharacter, lineText.End.Position);
		}
		public int GetPositionFromLinePosition(References.LinePosition linePosition) {
			return GetPositionFromLineAndCharacter(linePosition.Line, linePosition.Character);
		}
		public int GetPositionFromLinePosition(References.LinePosition linePosition, out int virtualCharacters) {
			return GetPositionFromLineAndCharacter(linePosition.Line, linePosition.Character, out virtualCharacters);
		}
		public void Insert(int position, string text) {
			Span spanToReplace = Span.FromBounds(position, position);
			textBuffer.Insert(position, text);
		}
		/// <summary>
		/// Removes the length characters before position. Position 10 with length 3 deletes the
		/// span [7,10).
		/// </summary>
		public void DeleteLeft(int position, int length) {
			Span span = Span.FromBounds(position - length, position);
			textBuffer.Delete(span);
		}
		/// <summary>
		/// Removes the length characters starting at position, the same range that Delete uses.
		/// </summary>
		public void DeleteRight(int position, int length) {
			Span span = Span.FromBounds(position, position + length);
			textBuffer.Delete(span);
		}
		public void Delete(int position, int length) {
			Span span = Span.FromBounds(position, position + length);
			textBuffer.Delete(span);
		}
		/// <summary>
		/// Positive tracking keeps the point after text inserted at its position, while negative
		/// tracking keeps it before. If the tracking point cannot be created, the edit point gets a
		/// null tracking point and no virtual space. GetPosition then maps it to 0.
		/// </summary>
		public IEditPoint CreateEditPointCore(int position, int virtualCharacters, bool useNegativeTracking = false) {
			PointTrackingMode trackingMode = PointTrackingMode.Positive;
			if(useNegativeTracking)
				trackingMode = PointTrackingMode.Negative;
			Microsoft.VisualStudio.Text.ITrackingPoint trackingPoint = null;
			try {
				trackingPoint = textBuffer.CurrentSnapshot.CreateTrackingPoint(position, trackingMode);
			} catch {
				return new CRTextBufferEditPoint(this, null, 0);
			}
			return new CRTextBufferEditPoint(this, trackingPoint, virtualCharacters);
		}
		public IEditPoint CreateEditPoint(int position, bool useNegativeTracking = false) {
			return CreateEditPointCore(position, 0, useNegativeTracking);
		}
		/// <summary>
		/// Virtual space past the line end is kept on the edit point, so a caret beyond the text is
		/// not collapsed to the line end.
		/// </summary>
		public IEditPoint CreateEditPoint(int line, int character, bool useNegativeTracking = false) {
			int position = GetPositionFromLineAndCharacter(line, character, out int virtualCharacters);
			return CreateEditPointCore(position, virtualCharacters, useNegativeTracking);
		}
		public IEditPoint CreateEditPoint(References.LinePosition linePosition, bool useNegativeTracking = false) {
			int position = GetPositionFromLinePosition(linePosition, out int virtualCharacters);
			return CreateEditPointCore(position, virtualCharacters, useNegativeTracking);
		}
		public ITrackingPoint CreateTrackingPoint(int position) {
			// A tracking point is an edit point with positive tracking and no virtual space.
			return CreateEditPoint(position);
		}
		public ITrackingSpan CreateTrackingSpan(References.TextSpan span, bool useNegativeStartTracking = true) {
			// EdgeInclusive lets text inserted at either edge grow the span. EdgePositive keeps
			// the start before insertions made at it. UndoRedo fidelity restores the earlier
			// extent after undo and redo.
			SpanTrackingMode spanTrackingMode = useNegativeStartTracking ? SpanTrackingMode.EdgeInclusive : SpanTrackingMode.EdgePositive;
			TrackingFidelityMode fidelityMode = TrackingFidelityMode.UndoRedo;
			Microsoft.VisualStudio.Text.ITrackingSpan visualStudioTrackingSpan = textBuffer.CurrentSnapshot.CreateTrackingSpan(span.ToSpan(), spanTrackingMode, fidelityMode);
			return new CRTrackingSpan(this, visualStudioTrackingSpan);
		}
		public int GetPosition(Microsoft.VisualStudio.Text.ITrackingPoint trackingPoint) {
			// A null point maps to 0, matching the edit point that CreateEditPointCore returns on
			// failure.
			if(trackingPoint == null)
				return 0;
			return trackingPoint.GetPosition(textBuffer.CurrentSnapshot);
		}
		public References.TextSpan GetSpan(Microsoft.VisualStudio.Text.ITrackingSpan trackingSpan) {
			// A null span maps to the empty default span at 0.
			if(trackingSpan == null)
				return new References.TextSpan();
			return trackingSpan.GetSpan(textBuffer.CurrentSnapshot).ToTextSpan();
		}
		ITextBufferUndoManager GetTextBufferUndoManager(Microsoft.VisualStudio.Text.ITextBuffer textBuffer) {
			// The editor stores its undo manager in the buffer's property bag keyed by the
			// interface type; null when none is registered.
			if(textBuffer.Properties.TryGetProperty(typeof(ITextBufferUndoManager), out ITextBufferUndoManager manager))
				return manager;
			return null;
		}
		/// <summary>
		/// Set only on success, so a failed lookup is tried again on the next undo call.
		/// </summary>
		CRUndoManager undoManager;
		CRUndoManager GetUndoManager() {
			if(undoManager != null)
				return undoManager;
			Microsoft.VisualStudio.OLE.Interop.IOleUndoManager vsUndoManager;
			int resultUndoManager = VSServices.Instance.GetTextBufferAdapter(textBuffer).GetUndoManager(out vsUndoManager);
			// A failing HRESULT returns null without caching, and every undo member then falls
			// back to a no-op, false, null or 0.
			if(HResult.Failed(resultUndoManager))
				return null;
			ITextBufferUndoManager manager = GetTextBufferUndoManager(textBuffer);
			undoManager = new CRUndoManager(vsUndoManager, manager);
			return undoManager;
		}
		public ITextUndoTransaction StartUndoTransaction(string description) {
			CRUndoManager manager = GetUndoManager();
			if(manager == null)
				return null;
			return manager.StartUndoTransaction(description);
		}
		public bool TryOpenParentUndo(string description, out IParentUndoUnit parentUnit) {
			parentUnit = null;
			CRUndoManager manager = GetUndoManager();
			if(manager == null)
				return false;
			return manager.Open(description, out parentUnit);
		}
		public IParentUndoUnit OpenParentUndo(string description) {
			IParentUndoUnit parent = null;
			CRUndoManager manager = GetUndoManager();
			if(manager == null || !manager.Open(description, out parent))
				return null;
			return parent;
		}
		public bool CloseParentUndo(IParentUndoUnit parentUnit) {
			CRUndoManager manager = GetUndoManager();
			if(manager == null)
				return false;
			return manager.Close(parentUnit);
		}
		public bool AddUndo(IUndoUnit unit) {
			CRUndoManager manager = GetUndoManager();
			if(manager == null)
				return false;
			return manager.Add(unit);
		}
		public void Undo() {
			CRUndoManager manager = GetUndoManager();
			manager?.Undo();
		}
		public void Redo() {
			CRUndoManager manager = GetUndoManager();
			manager?.Redo();
		}
		public int GetUndoUnitCount() {
			CRUndoManager manager = GetUndoManager();
			return manager == null ? 0 : manager.GetUndoUnitCount();
		}
		public string GetTopUndoDescription() {
			CRUndoManager manager = GetUndoManager();
			return manager == null ? null : manager.GetTopUndoDescription();
		}
		public string GetUndoDescription(int index) {
			CRUndoManager manager = GetUndoManager();
			return manager == null ? null : manager.GetUndoDescription(index);
		}
		/// <summary>
		/// Undo unit with no effect whose reverse is another marker with the same description. It
		/// keeps a labeled entry in the stack across undo and redo.
		/// </summary>
		class UndoMarker : UndoUnit {
			string description;
			public UndoMarker(string description) {
				this.description = description;
			}
			protected override string Description { get { return description; } }
			protected override void Execute() { }
			protected override UndoUnit ReverseUnit() {
				return new UndoMarker(description);
			}
		}
		public IUndoMarker AddUndoMarker(string description) {
			CRUndoManager manager = GetUndoManager();
			if(manager == null)
				return null;
			UndoMarker marker = new UndoMarker(description);
			// Goes through AddUndo, so a rejected marker returns null rather than a handle to a
			// unit that is not on the stack.
			if(!AddUndo(marker))
				return null;
			CRUndoMarker result = new CRUndoMarker(manager, marker);
			return result;
		}
		public void Rollback(IUndoUnit undoUnit) {
			CRUndoManager manager = GetUndoManager();
			if(manager == null)
				return;
			manager.Rollback(undoUnit);
		}
		public ITextEdit CreateEdit(object editTag) {
			// DefaultMinimalChange lets the editor reduce replacements to the characters that
			// actually differ. The edit has no version restriction and carries editTag into the
			// Changed event.
			Microsoft.VisualStudio.Text.ITextEdit edit = textBuffer.CreateEdit(EditOptions.DefaultMinimalChange, default(int?), editTag);
			return new CRTextEdit(edit);
		}
		public string GetTextLeft(int position, int length) {
			// Clamps at the buffer start. Position 3 with length 5 reads [0,3).
			if(position - length < 0)
				length = position;
			Microsoft.VisualStudio.Text.Span span = new Microsoft.VisualStudio.Text.Span(position - length, length);
			return textBuffer.CurrentSnapshot.GetText(span);
		}
		public string GetTextRight(int position, int length) {
			// Clamps at the buffer end. In a 100-character buffer, position 95 with length 10
			// reads 5 characters.
			if(position + length > textBuffer.CurrentSnapshot.Length)
				length = textBuffer.CurrentSnapshot.Length - position;
			Microsoft.VisualStudio.Text.Span span = new Microsoft.VisualStudio.Text.Span(position, length);
			return textBuffer.CurrentSnapshot.GetText(span);
		}
		/// <summary>
		/// Uses reflection to find the Visual Basic line-commit manager stored in the buffer
		/// properties under its type, and clears its non-public _dirtyState field. If the type,
		/// property or field is missing, or anything throws, the method silently does nothing.
		/// </summary>
		public void CleanDirty() {
			try {
				Type type = ReflectionUtils.GetType("Microsoft.CodeAnalysis.VisualBasic.EditorFeatures", "Microsoft.CodeAnalysis.Editor.VisualBasic.LineCommit.CommitBufferManager");
				if(type == null)
					return;
				if(!textBuffer.Properties.ContainsProperty(type))
					return;
				object manager = textBuffer.Properties.GetProperty(type);
				System.Reflection.FieldInfo field = manager?.GetType()?.GetField("_dirtyState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				field?.SetValue(manager, null);
			} catch {
			}
		}
		/// <summary>
		/// Uses reflection to call the same manager's non-public BeginSuppressingCommits and
		/// returns its IDisposable result. Returns null when any piece is missing or the call
		/// throws, so callers must accept null.
		/// </summary>
		public IDisposable BeginSuppressingCommits() {
			IDisposable suppressingCommits = null;
			try {
				Type type = ReflectionUtils.GetType("Microsoft.CodeAnalysis.VisualBasic.EditorFeatures", "Microsoft.CodeAnalysis.Editor.VisualBasic.LineCommit.CommitBufferManager");
				if(type == null)
					return null;
				if(!textBuffer.Properties.ContainsProperty(type))
					return null;
				object manager = textBuffer.Properties.GetProperty(type);
				var method = manager?.GetType()?.GetMethod("BeginSuppressingCommits", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				suppressingCommits = method?.Invoke(manager, new object[0]) as IDisposable;
			} catch {
			}
			return suppressingCommits;
		}
		public void Unregister() {
			textBuffer.Changed -= ehTextBufferChanged;
			textBuffer.Changing -= ehTextBufferChanging;
			// Clearing the events also drops outside subscribers, so this wrapper raises nothing
			// after Unregister even if it is still referenced.
			Changed = null;
			Changing = null;
			textBuffer.Properties.RemoveProperty(PropertyName);
		}
		#endregion
		#region VisualStudio
		/// <summary>
		/// True while the editor's undo history is in a state other than Idle, that is, during an
		/// undo or redo.
		/// </summary>
		public bool IsUndoActive {
			get {
				if(textBuffer == null)
					return false;
				ITextBufferUndoManager manager = GetTextBufferUndoManager(textBuffer);
				var history = manager?.TextBufferUndoHistory;
				return history != null && !history.State.Equals(Microsoft.VisualStudio.Text.Operations.TextUndoHistoryState.Idle);
			}
		}
		public Microsoft.VisualStudio.Text.ITextBuffer VisualStudioTextBuffer { get { return textBuffer; } }
		#endregion
		#region ITextBuffer Implementation
		/// <summary>
		/// The wrapper around the buffer's property bag is created on first access and reused
		/// afterwards.
		/// </summary>
		public IPropertyCollection Properties {
			get {
				if(properties == null)
					properties = new CRPropertyCollection(textBuffer.Properties);
				return properties;
			}
		}
		#endregion
	}
}
