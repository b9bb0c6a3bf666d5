using Xunit;
using Assert = Xunit.Assert;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>The names the unit test builder gives the tests it writes, formatted by its naming convention.</summary>
	public class NamingConventionTests {
		[Fact]
		public void ANameThatIsOnlyAnIllegalPrefixFormatsAsEmpty() {
			var convention = new NamingConvention { Format = NamingConventionFormats.AllLowerWithUnderscore };
			convention.IllegalPrefixes.Add("m_");

			Assert.Equal(string.Empty, convention.FormatName("m_"));
		}

		[Fact]
		public void ANameThatIsBothThePrefixAndTheSuffixKeepsThem() {
			var convention = new NamingConvention { Format = NamingConventionFormats.PascalCaseAllowingUnderscore, Prefix = "Test", Suffix = "Test" };

			Assert.Equal("TestTest", convention.FormatName("Test"));
		}
	}
}
