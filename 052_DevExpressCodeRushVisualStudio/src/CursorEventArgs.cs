/*
 * Event data carrying a WPF cursor that handlers can read or replace; the parameterless
 * constructor starts with the arrow cursor.
 */
using System;
using System.Windows.Input;

namespace DevExpress.CodeRush.VisualStudio {
    public class CursorEventArgs : EventArgs {
        System.Windows.Input.Cursor _Cursor;

        public CursorEventArgs() : this(Cursors.Arrow) { }
        public CursorEventArgs(Cursor cursor) {
            _Cursor = cursor;
        }

        public Cursor Cursor {
            get { return _Cursor; }
            set { _Cursor = value; }
        }
    }
}
