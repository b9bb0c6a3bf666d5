/*
 * Selects test cases whose declaring type lies in the filter's namespace or a namespace beneath
 * it. A missing filter or test case passes, while a case with no reflected declaring type is
 * rejected.
 */
using DevExpress.CodeRush.Core.Testing;
using System;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    public class NamespaceFilter : IFilter
    {
        NamespaceTestFilter _Filter;

        public NamespaceFilter(NamespaceTestFilter filter)
        {
            _Filter = filter;
        }

        public bool Filter(ITestCase xunitTest)
        {
            if (_Filter == null || xunitTest == null)
                return true;

            var method = Helper.GetNamespaceName(xunitTest);
            if (method == null)
                return false;

            // "A.B" also selects tests in "A.B.C" but not in "A.BC".
            return method == _Filter.NamespaceName || method.StartsWith(_Filter.NamespaceName + ".");
        }
    }
}
