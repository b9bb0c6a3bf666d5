using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Keys pressed and text typed in an open file, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>A binding of the shortcuts options page (IDE\Shortcuts), as the page's folders keep them: Header and Command0.</summary>
		void WriteShortcut(string command, string parameters, int keyCode, bool ctrl, bool shift)
		{
			string settings = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "Settings");
			foreach (string root in new[] { settings, Path.Combine(settings, "Schemes", "FrictionFree") })
			{
				Directory.CreateDirectory(Path.Combine(root, "IDE"));
				File.WriteAllText(Path.Combine(root, "IDE", "Shortcuts.xml"), "<!--This is a ZenmeRix settings file-->\n<Page Name=\"Shortcuts\">\n <Language Name=\"*Neutral*\">\n"
					+ "  <Section Name=\"Header\">\n   <Option Name=\"Count\" Value=\"1\" />\n  </Section>\n"
					+ "  <Section Name=\"Command0\">\n   <Option Name=\"Command\" Value=\"" + command + "\" />\n   <Option Name=\"Parameters\" Value=\"" + parameters + "\" />\n"
					+ "   <Option Name=\"Key1.KeyCode\" Value=\"" + keyCode + "\" />\n   <Option Name=\"Key1.Ctrl\" Value=\"" + ctrl + "\" />\n   <Option Name=\"Key1.Shift\" Value=\"" + shift + "\" />\n  </Section>\n"
					+ " </Language>\n</Page>");
			}
		}

		[Fact]
		public void AKeyBoundToSmartTagExecute_InlinesTheTempAtTheCaret()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Temp.cs");
			File.WriteAllText(file, "class C\n{\n  int F(int a)\n  {\n    int x = a + 2;\n    return x * 3;\n  }\n}");
			WriteShortcut("SmartTagExecute", "Inline Temp", 'I', true, true);
			// 132's action is available from a key in a language an installed product supports (152's: all of them).
			string modules = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "ProductModules");
			Directory.CreateDirectory(modules);
			File.Copy(Path.Combine(Path.GetDirectoryName(HostPath), "../../../../152_CRProductModule/bin/Debug/CRProductModule.dll"), Path.Combine(modules, "CRProductModule.dll"));

			// The key reaches the core's hook monitor; 130's engine runs the action bound to it.
			string output = Run(file, "Keys", "5:9", "Ctrl+Shift+I");

			Assert.Contains("Pressed Ctrl+Shift+I.", output);
			Assert.Contains("Text of " + file + ":\nclass C\n{\n  int F(int a)\n  {\n    return (a + 2) * 3;\n  }\n}", output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void TypedText_IsInsertedAtTheCaret()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Typed.cs");
			File.WriteAllText(file, "class C\n{\n  void F(int x)\n  {\n    \n  }\n}");

			string output = Run(file, "Keys", "5:5", "x = 1;");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n  void F(int x)\n  {\n    x = 1;\n  }\n}", output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void AnUnboundShortcut_ChangesNothing_AndEnterBreaksTheLineKeepingItsIndent()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Break.cs");
			File.WriteAllText(file, "class C\n{\n  void F() { G(); }\n}");

			string output = Run(file, "Keys", "3:14", "Ctrl+Shift+I, Enter");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n  void F() { \n  G(); }\n}", output.Replace("\r\n", "\n"));
		}

		/// <summary>A solution of one NUnit project with a fixture; gives the solution's path.</summary>
		string WriteTestSolution()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "Ut"));
			File.WriteAllText(Path.Combine(_Home, "Ut", "Ut.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup><ItemGroup><PackageReference Include=\"NUnit\" Version=\"3.14.0\" /></ItemGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "Ut", "Fixture.cs"), "using NUnit.Framework;\nnamespace Ut\n{\n  [TestFixture]\n  public class Fixture\n  {\n    [Test]\n    public void Passes() { Assert.AreEqual(2, 1 + 1); }\n  }\n}");
			string solution = Path.Combine(_Home, "Ut.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Ut\", \"Ut\\Ut.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			return solution;
		}

		[Fact]
		public void TheUnitTestRunnersCommands_AreTheIdesCommands()
		{
			Directory.CreateDirectory(_Home);

			// 018's service loads under Mono (its tooltips' WPF inlines have their stand-in), so its actions register with the IDE.
			string output = Run(WriteTestSolution(), "UnitTestsRunSolution");

			Assert.Contains("Ran CodeRush.UnitTestsRunSolution.", output);
		}

		[Fact]
		public void InASolution_TheCaretNamesAFileOfIt_WhichOpensThere()
		{
			Directory.CreateDirectory(_Home);
			string solution = WriteTestSolution();

			string output = Run(solution, "Keys", "Ut/Fixture.cs:8:5", "[Explicit] ");

			Assert.Contains("Text of " + Path.Combine(_Home, "Ut", "Fixture.cs") + ":\n", output.Replace("\r\n", "\n"));
			Assert.Contains("    [Test]\n    [Explicit] public void Passes()", output.Replace("\r\n", "\n"));
		}
	}
}
