using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using System.Collections;

namespace DevExpress.CodeRush.Core {
	/// <summary>Provides access to document coordinates.</summary>
	public class EditPointServices : Service {
		EditPointManager _Manager;
		TextCommitFlags _CommitFlags;
		SourceRange _Range;

		/// <summary>
		/// Handlers are attached after the manager exists, because they reach it indirectly through
		/// the documents' edit points. FinalizeService detaches the same five handlers before
		/// disposing the manager.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause) {
			_Manager = new EditPointManager();
			EventNexus.PreliminaryTextChangeCommit += ehPreliminaryTextChangeCommit;
			EventNexus.PostTextChanged += ehPostTextChanged;
			EventNexus.FinalTextChangeCommit += ehFinalTextChangeCommit;
			EventNexus.TextBufferChanging += ehTextBufferChanging;
			EventNexus.TextBufferChanged += ehTextBufferChanged;
		}

		protected internal override void FinalizeService(FinalizeCause cause) {
			EventNexus.PreliminaryTextChangeCommit -= ehPreliminaryTextChangeCommit;
			EventNexus.PostTextChanged -= ehPostTextChanged;
			EventNexus.FinalTextChangeCommit -= ehFinalTextChangeCommit;
			EventNexus.TextBufferChanging -= ehTextBufferChanging;
			EventNexus.TextBufferChanged -= ehTextBufferChanged;
			// Disposed only after all handlers are detached, so no text event can reach a disposed
			// manager.
			_Manager.Dispose();
			_Manager = null;
		}

		/// <summary>Returns the service's name.</summary>
		protected internal override string Name { get { return "EditPoints"; } }

		/// <summary>
		/// Ends the window opened by the preliminary commit. Clearing _Range to Empty is what
		/// switches the VB formatting corrections off again for ordinary typing, so this must run
		/// after every commit.
		/// </summary>
		void ehFinalTextChangeCommit(TextChangeCommitEventArgs e) {
			_CommitFlags = TextCommitFlags.None;
			_Range = SourceRange.Empty;
		}

		/// <summary>
		/// Keeps the flags and range of a commit in progress. While _Range is non-empty,
		/// CorrectVBFormattingOnInsertionIfNeeded and CorrectVBFormatingOnDeletionIfNeeded take the
		/// correction path instead of the normal insert and delete handling.
		/// </summary>
		void ehPreliminaryTextChangeCommit(TextChangeCommitEventArgs e) {
			_CommitFlags = e.Flags;
			_Range = e.Range;
		}

		void ehPostTextChanged(TextChangedEventArgs e) {
			if (e.TextDocument == null) {
				Log.SendStackTrace(ImageTypeClass.Warning, "Edit Point Monitor: TextChangedEventArgs.TextDocumnet is null.");
				return;
			}
			// An empty result ends the handler early, so UpdateCoordinates is not called for
			// changes that touch no tracked point.
			EditPoint[] affectedEditPoints = GetAffectedEditPoints(e);
			if (affectedEditPoints.Length == 0)
				return;
			switch(e.ChangeType){
			case TextChangeType.Deletion:
				// When the deletion correction runs, TextDeleted is skipped, so no deletable point
				// is disposed by a deletion made during a commit or formatting.
				if (!CorrectVBFormatingOnDeletionIfNeeded(e, affectedEditPoints))
					TextDeleted(affectedEditPoints, e);
				break;
			case TextChangeType.Replacement:
				// Replacements never take the VB correction path. They only go through the delete
				// rules here, and stored points are handled separately by the
				// TextBufferChanging/TextBufferChanged pair.
				TextDeleted(affectedEditPoints, e);
				break;
			case TextChangeType.Insertion:
				if (!CorrectVBFormattingOnInsertionIfNeeded(e, affectedEditPoints))
					TextInserted(affectedEditPoints, e);
				break;
			}
			// Runs for every change type, after any point may have been disposed by TextDeleted.
			// UpdateCoordinates skips disposed points.
			UpdateCoordinates(affectedEditPoints);
		}

		/// <summary>
		/// Saving must happen before the buffer changes, while current coordinates still describe
		/// the old text. ehTextBufferChanged restores from what is saved here.
		/// </summary>
		void ehTextBufferChanging(TextBufferChangingEventArgs ea) {
			if (CodeRush.Documents.Formatting) {
				TextDocument document = CodeRush.Documents.Get(ea.TextBuffer.FullName) as TextDocument;
				// A document that manages its own points during formatting has them saved for
				// every kind of change, not just replacements.
				if (document != null && document.NeedToManageEditPoints) {
					SaveEditPoints(ea.TextBuffer, ea.DeletionRange);
					return;
				}
			}
			// Outside that case, only replacements made while formatting are saved.
			if (ea.TextChangeType != TextChangeType.Replacement || !CodeRush.Documents.Formatting)
				return;
			// When line markers can be restored, points are not stored here.
			if (CodeRush.VSSettings.HasRestorableLineMarkers)
				return;
			SaveEditPoints(ea.TextBuffer, ea.DeletionRange);
		}

		/// <summary>
		/// Counterpart of ehTextBufferChanging, with the same tests in the same order. The
		/// replacement test here does not require formatting, but RestoreEditPoints only acts on
		/// points that were actually stored.
		/// </summary>
		void ehTextBufferChanged(TextBufferChangedEventArgs ea) {
			if (CodeRush.Documents.Formatting) {
				TextDocument document = CodeRush.Documents.Get(ea.TextBuffer.FullName) as TextDocument;
				if (document != null && document.NeedToManageEditPoints) {
					RestoreEditPoints(ea.TextBuffer, ea.DeletionRange);
					return;
				}
			}
			if (ea.TextChangeType != TextChangeType.Replacement)
				return;
			if (CodeRush.VSSettings.HasRestorableLineMarkers)
				return;
			RestoreEditPoints(ea.TextBuffer, ea.DeletionRange);
		}

		bool CorrectVBFormattingOnInsertionIfNeeded(TextChangedEventArgs e, EditPoint[] editPoints) {
			if (CodeRush.VSSettings.HasRestorableLineMarkers)
				return false;
			// A commit in progress or document formatting means the insertion comes from
			// reformatting rather than typing. Points then keep their place relative to the text
			// instead of following the normal pushable rules.
			if (_Range != SourceRange.Empty || CodeRush.Documents.Formatting) {
				CorrectVBFormattingOnInsertion(e, editPoints);
				return true;
			}
			return false;
		}

		void CorrectVBFormattingOnInsertion(TextChangedEventArgs e, EditPoint[] editPoints) {
			if (editPoints == null)
				return;
			string insertionText = e.TextDocument.GetText(e.Insertion);
			// A whitespace-only insertion, such as blank lines added by the formatter, moves every
			// point at the insertion start, pushable or not. Any other text moves only pushable
			// points.
			bool blankLinesInserted = insertionText.Trim().Length == 0;
			for (int i = 0, count = editPoints.Length; i < count; ++i) {
				EditPoint point = editPoints[i];
				if (point == null)
					continue;
				// Compared with the recent position, the location before this change, because the
				// current coordinates have not been updated yet.
				if (point.ToRecentSourcePoint() != e.Insertion.Start)
					continue;
				if (blankLinesInserted || point.IsPushable)
					point.Move(e.Insertion.End);
			}
		}

		bool CorrectVBFormatingOnDeletionIfNeeded(TextChangedEventArgs e, EditPoint[] editPoints) {
			if (CodeRush.VSSettings.HasRestorableLineMarkers)
				return false;
			// Same test as for insertion. During a commit or formatting, points at the end of the
			// deleted span are pulled back to its start instead of being disposed by TextDeleted.
			if (_Range != SourceRange.Empty || CodeRush.Documents.Formatting) {
				CorrectVBFormatingOnDeletion(e, editPoints);
				return true;
			}
			return false;
		}

		void CorrectVBFormatingOnDeletion(TextChangedEventArgs e, EditPoint[] editPoints) {
			if (editPoints == null || editPoints.Length == 0)
				return;
			for (int i = 0, count = editPoints.Length; i < count; ++i) {
				EditPoint point = editPoints[i];
				if (point == null)
					continue;
				// Only points that were exactly at the end of the deleted span are moved. Points
				// inside the span are neither moved nor disposed on this path.
				if (point.ToRecentSourcePoint() != e.Deletion.End)
					continue;
				point.Move(e.Deletion.Start);
			}
		}

		/// <summary>
		/// Narrows the candidates to one line when the whole change stays on a single line. For
		/// example, an insertion with Height 1 on line 12 only examines points recently on line 12.
		/// Any multi-line change, and any replacement where either range spans lines, examines
		/// every point in the document.
		/// </summary>
		EditPoint[] GetAffectedEditPoints(TextChangedEventArgs e) {
			TextDocument doc = e.TextDocument;
			SourceRange insRange = e.Insertion;
			SourceRange delRange = e.Deletion;
			// -1 means "no single line"; it falls through to GetAllEditPoints.
			int lineNumber = -1;
			if (e.ChangeType == TextChangeType.Insertion && insRange.LineCount == 1)
				lineNumber = insRange.Top.Line;
			else if (e.ChangeType == TextChangeType.Deletion && delRange.LineCount == 1)
				lineNumber = delRange.Top.Line;
			else if (e.ChangeType == TextChangeType.Replacement && delRange.LineCount == 1 && insRange.LineCount == 1)
				lineNumber = e.Deletion.Top.Line;
			if (lineNumber >= 0)
				return doc.GetRecentEditPoints(lineNumber);
			return doc.GetAllEditPoints();
		}

		/// <summary>
		/// Refreshes every live point after a change. Null or disposed entries are skipped, since
		/// TextDeleted may have disposed some of them.
		/// </summary>
		void UpdateCoordinates(EditPoint[] editPoints) {
			if (editPoints == null)
				return;
			for (int i = 0; i < editPoints.Length; i++) {
				EditPoint point = editPoints[i];
				if (point == null || point.IsDisposed)
					continue;
				point.UpdateCoordinates();
			}
		}

		void FinalTextChange(TextChangedEventArgs e) {
		}

		void PreliminaryTextChange(TextChangedEventArgs e) {
		}

		/// <summary>
		/// A deletion of exactly one character within a line returns early, so no point is disposed
		/// or has its restored flag cleared by it. For example, Start (5,10) to End (5,11) is
		/// skipped, while (5,10) to (5,12) is processed.
		/// </summary>
		void TextDeleted(EditPoint[] points, TextChangedEventArgs e) {
			if (e.Deletion.Start.Line == e.Deletion.End.Line && e.Deletion.End.Offset - e.Deletion.Start.Offset == 1)
				return;
			for (int i = 0; i < points.Length; i++) {
				EditPoint point = points[i];
				if (point == null)
					continue;
				// A point just put back by RestoreEditPoints survives the first deletion that
				// follows. The flag is cleared here, so only that one deletion is ignored for it.
				if (point.UseStoring && point.IsRestored) {
					point.IsRestored = false;
				}
				else if (point.IsDeletable){
					// Only deletable points lying inside the deleted span, by their recent line
					// and offset, are disposed. Points outside it stay alive; their coordinates
					// are refreshed later.
					if (e.Deletion.Contains(point.RecentLine,point.RecentOffset))
						point.Dispose();
				}
			}
		}

		/// <summary>
		/// Only pushable points sitting exactly at the insertion start move to the insertion end.
		/// For example, a point at (3,4) moves to (3,9) when five characters are inserted there.
		/// Non-pushable points and points elsewhere are left to UpdateCoordinates.
		/// </summary>
		void TextInserted(EditPoint[] points, TextChangedEventArgs e) {
			for (int i = 0; i < points.Length; i++) {
				EditPoint point = points[i];
				if (point == null)
					continue;
				if (!point.IsPushable)
					continue;
				if (point.ToRecentSourcePoint() != e.Insertion.Start)
					continue;
				point.ResetCoordinates(e.Insertion.End);
			}
		}

		void FixEndPointReplace(EditPoint[] points, TextChangedEventArgs e) {
			for (int i = 0; i < points.Length; i++) {
				EditPoint point = points[i];
				SourcePoint beforeSP = point.ToSourcePoint();
				point.UpdateCoordinates();
				SourcePoint afterSP = point.ToSourcePoint();
				if (beforeSP != afterSP && point != null && e.Insertion.Contains(point.ToRecentSourcePoint()) && point.ToRecentSourcePoint() != e.Insertion.Start)
					point.ResetCoordinates(e.Insertion.End);
			}
		}

		/// <summary>
		/// Returns null, never an empty array, when the document is null, the range is empty, or no
		/// point qualifies. useCurrentPoints selects by current coordinates, which are valid before
		/// a change; otherwise recent coordinates are used, which are valid after it. checkStored
		/// limits the result to points already saved.
		/// </summary>
		EditPoint[] GetStoringEditPoints(TextDocument document, SourceRange range, bool useCurrentPoints, bool checkStored) {
			if (document == null || range.IsEmpty)
				return null;
			EditPoint[] editPoints = null;
			if (useCurrentPoints)
				editPoints = document.GetCurrentEditPoints(range);
			else
				editPoints = document.GetRecentEditPoints(range);
			if (editPoints == null || editPoints.Length == 0)
				return null;
			ArrayList result = new ArrayList();
			for (int i = 0; i < editPoints.Length; i++) {
				EditPoint point = editPoints[i];
				if (point == null)
					continue;
				if (!point.UseStoring)
					continue;
				if (checkStored && !point.WasStored)
					continue;
				result.Add(point);
			}
			return (EditPoint[])result.ToArray(typeof(EditPoint));
		}

		/// <summary>
		/// Forces a reparse by marking the source model as changed and out of sync before asking
		/// for a parse. Without both marks, ParseIfTextChanged could skip the parse, and points
		/// would be stored or restored against a stale model.
		/// </summary>
		void ParseDocument(TextDocument document) {
			document.SourceModelCache.TextChanged = true;
			document.ParseState = DocumentParseState.OutOfSyncDueToUncommittedTextChanges;
			CodeRush.Source.ParseIfTextChanged(document);
		}

		/// <summary>
		/// Only points that opted into storing and lie in the range by their current coordinates
		/// are stored. The document is parsed first, and only when there is at least one such
		/// point.
		/// </summary>
		void SaveEditPoints(ITextBuffer buffer, SourceRange range) {
			if (buffer == null || range.IsEmpty)
				return;
			TextDocument document = CodeRush.Documents.Get(buffer.FullName) as TextDocument;
			if (document == null || !document.CanRestoreEditPoints)
				return;
			EditPoint[] editPoints = GetStoringEditPoints(document, range, true, false);
			if (editPoints == null || editPoints.Length == 0)
				return;
			ParseDocument(document);
			int count = editPoints.Length;
			for (int i = 0; i < count; i++) {
				editPoints[i].Store();
			}
		}

		/// <summary>
		/// Restores only points that were stored earlier and now lie in the range by recent
		/// coordinates.
		/// </summary>
		void RestoreEditPoints(ITextBuffer buffer, SourceRange range) {
			if (buffer == null || range.IsEmpty)
				return;
			TextDocument document = CodeRush.Documents.Get(buffer.FullName) as TextDocument;
			if (document == null || !document.CanRestoreEditPoints)
				return;
			EditPoint[] editPoints = GetStoringEditPoints(document, range, false, true);
			if (editPoints == null || editPoints.Length == 0)
				return;
			ParseDocument(document);
			int count = editPoints.Length;
			for (int i = 0; i < count; i++) {
				EditPoint point = editPoints[i];
				// A point that cannot be restored stops using storing, so later formatting passes
				// leave it to the ordinary insert and delete rules.
				if (!point.Restore()) {
					point.UseStoring = false;
				}
			}
		}

		/// <summary>
		/// Moves every point currently at the position from to the position to. The document must
		/// be non-null.
		/// </summary>
		internal void MoveAllEditPoints(TextDocument document, SourcePoint from, SourcePoint to) {
			EditPoint[] points = document.GetCurrentEditPoints(from);
			foreach(EditPoint point in points)
				point.Move(to);
		}

		/// <summary>
		/// A null array is ignored. Elements are not checked for null.
		/// </summary>
		internal void MoveEditPoints(EditPoint[] points, SourcePoint to) {
			if (points == null)
				return;
			foreach(EditPoint point in points)
				point.Move(to);
		}

		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <param name="pushable">
		/// Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int line, int offset, bool pushable, string name) {
			// IsPushable is set after creation, so the point starts with the manager's default and
			// is then overwritten.
			EditPoint result = _Manager.RequestEditPoint(document, line, offset, name);
			result.IsPushable = pushable;
			return result;
		}
		/// <summary>Request a new key point.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <param name="pushable">
		///		Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int line, int offset, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(document, line, offset);
			result.IsPushable = pushable;
			return result;
		}

		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int line, int offset, string name) {
			// Overloads without a pushable argument always create non-pushable points.
			return New(document, line, offset, false, name);
		}

		/// <summary>Request a new key point.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int line, int offset) {
			return New(document, line, offset, false);
		}

		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <param name="pushable">
		///		Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int position, bool pushable, string name) {
			EditPoint result = _Manager.RequestEditPoint(document, position, name);
			result.IsPushable = pushable;
			return result;
		}

		/// <summary>Request a new key point.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <param name="pushable">
		///		Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int position, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(document, position);
			result.IsPushable = pushable;
			return result;
		}

		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int position, string name) {
			// Position-based overloads follow the same rule: pushable defaults to false.
			return New(document, position, false, name);
		}

		/// <summary>Request a new key point.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, int position){
			return New(document, position, false);
		}

		/// <summary>Request a new key point.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <param name="pushable">
		///		Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, SourcePoint point, bool pushable, string name) {
			EditPoint result = _Manager.RequestEditPoint(document, point, name);
			result.IsPushable = pushable;
			return result;
		}

		/// <summary>Request a new key point.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <param name="pushable">
		///		Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>

        public EditPoint New(TextDocument document, SourcePoint point, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(document, point);
			result.IsPushable = pushable;
			return result;
		}

		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, SourcePoint point, string name) {
			// SourcePoint overloads also default to non-pushable.
			return New(document, point, false, name);
		}

		/// <summary>Request a new key point.</summary>
		/// <param name="document">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		public EditPoint New(TextDocument document, SourcePoint point) {
			return New(document, point, false);
		}
		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <param name="pushable">
		/// Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset, string name, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(textDoc, line, offset, name);
			result.IsPushable = pushable;
			return result;
		}
		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset, string name) {
			// The obsolete CreateEditPoint overloads mirror New with name and pushable swapped in
			// order. Both default to non-pushable.
			return CreateEditPoint(textDoc, line, offset, name, false);
		}
		/// <summary>Request a new key point.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <param name="pushable">
		/// Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(textDoc, line, offset);
			result.IsPushable = pushable;
			return result;
		}

		/// <summary>Request a new key point.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="line">A one-based line number at which to create the key point.</param>
		/// <param name="offset">The symbol number in the line where to create the key point.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset) {
			return CreateEditPoint(textDoc, line, offset, false);
		}
		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <param name="pushable">
		/// Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int position, string name, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(textDoc, position, name);
			result.IsPushable = pushable;
			return result;
		}
		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int position, string name) {
			return CreateEditPoint(textDoc, position, name, false);
		}
		/// <summary>Request a new key point.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <param name="pushable">
		/// Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int position, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(textDoc, position);
			result.IsPushable = pushable;
			return result;
		}
		/// <summary>Request a new key point.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="position">Index of the symbol at which to create the key point.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, int position){
			return CreateEditPoint(textDoc, position, false);
		}
		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <param name="pushable">
		/// Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point, string name, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(textDoc, point, name);
			result.IsPushable = pushable;
			return result;
		}

		/// <summary>Request a new key point and specify its name.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <param name="name">The name to set for the new <see cref="EditPoint"/>.</param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point, string name) {
			return CreateEditPoint(textDoc, point, name, false);
		}
		/// <summary>Request a new key point.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <param name="pushable">
		/// Specifies whether the keyPoint should automatically move when text appears on the same line before it.
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point, bool pushable) {
			EditPoint result = _Manager.RequestEditPoint(textDoc, point);
			result.IsPushable = pushable;
			return result;
		}
		/// <summary>Request a new key point.</summary>
		/// <param name="textDoc">The document to which the new key point belongs.</param>
		/// <param name="point">
		/// A location at which to create the key point. If this parameter is set to 
		/// <see cref="SourcePoint.Zero"/>, the method returns a 
		/// null reference (<b>Nothing</b> in Basic).
		/// </param>
		/// <returns>
		/// A new <see cref="EditPoint"/> object.
		/// </returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Obsolete("Use CodeRush.EditPoints.New")]
		public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point) {
			return CreateEditPoint(textDoc, point, false);
		}

		/// <summary>This member supports the CodeRush infrastructure and is not intended to be used directly from your code.</summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public EditPointManager Manager {
			get { return _Manager; }
		}
	}
}
