using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The start with a solution: the core sees its projects, and 056 loads its version build.</summary>
	public partial class StartTests
	{
		[Fact]
		public void OpensASolution_TheCoreListsItsProjects()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			Directory.CreateDirectory(Path.Combine(_Home, "B"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "Point.cs"), "namespace A { public class Point { } }");
			File.WriteAllText(Path.Combine(_Home, "B", "B.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><Compile Include=\"Shape.cs\" /><Compile Include=\"Circle.cs\" /></ItemGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "B", "Shape.cs"), "namespace B { public abstract class Shape { } }");
			File.WriteAllText(Path.Combine(_Home, "B", "Circle.cs"), "namespace B { public class Circle : Shape { } }");
			string solution = Path.Combine(_Home, "Two.sln");
			File.WriteAllText(solution,
				"Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A\\A.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n" +
				"Project(\"{2150E333-8FDC-42A3-9474-1A3956D46DE8}\") = \"Docs\", \"Docs\", \"{44444444-4444-4444-4444-444444444444}\"\nEndProject\n" +
				"Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"B\", \"B\\B.csproj\", \"{22222222-2222-2222-2222-222222222222}\"\nEndProject\n");

			string output = Run(solution);

			Assert.Contains("Loaded 'DevExpress.CodeRush.VSCore10", _Log);
			Assert.Contains("Project A (1 files)", output);
			Assert.Contains("Project B (2 files)", output);
			Assert.DoesNotContain("Project Docs", output);
		}
	}
}
