using System.Linq;
using CR_MbUnitTesting;
using DevExpress.CodeRush.Core.Testing;
using UnitTestPlugIns.Tests;
using Xunit;

namespace CR_MbUnitTesting.Tests
{
	public class MbUnitExtensionTests
	{
		const string Code =
			"using MbUnit.Framework;\n" +
			"namespace MbUnit.Framework {\n" +
			"  public class TestFixtureAttribute : System.Attribute { }\n" +
			"  public class TestAttribute : System.Attribute { public TestAttribute() { } public TestAttribute(string description) { } }\n" +
			"  public class RepeatTestAttribute : System.Attribute { public RepeatTestAttribute(int count) { } }\n" +
			"  public class RowAttribute : System.Attribute { public RowAttribute(int value) { } }\n" +
			"  public class TestCategoryAttribute : System.Attribute { public TestCategoryAttribute(string name) { } }\n" +
			"  public class CategoryAttribute : System.Attribute { public CategoryAttribute(string name) { } }\n" +
			"}\n" +
			"namespace Shop.Tests {\n" +
			"  [TestFixture, TestCategory(\"Shop\"), Category(\"Shop3\")]\n" +
			"  public class CartTests {\n" +
			"    [Test(\"adds one\"), TestCategory(\"Fast\")] public void Adds() { }\n" +
			"    [Test, RepeatTest(3)] public void Repeats() { }\n" +
			"    [Row(1)] public void Counts(int a) { }\n" +
			"  }\n" +
			"  [Row(1)] public class RowTests : CartTests { }\n" +
			"  [TestFixture] class HiddenTests { }\n" +
			"}\n";

		[Fact]
		public void Providers_FindTheFixturesAndTestsOfAParsedFile()
		{
			using (ParsedProject project = new ParsedProject(Code))
			{
				MbUnitExtension plugIn = new MbUnitExtension();
				UnitTestProvider mbUnit2 = ParsedProject.Provider("MbUnit24");
				UnitTestProvider mbUnit3 = ParsedProject.Provider("MbUnit32");

				// Only public classes are fixtures; MbUnit 3 takes its data fixtures too.
				Assert.True(mbUnit2.TypeIsTestFixture(project.Type("CartTests"), project.Resolver));
				Assert.False(mbUnit2.TypeIsTestFixture(project.Type("HiddenTests"), project.Resolver));
				Assert.False(mbUnit2.TypeIsTestFixture(project.Type("RowTests"), project.Resolver));
				Assert.True(mbUnit3.TypeIsTestFixture(project.Type("RowTests"), project.Resolver));

				// MbUnit 2.4 skips repeated tests and reads the description from the attribute's text.
				TestMethod adds = project.Tests(mbUnit2, "CartTests").Cast<TestMethod>().Single();
				Assert.Equal("Adds", adds.Name);
				Assert.Equal("adds one", adds.Description);
				Assert.Equal(new[] { "Fast", "Shop" }, adds.Categories.ToArray());

				// MbUnit 3 also takes data-driven methods, as candidates resolved at run time.
				TestMethod[] tests = project.Tests(mbUnit3, "CartTests").Cast<TestMethod>().ToArray();
				Assert.Equal(new[] { "Adds", "Repeats", "Counts" }, tests.Select(t => t.Name).ToArray());
				Assert.IsType<TestMethod>(tests[0]);
				Assert.IsType<TestMethodCandidate>(tests[2]);
				Assert.Equal(new[] { "Shop3" }, tests[0].Categories.ToArray());
				plugIn.Dispose();
			}
		}
	}
}
