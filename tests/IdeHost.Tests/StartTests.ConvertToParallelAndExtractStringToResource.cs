using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Convert to Parallel (Refactor_Parallel) and Extract String to Resource (Refactor_Resources) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Convert to Parallel, on a for loop of a project targeting 4.5, makes it a Parallel.For call.</summary>
		[Fact]
		public void ConvertToParallel_MakesAForLoopAParallelFor()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net45</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "P.cs"), "class C\n{\n  void F(int[] a)\n  {\n    for (int i = 0; i < 10; i++)\n      a[i] = i;\n  }\n}");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A\\A.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:5:6", "Convert to Parallel");

			Assert.Contains("Parallel.For(0, 10, i =>", output);
			Assert.DoesNotContain("for (int i", output);
		}

		/// <summary>
		/// Extract String to Resource, on a literal of a project with no resource file, makes Resources.resx (from the IDE's
		/// item template) holding the string, and reads it through the class the resource designer writes.
		/// </summary>
		[Fact]
		public void ExtractStringToResource_MovesTheStringToANewResourceFile()
		{
			string solution = WriteOneFileSolution("S.cs", "namespace A\n{\n  class C\n  {\n    string F()\n    {\n      return \"Hello\";\n    }\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/S.cs:7:15", "Extract String to Resource");

			string resx = Path.Combine(_Home, "A", "Resources.resx");
			Assert.True(File.Exists(resx), output);
			Assert.Contains("<value>Hello</value>", File.ReadAllText(resx));
			// The call reads it through the designer's class, found in its project file's parsed copy.
			Assert.Contains("return A.Resources.Hello;", output);
			Assert.DoesNotContain("ResourceManager resources", output);
			string designer = File.ReadAllText(Path.Combine(_Home, "A", "Resources.Designer.cs"));
			Assert.Contains("internal static System.Resources.ResourceManager ResourceManager", designer);
			// The plug-in saves the item and runs its custom tool again (through its embedded VSProjectItem), so the designer gets the string.
			Assert.Contains("internal static string Hello", designer);
			Assert.Contains("ResourceManager.GetString(\"Hello\", resourceCulture)", designer);
		}
	}
}
