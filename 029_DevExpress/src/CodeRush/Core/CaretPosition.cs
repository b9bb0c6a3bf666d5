/*
 * Records where the caret of a text view was at the moment of creation. It copies line, offset,
 * view column and virtual spaces from the view's caret. Two positions compare equal when they
 * share a document, line and view column. GetCurrentPosition is the public way to obtain one, from
 * the active view or a given view.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Core {
    public sealed class CaretPosition {
        private TextView _TextView;
        private int _Line;
        private int _Offset;
        private int _ViewColumn;
        private int _VirtualSpaces;
        /// <summary>
        /// The values are copied once, so later caret movement in the view does not change this
        /// object.
        /// </summary>
        internal CaretPosition(TextView view) {
            if (view == null)
                throw new ArgumentNullException("view");
            _TextView = view;
            _Line = view.Caret.Line;
            _Offset = view.Caret.Offset;
            _ViewColumn = view.Caret.ViewColumn;
            _VirtualSpaces = view.Caret.VirtualSpaces;
        }
        public override bool Equals(object obj) {
            if(obj == null)
                return false;
            return obj is CaretPosition && Equals((CaretPosition)obj);
        }
        /// <summary>
        /// Offset and VirtualSpaces are not compared. Positions whose views are both disposed have
        /// a null TextDocument and pass the document check.
        /// </summary>
        public bool Equals(CaretPosition obj) {
            if(obj == null)
                return false;
            if(!Equals(TextDocument, obj.TextDocument))
                return false;
            if(!_Line.Equals(obj._Line))
                return false;
            if(!_ViewColumn.Equals(obj._ViewColumn))
                return false;
            return true;
        }
        public override int GetHashCode() {
            return _Line.GetHashCode() ^ (_ViewColumn.GetHashCode() << 16);
        }
        public override string ToString() {
            return "{" + string.Format("Line={0}, ViewColumn={1}", _Line, _ViewColumn) + "}";
        }
        public int Line { get { return _Line; } }
        public int Offset { get { return _Offset; } }
        public SourcePoint SourcePoint {
            get { return new SourcePoint(_Line, _ViewColumn); }
        }
        public TextDocument TextDocument {
            // Becomes null once the view is disposed, even though the stored view reference
            // remains.
            get { return (_TextView == null || _TextView.IsDisposed) ? null : _TextView.TextDocument; }
        }
        public TextView TextView {
            get { return _TextView; }
        }
        public int ViewColumn {
            get { return _ViewColumn; }
        }
        public int VirtualSpaces {
            get { return _VirtualSpaces; }
        }
        public static CaretPosition GetCurrentPosition() {
            // Returns null when there is no active text view.
            return GetCurrentPosition(CodeRush.TextViews.Active);
        }
        public static CaretPosition GetCurrentPosition(TextView view) {
            if(view == null)
                return null;
            return new CaretPosition(view);
        }
        /// <summary>
        /// Casts to object so the null checks do not call this operator again; two nulls are equal.
        /// </summary>
        public static bool operator ==(CaretPosition caretPos1, CaretPosition caretPos2) {
            if((object)caretPos1 == null)
                return ((object)caretPos2 == null);
            return caretPos1.Equals(caretPos2);
        }
        public static bool operator !=(CaretPosition caretPos1, CaretPosition caretPos2) {
            return !(caretPos1 == caretPos2);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use CaretPosition.ViewColumn")]
        public int Column { get { return _Offset; } }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use CaretPosition.SourcePoint")]
        public SourcePoint ToSourcePoint() {
            return SourcePoint;
        }
    }
}
