/*
 * Orders language elements by the start of their source range, so a sort yields them in document
 * order; the ends of the ranges are ignored.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_CombineConditionals {
    public class SourceRangeSorter : IComparer {
        public int Compare(object x, object y) {
            LanguageElement left = x as LanguageElement;
            LanguageElement right = y as LanguageElement;
            // A non-element or null on either side compares as equal instead of throwing.
            if (left == null || right == null) {
                return 0;
            }
            SourceRange l = left.Range;
            SourceRange r = right.Range;
            if (l.Start > r.Start) {
                return 1;
            }
            if (l.Start < r.Start) {
                return -1;
            }
            return 0;
        }
    }
}
