using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.General;

namespace Refactor_ReorderAttributes {
	/// <summary>
	/// Holds the editor state saved as Reorder Attributes starts (the undo position, the caret and
	/// the top line of the active view), so cancelling can roll every swap back and put the caret
	/// where it was.
	/// </summary>
	public class Persistence {
		SourcePoint _SaveCaretPos = SourcePoint.Empty;
		int _SaveTopLine = -1;
		int _SaveUndoPos = -1;

		/// <summary>Saves the caret and the top line of the active view.</summary>
		public void SaveScreenState() {
			TextView view = CodeRush.TextViews.Active;
			_SaveCaretPos = view == null ? SourcePoint.Empty : view.Caret.SourcePoint;
			if (view != null)
				_SaveTopLine = view.TopLine;
		}

		/// <summary>Moves the caret back to the saved point, once.</summary>
		public void RestoreCaretPos() {
			if (_SaveCaretPos == SourcePoint.Empty)
				return;
			try {
				CodeRush.Caret.MoveTo(_SaveCaretPos);
			}
			finally {
				_SaveCaretPos = SourcePoint.Empty;
			}
		}

		/// <summary>Marks the undo stack, so GoToUndoPos can roll back to this point.</summary>
		public void SaveUndoPos() {
			_SaveUndoPos = CodeRush.UndoStack.InsertMarker("Reorder Attributes");
		}

		/// <summary>Undoes every change made since SaveUndoPos.</summary>
		public void GoToUndoPos() {
			if (_SaveUndoPos < 0 || !CodeRush.UndoStack.IsValidUndoManager)
				return;
			try {
				CodeRush.UndoStack.RollbackToMarker(_SaveUndoPos);
			}
			catch (Exception e) {
				Log.SendException("Reorder Attributes: cannot rollback to marked undo position", e);
			}
		}
	}
}
