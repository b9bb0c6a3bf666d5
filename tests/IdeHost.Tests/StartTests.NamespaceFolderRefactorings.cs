using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's namespace and folder refactorings (Refactor_Visibilities) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>A solution of project P (root namespace Root) holding one file at <paramref name="folder"/>.</summary>
		string WriteFolderSolution(string folder, string text)
		{
			Directory.CreateDirectory(Path.Combine(_Home, "P", folder));
			File.WriteAllText(Path.Combine(_Home, "P", "P.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework><RootNamespace>Root</RootNamespace></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "P", folder, "F.cs"), text);
			string solution = Path.Combine(_Home, "P.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"P\", \"P\\P.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			return solution;
		}

		/// <summary>Rename Namespace to Match Folder Structure, on namespace X of a file in folder A/B, names it Root.A.B.</summary>
		[Fact]
		public void RenameNamespaceToMatchFolderStructure_NamesItAfterTheFolders()
		{
			string solution = WriteFolderSolution(Path.Combine("A", "B"), "namespace X\n{\n  public class C\n  {\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "P/A/B/F.cs:1:11", "Rename Namespace to Match Folder Structure");

			Assert.Contains("Text of " + Path.Combine(_Home, "P", "A", "B", "F.cs") + ":\nnamespace Root.A.B\n{", output.Replace("\r\n", "\n"));
		}

		/// <summary>Move File to Matching Folder, on namespace Root.A.B of a file at the project's top, moves it to A/B.</summary>
		[Fact]
		public void MoveFileToMatchingFolder_MovesTheFileToTheNamespacesFolder()
		{
			string solution = WriteFolderSolution("", "namespace Root.A.B\n{\n  public class C\n  {\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "P/F.cs:1:16", "Move File to Matching Folder");

			Assert.True(File.Exists(Path.Combine(_Home, "P", "A", "B", "F.cs")), output);
			Assert.False(File.Exists(Path.Combine(_Home, "P", "F.cs")), output);
		}
	}
}
