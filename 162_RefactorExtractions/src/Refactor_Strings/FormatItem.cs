/*
 * Holds a span with start and end positions plus an index, and tests spans for overlap. Equality
 * looks only at the positions, never at Index.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Strings
{
    public struct FormatItem
    {
        public FormatItem(int start, int end, int index)
        {
            _Start = start;
            _End = end;
            _Index = index;
        }

        /// <summary>
        /// True when the item's start or end lies strictly inside this span, or when both spans
        /// coincide; the empty item (0, 0) never counts. With this span at (5, 10), item (10, 15)
        /// gives false.
        /// </summary>
        public bool Contains(FormatItem item)
        {
            if (item.Start == 0 && item.End == 0)
                return false;

            if (Equals(item))
                return true;

            if ((item.Start > _Start && item.Start < _End) || (item.End > _Start && item.End < _End))
                return true;

            return false;
        }

        /// <summary>
        /// Like Contains, but endpoints are inclusive and there is no empty check, so item (10, 15)
        /// against (5, 10) gives true.
        /// </summary>
        public bool Include(FormatItem item)
        {
            if (Equals(item))
                return true;

            if ((item.Start >= _Start && item.Start <= _End) || (item.End >= _Start && item.End <= _End))
                return true;

            return false;
        }

        public bool Equals(FormatItem item)
        {
            if (item.Start == _Start && item.End == _End)
                return true;

            return false;
        }

        #region Properties
        public static FormatItem Empty
        {
            get { return new FormatItem(0, 0, 0); }
        }

        public int Start
        {
            get
            {
                return _Start;
            }
        }

        public int End
        {
            get
            {
                return _End;
            }
        }

        public int Index
        {
            get
            {
                return _Index;
            }
        }

        #endregion

        private int _Start;
        private int _End;
        private int _Index;
    }
}
