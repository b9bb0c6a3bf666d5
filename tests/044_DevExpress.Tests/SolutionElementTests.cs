using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class SolutionElementTests
	{
		[Fact]
		public void RemovingOneOfTwoSameNamedProjectsKeepsTheOtherFoundByName()
		{
			// Two projects named Shop in different folders; the name finds the one added first.
			SolutionElement solution = new SolutionElement("Test");
			ProjectElement first = new ProjectElement("Shop", "/src/a/Shop.csproj");
			ProjectElement second = new ProjectElement("Shop", "/src/b/Shop.csproj");
			solution.AddProject(first);
			solution.AddProject(second);
			Assert.Same(first, solution.GetProject("Shop"));

			solution.RemoveProject(second);
			Assert.Same(first, solution.GetProject("Shop"));
			Assert.Null(solution.GetProjectByFullName("/src/b/Shop.csproj"));
		}
	}
}
