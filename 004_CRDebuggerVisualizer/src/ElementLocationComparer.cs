using System;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Orders locations by start position. When ranges start at the same place, the enclosing one
    /// comes before the one it contains, and a null location sorts first.
    /// </summary>
    internal class ElementLocationComparer : IComparer<IElementLocation>
    {
        #region IComparer<ExpressionLocation> Members
        public int Compare(IElementLocation x, IElementLocation y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            var firstRange = x.Range;
            var secondRange = y.Range;

            if (firstRange.Equals(secondRange))
                return 0;

            if (RangeStartsAfter(firstRange, secondRange))
                return 1;

            if (RangeStartsAfter(secondRange, firstRange))
                return -1;

            if (firstRange.Contains(secondRange))
                return -1;

            if (secondRange.Contains(firstRange))
                return 1;

            if (firstRange.Start.Line != secondRange.Start.Line)
                return firstRange.Start.Line.CompareTo(secondRange.Start.Line);

            return firstRange.Start.Offset.CompareTo(secondRange.Start.Offset);
        }

        /// <summary>
        /// A range that begins exactly where the other one ends also counts as after it, so ranges
        /// that only touch are ordered by position, unless the first one encloses the other.
        /// </summary>
        private bool RangeStartsAfter(SourceRange firstRange, SourceRange secondRange)
        {
            return firstRange.StartsAfter(secondRange) || (firstRange.Start.CompareTo(secondRange.End) == 0 && !firstRange.Contains(secondRange));
        }
        #endregion
    }
}
