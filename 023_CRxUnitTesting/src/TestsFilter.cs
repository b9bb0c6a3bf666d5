/*
 * Selects a test case when any entry in the filter's Tests list matches both its declaring type's
 * full name and its method name. Comparisons are case-sensitive and culture-aware, and an empty
 * list selects nothing.
 */
using DevExpress.CodeRush.Core.Testing;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    public class TestsFilter : IFilter
    {
        TestsTestFilter _Filter;

        public TestsFilter(TestsTestFilter filter)
        {
            _Filter = filter;
        }

        public bool Filter(ITestCase xunitTest)
        {
            var methodName = Helper.GetMethodName(xunitTest);
            var typeFullName = Helper.GetTypeFullName(xunitTest);

            foreach (var item in _Filter.Tests)
            {
                if (string.Compare(item.TypeFullName, typeFullName) == 0 && string.Compare(item.Name, methodName) == 0)
                    return true;
            }
            return false;
        }
    }
}
