using CR_AutoDeclare;
using Xunit;

namespace FeatureAdvisorTests
{
	/// <summary>Auto declare's reading of the type left of the caret, from the line's text up to the caret.</summary>
	public class AutoDeclareTests
	{
		[Fact]
		public void RetrieveType_TakesAGenericTypeEndingAtTheCaret_AndNoneThatEndsBefore()
		{
			Assert.Equal("Dictionary<string, List<int>>", CaretAvailabilityHelper.RetrieveType("var a = 1; Dictionary<string, List<int>>"));
			Assert.Equal(string.Empty, CaretAvailabilityHelper.RetrieveType("List<int> items"));
		}
	}
}
