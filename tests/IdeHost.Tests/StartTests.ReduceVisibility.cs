using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>A solution of one project holding the file; returns the solution's path.</summary>
		string WriteOneFileSolution(string fileName, string text)
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", fileName), text);
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A\\A.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			return solution;
		}

		/// <summary>
		/// 162's Reduce Visibility (Refactor_Visibilities) is offered, once the solution is parsed, on the name of a public
		/// method that nothing calls, and makes it private (044's AccessSpecifiedElement.ValidVisibilities).
		/// </summary>
		[Fact]
		public void ReduceVisibility_MakesAnUncalledPublicMethodPrivate()
		{
			string solution = WriteOneFileSolution("R.cs", "class C\n{\n  public int F(int a)\n  {\n    return a * 2;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/R.cs:3:15", "Reduce Visibility");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\nclass C\n{\n  private int F(int a)\n  {\n    return a * 2;\n  }\n}", output.Replace("\r\n", "\n"));
		}
	}
}
