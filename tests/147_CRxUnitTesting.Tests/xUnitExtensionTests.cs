using System.Linq;
using CR_xUnitTesting;
using DevExpress.CodeRush.Core.Testing;
using UnitTestPlugIns.Tests;
using Xunit;

namespace CR_xUnitTesting.Tests
{
	public class xUnitExtensionTests
	{
		const string Code =
			"using Xunit;\n" +
			"namespace Xunit {\n" +
			"  public class FactAttribute : System.Attribute { public string DisplayName { get; set; } }\n" +
			"  public class TraitAttribute : System.Attribute { public TraitAttribute(string name, string value) { } }\n" +
			"}\n" +
			"namespace Shop.Tests {\n" +
			"  [Trait(\"Area\", \"Shop\")]\n" +
			"  public class CartTests {\n" +
			"    [Fact(DisplayName = \"adds one\"), Trait(\"Speed\", \"Fast\")] public void Adds() { }\n" +
			"    public void Helper() { }\n" +
			"  }\n" +
			"  public class MoreCartTests : CartTests { }\n" +
			"  public class Plain { public void Runs() { } }\n" +
			"}\n";

		[Fact]
		public void Providers_FindTheFactsOfAParsedFile()
		{
			using (ParsedProject project = new ParsedProject(Code))
			{
				xUnitExtension plugIn = new xUnitExtension();
				UnitTestProvider xunit2 = ParsedProject.Provider("xUnit21");

				// A class holding a fact, or inheriting one, is a fixture.
				Assert.True(xunit2.TypeIsTestFixture(project.Type("CartTests"), project.Resolver));
				Assert.True(xunit2.TypeIsTestFixture(project.Type("MoreCartTests"), project.Resolver));
				Assert.False(xunit2.TypeIsTestFixture(project.Type("Plain"), project.Resolver));

				// Facts are tests, named by their DisplayName, with the traits of the method and its class.
				TestMethod adds = project.Tests(xunit2, "CartTests").Cast<TestMethod>().Single();
				Assert.Equal("Adds", adds.Name);
				Assert.Equal("adds one", adds.Description);
				Assert.Equal(new[] { "Speed", "Area" }, adds.Categories.ToArray());
				plugIn.Dispose();
			}
		}

		[Fact]
		public void Providers_ClaimTheProjectsOfTheirVersion()
		{
			using (ParsedProject v19 = new ParsedProject(Code, "xunit, Version=1.9.2.0, Culture=neutral"))
			{
				xUnitExtension plugIn = new xUnitExtension();
				Assert.True(ParsedProject.Provider("xUnit19").SupportsProject(v19.Project));
				Assert.False(ParsedProject.Provider("xUnit18").SupportsProject(v19.Project));
				Assert.False(ParsedProject.Provider("xUnit21").SupportsProject(v19.Project));
				plugIn.Dispose();
			}
			using (ParsedProject v24 = new ParsedProject(Code, "xunit.core, Version=2.4.1.0, Culture=neutral"))
			{
				xUnitExtension plugIn = new xUnitExtension();
				Assert.True(ParsedProject.Provider("xUnit21").SupportsProject(v24.Project));
				Assert.False(ParsedProject.Provider("xUnit2").SupportsProject(v24.Project));
				// 1.9 takes any later xunit, but 2.x ships as xunit.core
				Assert.False(ParsedProject.Provider("xUnit19").SupportsProject(v24.Project));
				plugIn.Dispose();
			}
		}
	}
}
