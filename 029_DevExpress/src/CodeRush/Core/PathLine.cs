/*
 * Models a directed segment between two PathPoint positions and a comparer that orders segments or
 * points by their distance from the origin. A line keeps its start and end and an adjustable Top
 * point that begins equal to the start. Two lines chain when the first one's end lies at or before
 * the next one's start in both line and column.
 */
using System;

namespace DevExpress.CodeRush.Core {

    public class PathLine {
        private PathPoint _Start;
        private PathPoint _End;
        private PathPoint _Top;
        public PathLine(PathPoint start, PathPoint end) {
            _Start = start;
            _End = end;
            _Top = start;
        }
        public bool CanBeConnectedWith(PathLine line) {
            return (line != null) && End.CanBeConnectedWith(line.Start);
        }
        /// <summary>
        /// Builds new PathPoint objects, so later edits to the copy's points do not reach this
        /// line; Top is reset to the new start, not copied.
        /// </summary>
        public PathLine Clone() {
            if ((_Start == null) || (_End == null))
                return null;
            PathPoint point1 = _Start.Clone();
            PathPoint point2 = _End.Clone();
            return new PathLine(point1, point2);
        }
        /// <summary>
        /// Unlike Clone, the new line shares this line's PathPoint objects, so moving a point moves
        /// it in both lines.
        /// </summary>
        public PathLine Copy() {
            if ((_Start == null) || (_End == null))
                return null;
            return new PathLine(_Start, _End);
        }
        public PathPoint Start { get { return _Start; } }
        public PathPoint End { get { return _End; } }
        public PathPoint Top { get { return _Top; } set { _Top = value; } }
        /// <summary>
        /// These four accessors report -1 when the point is missing, so callers can read positions
        /// without checking for null.
        /// </summary>
        public int StartLine { get { return (_Start == null) ? -1 : _Start.Line; } }
        public int StartColumn { get { return (_Start == null) ? -1 : _Start.Column; } }
        public int EndLine { get { return (_End == null) ? -1 : _End.Line; } }
        public int EndColumn { get { return (_End == null) ? -1 : _End.Column; } }
    }

    public class PathLineComparer : System.Collections.IComparer {
        /// <summary>
        /// A PathLine is measured by its start point; null or any other type scores -1 and so sorts
        /// before every real position.
        /// </summary>
        double GetLength(object el) {
            if (el == null) return -1;
            PathPoint point1 = null;
            if (el is PathLine) point1 = (el as PathLine).Start;
            else if (el is PathPoint) point1 = el as PathPoint;
            if (point1 == null) return -1;
            // The line and column are treated as x and y, so start (3,4) scores 5 and ties with
            // (0,5) and (5,0).
            int xLength = point1.Line, yLength = point1.Column;
            return Math.Sqrt(xLength * xLength + yLength * yLength);
        }
        #region IComparer Members
        public int Compare(object x, object y) {
            double xPos = GetLength(x), yPos = GetLength(y);
            if (xPos == yPos)
                return 0;
            if (xPos < yPos)
                return -1;
            return 1;
        }
        #endregion
    }
}
