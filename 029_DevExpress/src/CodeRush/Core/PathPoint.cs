/*
 * Holds a mutable line and column position with value equality and range tests. Negative values in
 * both fields mark an empty point.
 */
namespace DevExpress.CodeRush.Core {
    public class PathPoint {
        private int _Line;
        private int _Column;
        public PathPoint(int line, int column) {
            _Line = line;
            _Column = column;
        }
        public bool IsInRange(int startLine, int startColumn, int endLine, int endColumn) {
            return (_Line >= startLine) && (_Line <= endLine) && (_Column >= startColumn) && (_Column <= endColumn);
        }
        public bool IsInRange(PathPoint startPoint, PathPoint endPoint) {
            if ((startPoint == null) || (endPoint == null))
                return false;
            return IsInRange(startPoint.Line, startPoint.Column, endPoint.Line, endPoint.Column);
        }
        /// <summary>
        /// True when the other point is at or after this one in both line and column; a null point
        /// never connects.
        /// </summary>
        public bool CanBeConnectedWith(PathPoint point) {
            return (point != null) && (Line <= point.Line) && (Column <= point.Column);
        }
        public override bool Equals(object obj) {
            if (!(obj is PathPoint))
                return false;
            PathPoint point = obj as PathPoint;
            return (point.Line == _Line) && (point.Column == _Column);
        }
        /// <summary>
        /// Equal points give equal XOR hashes. Different points can collide too: (1,2) and (2,1)
        /// both give 3.
        /// </summary>
        public override int GetHashCode() {
            return _Line ^ _Column;
        }
        public PathPoint Clone() {
            return new PathPoint(_Line, _Column);
        }
        public int Line { get { return _Line; } set { if (_Line == value) return; _Line = value; } }
        public int Column { get { return _Column; } set { if (_Column == value) return; _Column = value; } }
        /// <summary>
        /// Both fields must be negative; (-1,0) is not empty.
        /// </summary>
        public bool IsEmpty { get { return (_Line < 0) && (_Column < 0); } }
    }
}
