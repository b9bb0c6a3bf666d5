/*
 * Orders language elements by the start of their source range, so collected expressions follow
 * source order; equal starts tie, and a non-element or null compares as equal to anything.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ExtraConditionals
{
    public class SourceRangeSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            LanguageElement lx = x as LanguageElement;
            LanguageElement ly = y as LanguageElement;
            if (lx == null || ly == null)
                return 0;
            SourceRange rangeX = lx.Range;
            SourceRange rangeY = ly.Range;
            if (rangeX.Start > rangeY.Start)
                return 1;
            if (rangeX.Start < rangeY.Start)
                return -1;
            return 0;
        }
    }
}
