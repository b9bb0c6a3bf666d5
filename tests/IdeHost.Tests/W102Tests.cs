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
		/// the loader made, Ide.W102.cs).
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
	}
}
