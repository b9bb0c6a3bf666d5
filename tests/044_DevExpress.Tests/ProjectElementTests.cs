using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class ProjectElementTests
	{
		[Fact]
		public void ProjectFindsItsSolutionOnlyOnceItJoinsOne()
		{
			// A project loads its files before it joins the solution; asking for its solution
			// then must not go round from the project to itself.
			ProjectElement project = new ProjectElement("App", "/src/App/App.csproj");
			Assert.Null(project.Solution);

			SolutionElement solution = new SolutionElement("Test");
			solution.AddProject(project);
			Assert.Same(solution, project.Solution);
		}

		[Fact]
		public void DefinesListSymbolsAddedAfterTheyWereRead()
		{
			ProjectElement project = new ProjectElement("App", "/src/App/App.csproj");
			project.SetDefinesCore(new[] { "DEBUG" });
			Assert.Equal(new[] { "DEBUG" }, project.Defines);

			project.SetDefinesCore(new[] { "TRACE" });
			Assert.Equal(new[] { "DEBUG", "TRACE" }, project.Defines);
		}
	}
}
