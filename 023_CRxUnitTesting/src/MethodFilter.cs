/*
 * Selects the case whose full name, meaning the declaring type's full name plus a dot plus the
 * method name, equals the filter's FullName under a case-sensitive, culture-aware comparison.
 */
using DevExpress.CodeRush.Core.Testing;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    public class MethodFilter : IFilter
    {
        MethodTestFilter _Filter;

        public MethodFilter(MethodTestFilter filter)
        {
            _Filter = filter;
        }

        public bool Filter(ITestCase xunitTest)
        {
            var fullName = Helper.GetTestFullName(xunitTest);
            if (string.Compare(_Filter.FullName, fullName) == 0)
                return true;
            return false;
        }
    }
}
