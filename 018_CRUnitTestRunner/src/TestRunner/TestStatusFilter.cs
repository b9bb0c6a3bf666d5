using DevExpress.CodeRush.Core.Testing;

namespace CR_UnitTestRunner
{
	/// <summary>Which results a report shows: those whose status is one of the statuses it matches.</summary>
	public class TestStatusFilter
	{
		public TestStatusFilter(TestStatus matches)
		{
			Matches = matches;
		}
		public TestStatus Matches { get; private set; }
		public bool Match(TestResult result)
		{
			return result != null && (result.Status & Matches) != 0;
		}
		public bool Match(TestMethod test)
		{
			return test != null && (test.Status & Matches) != 0;
		}
	}
}
