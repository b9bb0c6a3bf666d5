using System.Linq;
using CR_NUnitTesting;
using DevExpress.CodeRush.Core.Testing;
using UnitTestPlugIns.Tests;
using Xunit;

namespace CR_NUnitTesting.Tests
{
	public class NUnitExtensionTests
	{
		const string Code =
			"using NUnit.Framework;\n" +
			"namespace NUnit.Framework {\n" +
			"  public class TestFixtureAttribute : System.Attribute { }\n" +
			"  public class TestAttribute : System.Attribute { }\n" +
			"  public class TestCaseAttribute : System.Attribute { public TestCaseAttribute(int a) { } }\n" +
			"  public class DescriptionAttribute : System.Attribute { public DescriptionAttribute(string text) { } }\n" +
			"  public class CategoryAttribute : System.Attribute { public CategoryAttribute(string name) { } }\n" +
			"}\n" +
			"namespace Shop.Tests {\n" +
			"  [TestFixture, Category(\"Shop\")]\n" +
			"  public class CartTests {\n" +
			"    [Test, Description(\"adds one\"), Category(\"Fast\")] public void Adds() { }\n" +
			"    [TestCase(1)] public void Counts(int a) { }\n" +
			"    [Test] public static void Shared() { }\n" +
			"    public void Helper() { }\n" +
			"  }\n" +
			"  public class PlainTests { [Test] public void Runs() { } }\n" +
			"  public abstract class BaseTests { [Test] public void Runs() { } }\n" +
			"}\n";

		[Fact]
		public void Providers_FindTheFixturesAndTestsOfAParsedFile()
		{
			using (ParsedProject project = new ParsedProject(Code))
			{
				NUnitExtension plugIn = new NUnitExtension();
				UnitTestProvider nunit24 = ParsedProject.Provider("NUnit24");
				UnitTestProvider nunit25 = ParsedProject.Provider("NUnit25");

				// 2.4 needs the fixture attribute; from 2.5 on any class that isn't abstract is a fixture.
				Assert.True(nunit24.TypeIsTestFixture(project.Type("CartTests"), project.Resolver));
				Assert.False(nunit24.TypeIsTestFixture(project.Type("PlainTests"), project.Resolver));
				Assert.True(nunit25.TypeIsTestFixture(project.Type("PlainTests"), project.Resolver));
				Assert.False(nunit25.TypeIsTestFixture(project.Type("BaseTests"), project.Resolver));

				// Test and TestCase methods are tests, with their description and the categories of
				// the method and its fixture; static and unmarked methods are not.
				TestMethodCollection tests = project.Tests(nunit24, "CartTests");
				Assert.Equal(new[] { "Adds", "Counts" }, tests.Cast<TestMethod>().Select(t => t.Name).ToArray());
				TestMethod adds = tests.Cast<TestMethod>().First();
				Assert.Equal("adds one", adds.Description);
				Assert.Equal(new[] { "Fast", "Shop" }, adds.Categories.ToArray());
				plugIn.Dispose();
			}
		}

		[Fact]
		public void Providers_ClaimTheProjectsOfTheirNUnitVersion()
		{
			using (ParsedProject v24 = new ParsedProject(Code, "nunit.framework, Version=2.4.8.0, Culture=neutral"))
			{
				NUnitExtension plugIn = new NUnitExtension();
				Assert.True(ParsedProject.Provider("NUnit24").SupportsProject(v24.Project));
				Assert.False(ParsedProject.Provider("NUnit25").SupportsProject(v24.Project));
				plugIn.Dispose();
			}
			using (ParsedProject v26 = new ParsedProject(Code, "nunit.framework, Version=2.6.4.0, Culture=neutral"))
			{
				NUnitExtension plugIn = new NUnitExtension();
				Assert.True(ParsedProject.Provider("NUnit25").SupportsProject(v26.Project));
				Assert.False(ParsedProject.Provider("NUnit30").SupportsProject(v26.Project));
				plugIn.Dispose();
			}
			using (ParsedProject v312 = new ParsedProject(Code, "nunit.framework, Version=3.12.0.0, Culture=neutral"))
			{
				NUnitExtension plugIn = new NUnitExtension();
				Assert.False(ParsedProject.Provider("NUnit30").SupportsProject(v312.Project));
				Assert.True(ParsedProject.Provider("NUnit34").SupportsProject(v312.Project));
				plugIn.Dispose();
			}
		}
	}
}
