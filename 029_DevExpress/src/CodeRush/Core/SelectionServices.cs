/*
 * Wraps the active text view's selection for plug-ins. It reads the selection's points, text and
 * height, classifies its shape, and sets it through several overloads that all funnel into
 * SelectRange(int, int, int, int). Many members fetch CodeRush.TextViews.Active afresh each time
 * and return an empty result, or do nothing, when no view is active. A second group of obsolete
 * members works on a TextSelection obtained through the Active property. SelectionState captures a
 * selection's anchor and active ends as edit points so a later Restore can reselect them.
 */
using System;

using System.ComponentModel;
namespace DevExpress.CodeRush.Core
{
    using DevExpress.CodeRush.StructuralParser;
    using EnvDTE;
        using TextPoint = EnvDTE.TextPoint;

    /// <summary>
    /// Provides access to the selection (and textview) in the current text window.
    /// </summary>
    public sealed class SelectionServices : Service
    {
        internal SelectionServices() { }

        protected override internal string Name
        {
            get { return "Selection"; }
        }

        /// <summary>
        /// Collapse current selection. Cursor left on the current line where the cursor was. (If it was the active end of selection...)
        /// </summary>
        public void Collapse()
        {
            CodeRush.Outline.CollapseSelection();
        }

        /// <summary>
        /// Returns the exact active selection and offsets.
        /// </summary>
        /// <returns>Returns true if the selection exists.</returns>
        public bool GetPoints(out SourcePoint anchorPoint, out SourcePoint activePoint)
        {
            // With no active view, both points become SourcePoint.Empty and the result is false.
            // Otherwise the points are read even when nothing is selected, so the return value,
            // not the points, tells whether a selection exists.
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
            {
                anchorPoint = SourcePoint.Empty;
                activePoint = SourcePoint.Empty;
                return false;
            }
            TextViewSelection selection = textView.Selection;
            selection.Get(out anchorPoint, out activePoint);
            return selection.Exists;
        }

        /// <summary>
        /// Fast way to fire select word. Correctly moving caret if needed.
        /// </summary>
        public void SelectWord()
        {
            // Moves the caret one character inward when it sits at a word's start or end before
            // running the command, so the command starts from inside the word.
            if (CodeRush.Caret.AtStartOfWord)
                CodeRush.Caret.MoveRight(1);
            if (CodeRush.Caret.AtEndOfWord)
                CodeRush.Caret.MoveLeft(1);
            // Runs an IDE command identified by a command-set GUID and a numeric command ID.
            CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 90);
        }

        public void SelectToMarker()
        {
            // Returns silently when there is no top marker or the marker has no document.
            IMarker topMarker = CodeRush.Markers.Top;
            if (topMarker == null)
                return;
            TextDocument textDocument = topMarker.TextDocument;
            if (textDocument == null)
                return;
            SourcePoint anchor;
            SourcePoint active;
            // Reads the document's current selection only to get its anchor; the active point is
            // read and discarded.
            textDocument.GetSelection(out anchor, out active);
            // Selects between the top marker's line and column and the anchor of the previous
            // selection.
            textDocument.SelectText(new SourcePoint(topMarker.Line, topMarker.Column), anchor);
        }

        /// <summary>
        /// Selects a character range.
        /// </summary>
        public void SelectRange(TextPoint anchorPoint, TextPoint activePoint)
        {
            // Rejects null points with ArgumentNullException before delegating. EnvDTE's
            // LineCharOffset serves as the column.
            if (anchorPoint == null)
                throw new ArgumentNullException("anchorPoint");
            if (activePoint == null)
                throw new ArgumentNullException("activePoint");
            SelectRange(anchorPoint.Line, anchorPoint.LineCharOffset, activePoint.Line, activePoint.LineCharOffset);
        }

        public void SelectRange(int anchorLine, int anchorColumn, int activeLine, int activeColumn)
        {
            // The non-obsolete SelectRange overloads all end here. With no active view the call
            // silently does nothing.
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;
            textView.Selection.Set(anchorLine, anchorColumn, activeLine, activeColumn);
        }

        public void SelectRange(SourcePoint anchorPoint, SourcePoint activePoint)
        {
            SelectRange(anchorPoint.Line, anchorPoint.Offset, activePoint.Line, activePoint.Offset);
        }

        public void SelectRange(SourceRange range)
        {
            // The range start becomes the anchor and the range end becomes the active point.
            SelectRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
        }

        public void Delete()
        {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;
            textView.Selection.Delete();
        }

        /// <summary>
        /// Classifies the selection from the view's start and end points. Any of these gives
        /// NoSelection: no active view, no selection, or no document.
        /// </summary>
        private SelectedState GetState()
        {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return SelectedState.NoSelection;
            if (!textView.Selection.Exists)
                return SelectedState.NoSelection;

            TextDocument textDocument = textView.TextDocument;
            if (textDocument == null)
                return SelectedState.NoSelection;

            SourcePoint anchorPoint = textView.Selection.StartSourcePoint;
            SourcePoint activePoint = textView.Selection.EndSourcePoint;

            // On a single line, only a selection running from line start to line end counts as
            // WholeLine; anything shorter is LineFragment.
            if (anchorPoint.Line == activePoint.Line)
            {
                // Single line selection
                if (textDocument.AtStartOfLine(anchorPoint) && textDocument.AtEndOfLine(activePoint))
                    return SelectedState.WholeLine;
                else
                    return SelectedState.LineFragment;
            }
            else
            {
                if (anchorPoint.Line == (activePoint.Line - 1))
                {
                    // One line deep, but in separate lines
                    if (textDocument.AtStartOfLine(activePoint))
                    {
                        if (textDocument.AtStartOfLine(anchorPoint))
                            return SelectedState.WholeLine;
                        else
                            return SelectedState.LineFragment;
                    }
                    else
                        return SelectedState.MultipleLines;
                }
                else
                {
                    // A span of two or more lines is MultipleLines. A start line after the end
                    // line falls through to NoSelection.
                    if (anchorPoint.Line < activePoint.Line)
                        return SelectedState.MultipleLines;
                    else
                        return SelectedState.NoSelection;
                }
                    
            }
        }

        /// <summary>
        /// Returns the active document's selection only when its window is a text window, or an
        /// HTML window showing its source tab. A missing document, window or window object gives
        /// null, as does any other window kind or a COMException while reading Selection.
        /// </summary>
        [Obsolete("Do not use -- deprecated"), EditorBrowsable(EditorBrowsableState.Never)]
        public TextSelection Active
        {
            get
            {
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                if (document == null)
                    return null;
                Window window = document.ActiveWindow;
                if (window == null)
                    return null;
                if (window.Object == null)
                    return null;
                bool textWindow = false;
                if (window.Object is TextWindow)
                    textWindow = true;
                else if (window.Object is HTMLWindow)
                    textWindow = ((HTMLWindow)window.Object).CurrentTab == vsHTMLTabs.vsHTMLTabsSource;
                if (!textWindow)
                    return null;
                try
                {
                    return document.Selection;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    return null;
                }
            }
        }

        public bool Exists
        {
            get
            {
                TextView textView = CodeRush.TextViews.Active;
                if (textView == null)
                    return false;
                return textView.Selection.Exists;
            }
        }

        /// <summary>
        /// Gets the height of the active selection
        /// </summary>
        public int Height
        {
            get
            {
                TextView textView = CodeRush.TextViews.Active;
                if (textView == null)
                    return 0;
                return textView.Selection.Height;
            }
        }

        public SelectedState State
        {
            get { return GetState(); }
        }

        public string Text
        {
            get
            {
                // Reading gives an empty string when no view is active, and writing is ignored in
                // that case.
                TextView textView = CodeRush.TextViews.Active;
                if (textView == null)
                    return String.Empty;
                return textView.Selection.Text;
            }
            set
            {
                TextView textView = CodeRush.TextViews.Active;
                if (textView == null)
                    return;
                textView.Selection.Text = value;
            }
        }

        [Obsolete("Use CodeRush.Selection.GetPoints(out SourcePoint, out SourcePoint"), EditorBrowsable(EditorBrowsableState.Never)]
        public void GetPoints(out VirtualPoint aAnchorPoint, out VirtualPoint aActivePoint)
        {
            // Both out points are set to null when Active finds no usable text selection.
            TextSelection textSelection = Active;
            if (textSelection != null)
            {
                aAnchorPoint = textSelection.AnchorPoint;
                aActivePoint = textSelection.ActivePoint;
            }
            else
            {
                aAnchorPoint = null;
                aActivePoint = null;
            }
        }

        [Obsolete("Do not use -- deprecated"), EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectRange(TextPoint anchorPoint, TextPoint activePoint, TextSelection textSelection)
        {
            // If no selection object, default to the current window's selection
            if (textSelection == null)
                textSelection = Active;
            // Reached after falling back to the active window's selection. If that is also
            // unavailable, nothing is selected.
            if (textSelection == null)
                return;
            // Moving to the anchor first collapses the selection there; moving to activePoint with
            // extend set to true then spans the range. Swapping these calls would make activePoint
            // the anchor.
            textSelection.MoveToPoint(anchorPoint);
            textSelection.MoveToPoint(activePoint, true);
        }

        [Obsolete("Do not use -- deprecated"), EditorBrowsable(EditorBrowsableState.Never)]
        public void SelectRange(int startLine, int startOffset, int endLine, int endOffset, TextSelection textSelection)
        {
            // If no selection object, default to the current window's selection
            if (textSelection == null)
                textSelection = Active;
            if (textSelection == null)
                return;
            // Uses the same collapse-then-extend order as the TextPoint overload, but with line
            // and offset positions.
            textSelection.MoveToLineAndOffset(startLine, startOffset);
            textSelection.MoveToLineAndOffset(endLine, endOffset, true);
        }

        [Obsolete("Deprecated"), EditorBrowsable(EditorBrowsableState.Never)]
        public void Restore(SelectionState selectionState)
        {
            // A null state is ignored.
            if (selectionState != null)
                selectionState.Restore();
        }

        [Obsolete("Deprecated"), EditorBrowsable(EditorBrowsableState.Never)]
        public SelectionState Save(TextSelection textSelection)
        {
            // Null means the Active selection, which can itself be null. CreateFromSelection then
            // returns an empty state whose Restore does nothing.
            if (textSelection == null)
                textSelection = Active;
            return SelectionState.CreateFromSelection(textSelection);
        }

        [Obsolete("Deprecated"), EditorBrowsable(EditorBrowsableState.Never)]
        public SelectionState Save()
        {
            return Save(Active);
        }
    }

    /// <summary>
    /// Snapshot of a selection: the selection object, the view active at capture time, and separate
    /// edit points for its anchor and active ends.
    /// </summary>
    [Obsolete("Use TextView.Selection.Save()"), EditorBrowsable(EditorBrowsableState.Never)]
    public class SelectionState
    {
        EnvDTE.EditPoint _Anchor = null;
        EnvDTE.EditPoint _ActivePoint = null;
        TextSelection _TextSelection = null;
        TextView _TextView = null;

        public TextSelection TextSelection
        {
            get { return _TextSelection; }
        }

        public TextView TextView
        {
            get { return _TextView; }
        }

        public static SelectionState CreateFromActiveDocument()
        {
            SelectionState retVal = new SelectionState();
            // Requires CodeRush.Selection.Active to be non-null, because its points are read
            // directly on the next lines.
            retVal._TextSelection = CodeRush.Selection.Active;
            retVal._TextView = CodeRush.TextViews.Active;
            retVal._Anchor = retVal._TextSelection.AnchorPoint.CreateEditPoint();
            retVal._ActivePoint = retVal._TextSelection.ActivePoint.CreateEditPoint();
            return retVal;
        }

        public static SelectionState CreateFromSelection(EnvDTE.TextSelection aSelection)
        {
            SelectionState retVal = new SelectionState();
            // Wraps the EnvDTE selection in this namespace's TextSelection before capturing its
            // points.
            retVal._TextSelection = new TextSelection(aSelection);
            retVal._TextView = CodeRush.TextViews.Active;
            retVal._Anchor = retVal._TextSelection.AnchorPoint.CreateEditPoint();
            retVal._ActivePoint = retVal._TextSelection.ActivePoint.CreateEditPoint();
            return retVal;
        }

        public static SelectionState CreateFromSelection(TextSelection aSelection)
        {
            SelectionState retVal = new SelectionState();
            // A null selection yields a state with every field null, which Restore treats as
            // nothing to do.
            if (aSelection == null)
                return retVal;
            retVal._TextSelection = aSelection;
            retVal._TextView = CodeRush.TextViews.Active;
            retVal._Anchor = retVal._TextSelection.AnchorPoint.CreateEditPoint();
            retVal._ActivePoint = retVal._TextSelection.ActivePoint.CreateEditPoint();
            return retVal;
        }

        public void Restore()
        {
            if (_TextSelection == null)
                return;
            // Collapses to the saved anchor first, then extends to the saved active point, so the
            // original direction of the selection is kept.
            _TextSelection.MoveToPoint(_Anchor, false);
            _TextSelection.MoveToPoint(_ActivePoint, true);
        }
    }
}
