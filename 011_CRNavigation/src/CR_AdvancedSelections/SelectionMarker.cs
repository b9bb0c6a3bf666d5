/*
 * Saves the active view's selection as an anchor edit point and a cursor edit point when
 * constructed. Restore later selects that span again in the active document's active view. Either
 * step quietly does nothing when no view, selection or document is available.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using EditPoint = EnvDTE.EditPoint;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace CR_AdvancedSelections
{
	public class SelectionMarker
	{
		private EditPoint _Anchor;
		private EditPoint _Cursor;

		/// <summary>
		/// Any early return leaves both points null, and that makes Restore a no-op. The anchor is
		/// taken from the range start and the cursor from the range end.
		/// </summary>
		public SelectionMarker()
		{
			TextDocument doc;
			SourceRange range;
			TextViewSelection selection;
			TextView activeView = CodeRush.TextViews.Active;
			if(activeView == null)
				return;
			selection = activeView.Selection;
			if(selection == null)
				return;
			doc = activeView.TextDocument;
			if(doc == null)
				return;
			range = selection.Range;
			_Anchor = doc.CreateEditPoint(range.Start);
			_Cursor = doc.CreateEditPoint(range.End);
		}
		public void Restore()
		{
			if(_Anchor == null)
				return;
			if(_Cursor == null)
				return;
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if(doc == null)
				return;
			IDXCoreTextView view = doc.ActiveView;
			if(view == null)
				return;
			// Line and offset are read from the edit points when Restore runs, not when the
			// selection was saved.
			view.Select(_Anchor.Line, _Anchor.LineCharOffset, _Cursor.Line, _Cursor.LineCharOffset, true);
		}
		/// <summary>
		/// Callers can replace either point through these setters. Setting either one to null turns
		/// Restore into a no-op.
		/// </summary>
		public EditPoint Anchor
		{
			get { return _Anchor; }
			set { _Anchor = value; }
		}
		public EditPoint Cursor
		{
			get { return _Cursor; }
			set { _Cursor = value; }
		}
	}
}
