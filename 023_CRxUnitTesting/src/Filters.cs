/*
 * Combines CodeRush test filters into one IFilter that accepts a test case when any wrapped filter
 * accepts it. WrapFilters maps each filter's FilterType to the matching adapter class.
 */
using DevExpress.CodeRush.Core.Testing;
using System;
using System.Collections.Generic;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    internal sealed class Filters : IFilter
    {
        IEnumerable<IFilter> _Filters;

        public Filters(IEnumerable<ITestFilter> filters)
        {
            _Filters = WrapFilters(filters);
        }

        public bool Filter(ITestCase method)
        {
            if (_Filters == null)
                return true;

            // Filters are OR-ed, and the first one that accepts wins: a namespace filter plus a
            // method filter select the union of both.
            foreach (var item in _Filters)
            {
                if (item.Filter(method))
                    return true;
            }

            return false;
        }

        public static IEnumerable<IFilter> WrapFilters(IEnumerable<ITestFilter> testFilters)
        {
            List<IFilter> filters = new List<IFilter>();
            if (testFilters == null)
                return filters;

            foreach (ITestFilter filter in testFilters)
            {
                filters.Add(WrapFilter(filter));
            }
            return filters;
        }

        private static IFilter WrapFilter(ITestFilter filter)
        {
            // Each cast expects the filter object to match its FilterType; a mismatched pair
            // throws InvalidCastException.
            switch (filter.FilterType)
            {
                case TestFilterType.Namespace:
                    return new NamespaceFilter((NamespaceTestFilter)filter);
                case TestFilterType.Tests:
                    return new TestsFilter((TestsTestFilter)filter);
                case TestFilterType.Type:
                    return new TypeFilter((TypeTestFilter)filter);
                case TestFilterType.Method:
                    return new MethodFilter((MethodTestFilter)filter);
                case TestFilterType.Category:
                    return new CategoryFilter((CategoryTestFilter)filter);
                // Any other filter type becomes AssemblyFilter, which accepts everything.
                default:
                    return new AssemblyFilter();
            }
        }
    }
}
