/*
 * Undo and redo units for removing and recreating a marker on a MarkerStack. MarkerUndoUnit holds
 * the marker weakly. On Execute it records the marker's document, position, anchor and style,
 * cleans the marker up and removes it from the stack. Its reverse is a MarkerRedoUnit carrying
 * those values, which recreates a Marker and pushes it; that unit's reverse wraps the new marker
 * again.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.Core;

namespace DX_MarkerEngine {
	internal class MarkerUndoUnit : UndoUnit {
		MarkerStack _Stack;
		WeakReference _Marker;
		string _DocumentFullName;
		int _Line;
		int _Column;
		int _AnchorLine;
		int _AnchorColumn;
		MarkerStyle _Style;

		public MarkerUndoUnit (MarkerStack stack, IMarker marker)
			: base ()
		{
			_Stack = stack;
			if (marker != null)
				_Marker = new WeakReference (marker);
		}
		protected override void Execute ()
		{
			if (_Marker == null)
				return;
			IMarker marker = _Marker.Target as IMarker;
			if (marker == null)
				return;
			TextDocument document = marker.TextDocument;
			if (document != null)
				_DocumentFullName = document.FullName;
			_Line = marker.Line;
			_Column = marker.Column;
			_Style = marker.Style;
			// The marker must also implement ISelectionMarker and IMarkerHelper, or these casts
			// throw InvalidCastException.
			ISelectionMarker selM = (ISelectionMarker)marker;
			_AnchorLine = selM.AnchorLine;
			_AnchorColumn = selM.AnchorColumn;
			// clean up before removing
			((IMarkerHelper)marker).CleanUp ();
			// then remove
			if (_Stack.Contains (marker))
				_Stack.Remove (marker);
		}
		protected override UndoUnit ReverseUnit ()
		{
			return new MarkerRedoUnit (_Stack, _DocumentFullName, _Line, _Column, _AnchorLine, _AnchorColumn, _Style);
		}
		protected override string Description {
			get { return "Marker dropped"; }
		}
		public IMarker Marker {
			get {
				// Null once the marker has been collected, or when none was given.
				if (_Marker != null && _Marker.IsAlive)
					return (IMarker)_Marker.Target;
				return null;
			}
		}
	}

	internal class MarkerRedoUnit : UndoUnit {
		string _DocumentFullName;
		MarkerStack _Stack;
		int _Line;
		int _Column;
		int _AnchorLine;
		int _AnchorColumn;
		MarkerStyle _Style;
		IMarker _Marker;
		public MarkerRedoUnit (MarkerStack stack, string documentFullName, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style)
			: base ()
		{
			_DocumentFullName = documentFullName;
			_Stack = stack;
			_Line = line;
			_Column = column;
			_AnchorLine = anchorLine;
			_AnchorColumn = anchorColumn;
			_Style = style;
		}
		protected override void Execute ()
		{
			// Line and column both zero means the undo unit found no live marker and recorded
			// nothing, so nothing is recreated.
			if (_Line == 0 && _Column == 0)
				return;
			TextDocument doc = DevExpress.CodeRush.Core.CodeRush.Documents.Get (_DocumentFullName) as TextDocument;
			if (doc == null)
				return;
			_Marker = new Marker (doc, _Line, _Column, _AnchorLine, _AnchorColumn, _Style, 0, false);
			_Stack.Push (_Marker);
		}
		protected override UndoUnit ReverseUnit ()
		{
			// _Marker stays null if Execute returned early; the resulting MarkerUndoUnit then does
			// nothing.
			return new MarkerUndoUnit (_Stack, _Marker);
		}
		protected override string Description {
			get { return "Marker removed"; }
		}
	}
}
