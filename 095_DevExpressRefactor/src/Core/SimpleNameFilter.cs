/*
 * Accepts only simple name expressions that have no source expression and, when a non-empty range
 * was given, whose first name range lies inside that range; children are never skipped, so nested
 * elements are offered to Apply as well.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Accepts simple name expressions without a source, optionally only within a given range.
    /// </summary>
    public class SimpleNameFilter : IElementFilter
    {
        private SourceRange _Range;

        public SimpleNameFilter() : this(SourceRange.Empty) { }

        public SimpleNameFilter(SourceRange range)
        {
            _Range = range;
        }

        public bool Apply(IElement element)
        {
            if (element == null)
                return false;

            if (element.ElementType != LanguageElementType.SimpleNameExpression)
                return false;

            // An empty range, which the parameterless constructor sets, turns off the range check
            // entirely.
            if (!_Range.IsEmpty && !_Range.Contains(element.FirstNameRange))
                return false;

            // The element-type check above is what lets this cast be made.
            IElementReferenceExpression lReference = (IElementReferenceExpression)element;
            return lReference.Source == null;
        }

        public bool SkipChildren(IElement element)
        {
            return false;
        }
    }
}
