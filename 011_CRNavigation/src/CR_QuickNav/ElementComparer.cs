/*
 * Orders ElementWrapper objects for sorting. Elements in the active file compare greater than
 * those outside it, then elements in the active type do. Remaining ties use a reversed string
 * comparison, so names sort descending. Any non-wrapper argument compares equal.
 */
using System;
using System.Collections;

namespace CR_QuickNav
{
    public class ElementComparer : IComparer
    {
        /// <summary>
        /// Returns true only when the flags differ, setting result to 1 if just the first is set;
        /// equal flags return false so Compare moves to its next criterion.
        /// </summary>
        private bool CompareBools(bool first, bool second, out int result)
        {
            if (first && !second)
            {
                result = 1;
                return true;
            }

            if (!first & second)
            {
                result = -1;
                return true;
            }

            result = 0;
            return false;
        }

        #region IComparer Members

        public int Compare(Object x, Object y)
        {
            var xWrapper = x as ElementWrapper;
            var yWrapper = y as ElementWrapper;
            if (xWrapper == null || yWrapper == null)
                return 0;

            int compareValue;
            if (CompareBools(xWrapper.InActiveFile, yWrapper.InActiveFile, out compareValue))
                return compareValue;
            
            if (CompareBools(xWrapper.InActiveType, yWrapper.InActiveType, out compareValue))
                return compareValue;
            
            return string.Compare(yWrapper.Name, xWrapper.Name);
        }

        #endregion
    }
}
