/*
 * Accepts every xUnit test case; Filters falls back to it for any other filter type.
 */
using DevExpress.CodeRush.Core.Testing;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    public class AssemblyFilter : IFilter
    {
        public AssemblyFilter()
        {
        }

        public bool Filter(ITestCase xunitTest)
        {
            return true;
        }
    }
}
