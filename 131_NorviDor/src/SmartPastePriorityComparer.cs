/*
 * Orders intelligent paste extensions by ascending Priority, handing nulls and other objects to
 * the default comparer.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Extensions;
using System.Collections;

namespace NorviDor
{
    public class SmartPastePriorityComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            // Nulls, and objects that are not extensions, are compared by Comparer.Default, which
            // puts null first.
            if (x == null || y == null)
                return Comparer.Default.Compare(x, y);
            if (((x is SmartPasteExtension) == false) || ((y is SmartPasteExtension) == false))
                return Comparer.Default.Compare(x, y);
            SmartPasteExtension lhs = (SmartPasteExtension)x;
            SmartPasteExtension rhs = (SmartPasteExtension)y;
            return Comparer.Default.Compare(lhs.Priority, rhs.Priority);
        }

        #endregion
    }
}
