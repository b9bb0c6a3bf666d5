using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// Keys bound to commands (an installed product module enables them), as the user's shortcuts give them.
		/// </summary>
		void WriteShortcuts(params string[][] commands)
		{
			string sections = string.Empty;
			for (int i = 0; i < commands.Length; i++)
				sections += "  <Section Name=\"Command" + i + "\">\n   <Option Name=\"Command\" Value=\"" + commands[i][0] + "\" />\n   <Option Name=\"Parameters\" Value=\"" + commands[i][1] + "\" />\n"
					+ "   <Option Name=\"Key1.KeyCode\" Value=\"" + commands[i][2] + "\" />\n   <Option Name=\"Key1.Ctrl\" Value=\"" + commands[i][3] + "\" />\n   <Option Name=\"Key1.Shift\" Value=\"" + commands[i][3] + "\" />\n  </Section>\n";
			string settings = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "Settings");
			foreach (string root in new[] { settings, Path.Combine(settings, "Schemes", "FrictionFree") })
			{
				Directory.CreateDirectory(Path.Combine(root, "IDE"));
				File.WriteAllText(Path.Combine(root, "IDE", "Shortcuts.xml"), "<!--This is a ZenmeRix settings file-->\n<Page Name=\"Shortcuts\">\n <Language Name=\"*Neutral*\">\n"
					+ "  <Section Name=\"Header\">\n   <Option Name=\"Count\" Value=\"" + commands.Length + "\" />\n  </Section>\n" + sections + " </Language>\n</Page>");
			}
			string modules = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "ProductModules");
			Directory.CreateDirectory(modules);
			File.Copy(Path.Combine(Path.GetDirectoryName(HostPath), "../../../../152_CRProductModule/bin/Debug/CRProductModule.dll"), Path.Combine(modules, "CRProductModule.dll"));
		}

		/// <summary>
		/// 162's Replace Temp with Query (Refactor_Temps/ReplaceTempWithQuery) is offered at a local from the start: the
		/// target picker it starts takes Enter, and the local's initial value becomes a method that its use calls.
		/// </summary>
		[Fact]
		public void ReplaceTempWithQuery_ExtractsTheInitialValueIntoAMethodAtThePickedTarget()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Query.cs");
			File.WriteAllText(file, "class C\n{\n  int F(int a)\n  {\n    int x = a + 2;\n    return x * 3;\n  }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Replace Temp with Query", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "5:9", "Ctrl+Shift+Q, Enter");

			string text = output.Replace("\r\n", "\n");
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.DoesNotContain("int x = a + 2;", text);
			Assert.Contains("\n    private int GetX(int a)\n    {\n        return a + 2;\n    }\n", text);
			Assert.Contains("return GetX(a) * 3;", text);
		}

		/// <summary>162's Make Member Static (Refactor_Visibilities) is offered on a method's name from the start and writes the keyword after its visibility.</summary>
		[Fact]
		public void MakeMemberStatic_WritesTheKeywordAfterTheVisibility()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Static.cs");
			File.WriteAllText(file, "class C\n{\n  public int F(int a)\n  {\n    return a * 2;\n  }\n}");

			string output = Run(file, "SmartTagExecute", "3:15", "Make Member Static");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n  public static int F(int a)\n  {\n    return a * 2;\n  }\n}", output.Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Remove Redundant Type Specification (162's Refactor_RemoveRedundantElement) writes the lambda with implicitly typed
		/// parameters: the parameter its copy's list is given takes the old one's place among the copy's nodes (044's ParameterList).
		/// </summary>
		[Fact]
		public void RemoveRedundantTypeSpecification_WritesTheLambdasParametersWithoutTheirTypes()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Lambda.cs");
			File.WriteAllText(file, "using System;\nclass C\n{\n  void F()\n  {\n    Func<int, int> f = (int x) => x + 1;\n  }\n}");

			string output = Run(file, "SmartTagExecute", "6:26", "Remove Redundant Type Specification");

			string text = output.Replace("\r\n", "\n");
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.Contains("Func<int, int> f = x => x + 1;\n  }\n}", text);
		}

		/// <summary>
		/// 162's Update Obsolete Reference (Refactor_Visibilities) is offered on a call of a member whose Obsolete attribute
		/// says "Use ...", and writes the named member in its place (without the literal's closing quote); not on another call.
		/// </summary>
		[Fact]
		public void UpdateObsoleteReference_WritesTheMemberTheAttributeNames()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Obsolete.cs");
			string text = "using System;\nclass C\n{\n  [Obsolete(\"Use G\")]\n  public int F() { return 1; }\n  public int G() { return 2; }\n  int H()\n  {\n    return F() + G();\n  }\n}";
			File.WriteAllText(file, text);

			Assert.Contains("Text of " + file + ":\n" + text, Run(file, "SmartTagExecute", "9:18", "Update Obsolete Reference").Replace("\r\n", "\n"));
			string output = Run(file, "SmartTagExecute", "9:12", "Update Obsolete Reference");

			Assert.Contains("Text of " + file + ":\n" + text.Replace("return F() + G();", "return G() + G();"), output.Replace("\r\n", "\n"));
		}
	}
}
