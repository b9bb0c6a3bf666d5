/*
 * Declares a predicate that decides whether an xUnit test method passes.
 */
using DevExpress.CodeRush.Core.Testing;
using Xunit;

namespace CR_xUnitTesting
{
	public interface IFilter
	{
		bool Filter(TestMethod xunitTest);
	}
}
