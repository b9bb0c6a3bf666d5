/*
 * Holds editor state around a parameter reorder so it can be put back afterwards: the caret point,
 * the view's top line, an undo-stack marker and the active language's word-wrap setting. Each
 * value is saved by one method into a private field and later used by its restore or rollback
 * method, so a save must come before its matching restore. The static pair suspends and resumes
 * Visual Basic pretty listing, and only acts when the active language is "Basic".
 */
using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;

namespace Refactor_ReorderParams
{
    public class Persistence
    {
        #region Fields & Properties
        private SourcePoint _SaveCaretPos;
        private int _SaveTopLine;
        private int _SaveUndoPos;
        private bool _SavedWordWrapping;
        #endregion

        public Persistence()
        {
            // -1 marks the top line as not yet saved; any real value comes from SaveTopLine.
            _SaveTopLine = -1;
        }

        #region Caret
        public void SaveCaretPos(SourcePoint caretPoint)
        {
            _SaveCaretPos = caretPoint;
        }

        public void SaveTopLine(DevExpress.CodeRush.Core.TextView activeView)
        {
            _SaveTopLine = activeView.TopLine;
        }

        public void SaveScreenState(SourcePoint caretPoint, DevExpress.CodeRush.Core.TextView activeView)
        {
            SaveCaretPos(caretPoint);
            SaveTopLine(activeView);
        }

        public void RestoreCaretPos()
        {
            // An Empty point means nothing is saved, so a call without a prior save does nothing.
            if (_SaveCaretPos != SourcePoint.Empty)
                try
                {
                    CodeRush.Caret.MoveTo(_SaveCaretPos);
                }
                finally
                {
                    // Clearing in finally empties the saved point even when MoveTo throws, so each
                    // saved point is used at most once.
                    _SaveCaretPos = SourcePoint.Empty;
                }
        }
        #endregion
        #region Undo
        public void SaveUndoPos()
        {
            // The marker index returned by the undo stack is kept in _SaveUndoPos for the
            // parameterless GoToUndoPos.
            SaveUndoPos(out _SaveUndoPos, "Param Reorder");
        }

        public void SaveUndoPos(out int undoPos, string markerText)
        {
            undoPos = CodeRush.UndoStack.InsertMarker(markerText);
        }

        public void GoToUndoPos()
        {
            GoToUndoPos(_SaveUndoPos);
        }

        public void GoToUndoPos( int saveUndoPos )
        {
			// With no valid undo manager the rollback is skipped silently.
			if( !CodeRush.UndoStack.IsValidUndoManager )
				return;
            try
            {
                CodeRush.UndoStack.RollbackToMarker(saveUndoPos);
            }
            catch (Exception e)
            {
                // A failed rollback is logged and swallowed, so the caller continues as if it had
                // succeeded.
                Log.SendException("Reorder Parameters: cannot rollback to marked undo position", e);
            }
        }
        #endregion
        #region WordWrapping
        public void SaveWordWrapping()
        {
            _SavedWordWrapping = CodeRush.VSSettings.TextEditor.ActiveLanguage.WordWrap;
        }

        public void RestoreWordWrapping()
        {
            // The editor command toggles rather than sets, so it runs only when the current
            // setting differs from the saved one; without a prior save the comparison is against
            // false.
            if (CodeRush.VSSettings.TextEditor.ActiveLanguage.WordWrap != _SavedWordWrapping)
                CodeRush.Command.Execute("Edit.ToggleWordWrap");
        }
        #endregion
        #region BasicReformatting
        public static void ForbidReformatting()
        {
            if (CodeRush.Language.Active == "Basic")
                CodeRush.VSSettings.SuppressVBPrettyListing();
        }

        public static void RestoreReformatting()
        {
            if (CodeRush.Language.Active == "Basic")
                CodeRush.VSSettings.RestoreVBPrettyListing();
        }
        #endregion
    }
}
