/*
 * Turns ITestFilter objects into predicates over Visual Studio test elements and combines them.
 * Filters wraps each incoming filter through WrapFilter, which picks a class by its FilterType. It
 * accepts a test if any wrapped filter accepts it, and it runs ignored tests if any wrapped filter
 * asks for that. The namespace, type and method filters read names from the element by reflection
 * through Helper, and the test-list filter also compares native keys.
 */
using System;
using System.Collections.Generic;

using Microsoft.VisualStudio.TestTools.Common;

using Filter = DevExpress.CodeRush.Core.Testing.ITestFilter;
using DevExpress.CodeRush.Core.Testing;

namespace CR_VSTesting
{
    /// <summary>
    /// Accepts every test. WrapFilter also uses it for filter types it doesn't recognise, so inside
    /// the OR of Filters one such filter lets the whole set through.
    /// </summary>
    public class AssemblyFilter : IFilter
    {
        public bool Filter(ITestElement test)
        {
            return true;
        }
        public bool RunIgnoredTests { get { return false; } }
    }

    public class NamespaceFilter : IFilter
    {
        NamespaceTestFilter _Filter;

        public NamespaceFilter(NamespaceTestFilter filter)
        {
            _Filter = filter;
        }
        #region Filter Members

        /// <summary>
        /// A missing filter, a missing test, or an element whose namespace can't be read all count
        /// as a match, so such elements are kept rather than dropped.
        /// </summary>
        public bool Filter(ITestElement msTest)
        {
            if (_Filter == null || msTest == null)
                return true;

            string ns = Helper.GetNameSpaceFullName(msTest as TestElement);

            if (string.IsNullOrEmpty(ns))
                return true;

            // This matches the namespace itself and its nested namespaces, so "A.B" matches
            // "A.B.C" but not "A.BC". It uses culture-sensitive comparison.
            return ns == _Filter.NamespaceName || ns.StartsWith(_Filter.NamespaceName + ".");
        }

        public bool RunIgnoredTests { get { return false; } }
        #endregion
    }

    public class TypeFilter : IFilter
    {
        TypeTestFilter _Filter;

        public TypeFilter(TypeTestFilter filter)
        {
            _Filter = filter;
        }

        #region Filter Members

        public bool
        Filter(ITestElement msTest)
        {
            if (_Filter == null || msTest == null)
                return true;

            // The full type name is compared with ordinal string equality, so a null name from
            // Helper matches only a filter whose TypeName is also null.
            return _Filter.TypeName == Helper.GetTypeFullName(msTest as TestElement);
        }

        public bool RunIgnoredTests { get { return false; } }
        #endregion
    }

    public class TestsFilter : IFilter
    {
        TestsTestFilter _Filter;
        int _Count;

        public TestsFilter(TestsTestFilter filter)
        {
            _Filter = filter;
        }

        #region Filter Members

        public bool Filter(ITestElement msTest)
        {
            if (_Filter == null || msTest == null)
                return false;

            string typeFullName = Helper.GetTypeFullName(msTest as TestElement);
            string nativeKey = Helper.GetNativeKey(msTest as TestElement);
            bool nativeKeyExists = !string.IsNullOrEmpty(nativeKey);

            // A test matches when its type full name and its test name both equal an entry's. A
            // native key only separates entries when both sides have one. For entries (T, M, "k1")
            // and (T, M, "k2") and a test T.M with key "k2", the first entry is skipped and the
            // second matches. An entry or test without a key matches on names alone.
            foreach (NativeTestMethod ntm in _Filter.Tests)
            {
                if (string.Compare(ntm.TypeFullName, typeFullName) == 0 && string.Compare(ntm.Name, msTest.Name) == 0)
                {
                    if (string.IsNullOrEmpty(ntm.NativeKey) == false && nativeKeyExists && string.Compare(ntm.NativeKey, nativeKey) != 0)
                        continue;

                    return true;
                }
            }

            return false;
        }

        public bool RunIgnoredTests
        {
            get
            {
                if (_Filter == null)
                    return true;
                // An empty list leaves _Count at zero, so the count is redone on each call.
                // Ignored tests run only when exactly one test is listed.
                if (_Count == 0)
                {
                    foreach (NativeTestMethod ntm in _Filter.Tests)
                        _Count++;
                }

                return _Count == 1;
            }
        }

        #endregion
    }

    public class MethodFilter : IFilter
    {
        MethodTestFilter _Filter;

        public MethodFilter(MethodTestFilter filter)
        {
            _Filter = filter;
        }

        #region Filter Members

        public bool Filter(ITestElement msTest)
        {
            if (msTest == null || _Filter == null)
                return false;

            string fullName = Helper.GetTestFullName(msTest as TestElement);
            string nativeKey = Helper.GetNativeKey(msTest as TestElement);
            // The full name Helper builds is the type full name, a dot, then the test name.
            return string.Compare(_Filter.FullName, fullName) == 0;
        }

        /// <summary>
        /// A single-method run executes the test even when it is marked ignored.
        /// </summary>
        public bool RunIgnoredTests { get { return true; } }
        #endregion
    }

    public class CategoryFilter : IFilter
    {
        CategoryTestFilter _Filter;

        public CategoryFilter(CategoryTestFilter filter)
        {
            _Filter = filter;
        }
        #region ITestFilter Members

        /// <summary>
        /// Category filters select no tests here, but they still ask for ignored tests, and that
        /// turns Filters.RunIgnoredTests on.
        /// </summary>
        public bool Filter(ITestElement msTest)
        {
            return false;
        }

        public bool RunIgnoredTests
        {
            get { return true;  }
        }
        #endregion
    }


    sealed class Filters : IFilter
    {
        private IEnumerable<IFilter> _Filters;

        public Filters(IEnumerable<Filter> filters)
        {
            _Filters = WrapFilters(filters);
        }

        /// <summary>
        /// The first wrapped filter that accepts the test ends the loop. An empty list accepts
        /// nothing.
        /// </summary>
        public bool Filter(ITestElement msTest)
        {
            if (_Filters == null)
                return true;

            foreach (IFilter filter in _Filters)
            {
                if (filter.Filter(msTest))
                    return true;
            }

            return false;
        }
        #region ITestFilter Members

        public bool RunIgnoredTests
        {
            get
            {
                foreach (IFilter filter in _Filters)
                {
                    if (filter.RunIgnoredTests)
                        return true;
                }
                return false;
            }
        }
        #endregion


        /// <summary>
        /// A null sequence gives an empty list rather than null, so the constructor never leaves
        /// _Filters null.
        /// </summary>
        public static IEnumerable<IFilter> WrapFilters(IEnumerable<Filter> testFilters)
        {
            List<IFilter> filters = new List<IFilter>();
            if (testFilters == null)
                return filters;

            foreach (Filter testFilter in testFilters)
                filters.Add(WrapFilter(testFilter));

            return filters;
        }

        /// <summary>
        /// Each FilterType is paired with a cast to its concrete filter class. A filter whose
        /// FilterType doesn't match its class makes the cast throw InvalidCastException.
        /// </summary>
        private static IFilter WrapFilter(Filter filter)
        {
            switch (filter.FilterType)
            {
                case TestFilterType.Namespace:
                    return new NamespaceFilter((NamespaceTestFilter)filter);

                case TestFilterType.Tests:
                    return new TestsFilter((TestsTestFilter)filter);

                case TestFilterType.Type:
                    return new TypeFilter((TypeTestFilter)filter);

                case TestFilterType.SingleMethod:
                    return new MethodFilter((MethodTestFilter)filter);

                case TestFilterType.Category:
                    return new CategoryFilter((CategoryTestFilter)filter);

                default:
                    return new AssemblyFilter();
            }
        }
    }
}
