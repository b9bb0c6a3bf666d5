/*
 * Orders TextReference objects by the start of their Range, for sorting with non-generic
 * collections. Both arguments must be TextReference, or the cast throws.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
    public class TextReferenceComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            TextReference ref1 = (TextReference)x;
            TextReference ref2 = (TextReference)y;
            if (ref1.Range.Start < ref2.Range.Start)
                return -1;
            if (ref1.Range.Start == ref2.Range.Start)
                return 0;
            if (ref1.Range.Start > ref2.Range.Start)
                return 1;
            return 0;
        }
    }
}
