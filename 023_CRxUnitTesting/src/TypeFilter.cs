/*
 * Selects test cases whose declaring type's full name equals the filter's TypeName under ordinal
 * comparison; without a filter, every case passes.
 */
using DevExpress.CodeRush.Core.Testing;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    public class TypeFilter : IFilter
    {
        TypeTestFilter _Filter;

        public TypeFilter(TypeTestFilter filter)
        {
            _Filter = filter;
        }

        public bool Filter(ITestCase xunitTest)
        {
            if (_Filter == null)
                return true;

            return _Filter.TypeName == Helper.GetTypeFullName(xunitTest);
        }
    }
}
