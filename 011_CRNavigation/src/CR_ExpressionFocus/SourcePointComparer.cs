/*
 * Two IComparer implementations order LanguageElement objects by the start of their source range,
 * one ascending and one descending. An argument that is not a LanguageElement counts as null, and
 * nulls sort before elements in both comparers.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ExpressionFocus
{
    public class CoordinatesComparerForward : IComparer
    {
        public CoordinatesComparerForward()
        {
        }

        public int Compare(object x, object y)
        {
            LanguageElement left = x as LanguageElement;
            LanguageElement right = y as LanguageElement;

            if (left == null && right == null)
                return 0;

            if (left == null)
                return -1;

            if (right == null)
                return 1;

            // The element whose range starts earlier in the file comes first.
            return left.Range.Start.CompareTo(right.Range.Start);
        }
    }

    public class CoordinatesComparerBackward : IComparer
    {
        public CoordinatesComparerBackward()
        {
        }

        public int Compare(object x, object y)
        {
            LanguageElement left = x as LanguageElement;
            LanguageElement right = y as LanguageElement;

            if (left == null && right == null)
                return 0;

            if (left == null)
                return -1;

            if (right == null)
                return 1;

            // The operands are swapped compared with the forward comparer, so later starts come
            // first, but the null checks above are not reversed, so nulls still sort first here.
            return right.Range.Start.CompareTo(left.Range.Start);
        }
    }

}
