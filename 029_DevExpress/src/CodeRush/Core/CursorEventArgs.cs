/*
 * Passes a cursor that handlers can replace. The parameterless constructor starts it at the arrow
 * cursor.
 */
using System;

using CRCursor = DevExpress.ZenmeRix.Platform.Drawing.Cursor;

namespace DevExpress.CodeRush.Core {
	public class CursorEventArgs : EventArgs {
		private CRCursor _Cursor;
		
		public CursorEventArgs() : this(CRCursor.Arrow) {}

		public CursorEventArgs(CRCursor cursor) {
			_Cursor = cursor;
		}

		public CRCursor Cursor { get { return _Cursor; } set { _Cursor = value; } }
	}
}
