/*
 * A single predicate that decides whether a discovered xUnit test case is selected.
 */
using DevExpress.CodeRush.Core.Testing;
using Xunit.Abstractions;
namespace CR_xUnitTesting
{
    public interface IFilter
    {
        bool Filter(ITestCase xunitTest);
    }
}
