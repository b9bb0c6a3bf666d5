/*
 * Selects test cases by their trait keys, never trait values. A filter whose only category is the
 * empty string instead selects tests with no traits at all.
 */
using DevExpress.CodeRush.Core.Testing;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    public class CategoryFilter : IFilter
    {
        CategoryTestFilter _Filter;
        bool _Empty;

        public CategoryFilter(CategoryTestFilter filter)
        {
            _Filter = filter;
            // Empty mode needs exactly one category, and it must be the empty one; a filter with
            // one more category uses key matching.
            _Empty = new List<string>(filter.Categories).Count == 1 && filter.Contains(string.Empty);
        }

        public bool Filter(ITestCase xunitTest)
        {
            if (_Empty)
                return xunitTest.Traits.Count == 0;

            if (xunitTest.Traits.Keys.Any(x => _Filter.Contains(x)))
                return true;

            return false;
        }
    }
}
