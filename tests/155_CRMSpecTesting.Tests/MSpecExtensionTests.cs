using System.Linq;
using CR_MSpecTesting;
using DevExpress.CodeRush.Core.Testing;
using UnitTestPlugIns.Tests;
using Xunit;

namespace CR_MSpecTesting.Tests
{
	public class MSpecExtensionTests
	{
		const string Code =
			"using Machine.Specifications;\n" +
			"namespace Machine.Specifications {\n" +
			"  public delegate void It();\n" +
			"  public class SubjectAttribute : System.Attribute { public SubjectAttribute(string subject) { } }\n" +
			"  public class IgnoreAttribute : System.Attribute { public IgnoreAttribute(string reason) { } }\n" +
			"  public class BehaviorsAttribute : System.Attribute { }\n" +
			"}\n" +
			"namespace Shop.Specs {\n" +
			"  [Subject(\"Cart\")]\n" +
			"  public class when_adding_an_item {\n" +
			"    public It counts_it = () => { };\n" +
			"    internal It totals_it;\n" +
			"    [Ignore(\"later\")] public It ships_it = () => { };\n" +
			"    It keeps_it = () => { };\n" +
			"    public int items;\n" +
			"  }\n" +
			"  [Behaviors] public class CartBehaviors { public It keeps_items = () => { }; }\n" +
			"  public class Cart { public int items; }\n" +
			"}\n";

		[Fact]
		public void Providers_FindTheSpecificationsOfAParsedFile()
		{
			using (ParsedProject project = new ParsedProject(Code))
			{
				MSpecExtension plugIn = new MSpecExtension();
				UnitTestProvider mspec = ParsedProject.Provider("MSpec07");

				// A class with an It field is a context; a behaviour class and a plain class are not.
				Assert.True(mspec.TypeIsTestFixture(project.Type("when_adding_an_item"), project.Resolver));
				Assert.False(mspec.TypeIsTestFixture(project.Type("CartBehaviors"), project.Resolver));
				Assert.False(mspec.TypeIsTestFixture(project.Type("Cart"), project.Resolver));

				// The public, internal and private It fields are specifications, filed under the
				// subject; one without a body has failed, an ignored one is ignored.
				TestMethod[] specs = project.Tests(mspec, "when_adding_an_item").Cast<TestMethod>().ToArray();
				Assert.Equal(new[] { "counts_it", "totals_it", "ships_it", "keeps_it" }, specs.Select(s => s.Name).ToArray());
				Assert.Equal(new[] { "Cart" }, specs[0].Categories.ToArray());
				Assert.Equal(TestStatus.Failure, specs[1].Status);
				Assert.Equal(TestStatus.Ignored, specs[2].Status);
				plugIn.Dispose();
			}
		}

		[Fact]
		public void Providers_ClaimTheProjectsOfTheirVersion()
		{
			using (ParsedProject v06 = new ParsedProject(Code, "Machine.Specifications, Version=0.6.2.0, Culture=neutral"))
			{
				MSpecExtension plugIn = new MSpecExtension();
				Assert.True(ParsedProject.Provider("MSpec05").SupportsProject(v06.Project));
				Assert.False(ParsedProject.Provider("MSpec04").SupportsProject(v06.Project));
				Assert.False(ParsedProject.Provider("MSpec07").SupportsProject(v06.Project));
				plugIn.Dispose();
			}
			using (ParsedProject v10 = new ParsedProject(Code, "Machine.Specifications, Version=1.0.0.0, Culture=neutral"))
			{
				MSpecExtension plugIn = new MSpecExtension();
				Assert.True(ParsedProject.Provider("MSpec07").SupportsProject(v10.Project));
				Assert.False(ParsedProject.Provider("MSpec05").SupportsProject(v10.Project));
				plugIn.Dispose();
			}
		}
	}
}
