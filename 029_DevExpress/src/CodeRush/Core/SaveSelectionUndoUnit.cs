/*
 * Records a text view's selection and top line so that undoing or redoing an edit can put them
 * back. One constructor reads the values from the document's active view; the other takes them
 * from the caller. Execute reapplies them to the document's active view, or to its first view if
 * none is active. ReverseUnit takes a fresh snapshot of the current selection, so going the other
 * way restores the state that was replaced.
 */
using System;
using System.Windows.Forms;

using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Core;

using IOleCommandTarget = DevExpress.CodeRush.Interop.OLE.IOleCommandTarget;
using IOleUndoUnit = Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class SaveSelectionUndoUnit : UndoUnit
    {
        bool _Valid;
        /// <summary>
        /// The document is held only weakly, so a pending undo unit does not keep a closed document
        /// alive. GetTextDocument returns null once the target has been collected.
        /// </summary>
        WeakReference _TextDocument;
        int _AnchorLine;
        int _AnchorColumn;
        int _ActiveLine;
        int _ActiveColumn;
        int _TopLine;
        public SaveSelectionUndoUnit(TextDocument document)
        {
            _Valid = false;
            _TextDocument = null;
            _AnchorLine = 0;
            _AnchorColumn = 0;
            _ActiveLine = 0;
            _ActiveColumn = 0;
            _TopLine = 0;
            // With a null document, or no active view below, _Valid stays false and Execute does
            // nothing.
            if (document == null)
                return;
            _TextDocument = new WeakReference(document);
			TextView activeView = document.ActiveView;
			if (activeView == null)
				return;
			// Anchor is the fixed end of the selection and Active is the end with the caret, so a
			// backwards selection is restored with the same direction.
			activeView.Selection.Get(out _AnchorLine, out _AnchorColumn, out _ActiveLine, out _ActiveColumn);
			_TopLine = activeView.TopLine;
            _Valid = true;
        }

        public SaveSelectionUndoUnit(TextDocument document, int topLine, SourceRange selection)
        {
            _Valid = false;
            _TextDocument = null;
            // The positions are stored even when document is null, but _Valid then stays false and
            // they are never applied.
            _AnchorLine = selection.Start.Line;
            _AnchorColumn = selection.Start.Offset;
            _ActiveLine = selection.End.Line;
            _ActiveColumn = selection.End.Offset;
            _TopLine = topLine;
            if (document == null)
                return;
            _TextDocument = new WeakReference(document);
            _Valid = true;
        }

        private TextDocument GetTextDocument()
        {
            if (_TextDocument == null || !_TextDocument.IsAlive || _TextDocument.Target == null)
                return null;
            return (TextDocument)_TextDocument.Target;
        }
        protected override void Execute()
        {
            if (!_Valid)
                return;
            TextDocument document = GetTextDocument();
            if (document == null)
                return;
            TextView view = document.ActiveView;
            if (view == null)
            {
                // Falls back to the first open view when the document has no active view. An empty
                // array leaves view null and the unit does nothing.
                TextView[] views = document.GetTextViews(false);
                if (views.Length > 0)
                    view = views[0];
            }
            if (view == null)
                return;
            // MakeVisible runs first so the selection is brought on screen. SetTopLine runs last
            // so the saved scroll position overrides any scrolling MakeVisible caused.
            view.MakeVisible(new SourceRange(_AnchorLine, _AnchorColumn, _ActiveLine, _ActiveColumn));
            view.Selection.Set(_AnchorLine, _AnchorColumn, _ActiveLine, _ActiveColumn);
            view.SetTopLine(_TopLine);
        }

        protected override UndoUnit ReverseUnit()
        {
            return new SaveSelectionUndoUnit(GetTextDocument());
        }

        protected override string Description
        {
            get { return string.Format("Selection saved (Anchor = {0}:{1}; Active = {2}:{3})", _AnchorLine, _AnchorColumn, _ActiveLine, _ActiveColumn); }
        }
    }
}
