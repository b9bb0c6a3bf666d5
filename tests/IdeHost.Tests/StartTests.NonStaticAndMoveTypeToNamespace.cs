using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Make Member Non-static (Refactor_Visibilities), offered from the start on the name of a static method that
		/// nothing calls, removes its static keyword (044's Member.StaticRange, which the C# parser records).
		/// </summary>
		[Fact]
		public void MakeMemberNonStatic_RemovesTheStaticKeyword()
		{
			string solution = WriteOneFileSolution("S.cs", "class C\n{\n  static int F(int a)\n  {\n    return a * 2;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/S.cs:3:14", "Make Member Non-static");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "S.cs") + ":\nclass C\n{\n  int F(int a)\n  {\n    return a * 2;\n  }\n}", output.Replace("\r\n", "\n"));
		}

		/// <summary>
		/// 019's code fix hint plug-in (CodeFixShowPlugin, which shows the fixes of the issue under the mouse) is made and
		/// initialized by the loader from the start, with the rest of CR_CodeIssueUI.dll (the stand-in's log lists the plug-ins
		/// the loader made, Ide.Members.cs).
		/// </summary>
		[Fact]
		public void CodeFixShowPlugin_LoadsFromTheStart()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point\n{\n    int x;\n}\n");

			string output = Run(file);

			Assert.Contains("Plug-in CR_CodeIssueUI.dll: loaded", output);
			Assert.Contains("Plug-in made: CR_CodeIssueUI.CodeFixShowPlugin", _Log);
		}

		/// <summary>
		/// 162's Move Type to Namespace (Refactor_Visibilities), from the start on a type's name with the project's other
		/// namespace picked from its sub-menu: a type alone in its namespace renames the namespace; one beside another type
		/// leaves it for a namespace block of that name after it (the plug-ins' Helper).
		/// </summary>
		[Fact]
		public void MoveTypeToNamespace_RenamesItsNamespace_OrMovesTheTypeOut()
		{
			string solution = WriteOneFileSolution("U.cs", "namespace N2\n{\n  class U\n  {\n  }\n}\n");
			string file = Path.Combine(_Home, "A", "T.cs");
			File.WriteAllText(file, "namespace N1\n{\n  class T\n  {\n  }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/T.cs:3:9", "Move Type to Namespace,N2");

			Assert.Contains("Text of " + file + ":\nnamespace N2\n{\n  class T\n  {\n  }\n}\n", output.Replace("\r\n", "\n"));

			File.WriteAllText(file, "namespace N1\n{\n  class T\n  {\n  }\n  class S\n  {\n  }\n}\n");

			output = Run(solution, "SmartTagExecute", "A/T.cs:3:9", "Move Type to Namespace,N2").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\nnamespace N1\n{\n", output);
			Assert.Contains("  class S\n  {\n  }\n}\n\nnamespace N2\n{\n    class T\n    {\n    }\n}\n", output);
		}
	}
}
