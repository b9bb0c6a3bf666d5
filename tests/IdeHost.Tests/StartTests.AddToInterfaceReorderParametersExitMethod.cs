using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Faults in 162's jobs from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Add to Interface applies its changes with 029's default file change processor, which takes the MultiLink text
		/// commands out of the text (it left «MultiLink(F)» in the interface) and hands their places back to link.
		/// </summary>
		[Fact]
		public void AddToInterface_WritesTheMembersNameWithoutItsLinkCommand()
		{
			string solution = WriteOneFileSolution("I.cs", "interface I\n{\n  int G();\n}\nclass C : I\n{\n  public int G()\n  {\n    return 1;\n  }\n  public int F(int a)\n  {\n    return a * 2;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/I.cs:11:15", "Add to Interface").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "I.cs")));
			Assert.Contains("interface I\n{\n    int F(int a);\n    int G();\n}", text);
			Assert.DoesNotContain("«", text);
		}

		/// <summary>
		/// 162's Reorder Parameters from the keys, in a parsed solution: its session starts at the method's name (the stand-in
		/// is the foreground application for the key hint, and its buffer has compound actions), the selected first parameter
		/// moves right (the move's guard stopped a first parameter moving right and a last one moving left), and Enter
		/// commits the new order.
		/// </summary>
		[Fact]
		public void ReorderParameters_MovesTheFirstParameterRightFromTheKeys()
		{
			string solution = WriteOneFileSolution("R.cs", "class C\n{\n  public int F(int a, int b)\n  {\n    return a - b;\n  }\n  int G()\n  {\n    return F(1, 2);\n  }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Reorder Parameters", "81", "True" }, new[] { "Target Picker Move Right", "", "39", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/R.cs:3:15", "Ctrl+Shift+Q, Ctrl+Shift+Right, Enter").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "R.cs")));
			Assert.Contains("public int F(int b, int a)\n", text);
			Assert.Contains("return a - b;", text);
		}

		/// <summary>
		/// Exit Method in a method returning an int declares its result with the type's default value (044's default value
		/// generator gave null where the resolver finds no declaration of a built-in type).
		/// </summary>
		[Fact]
		public void ExitMethodContract_InitializesAnIntResultToZero()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "IntResult.cs");
			File.WriteAllText(file, "class C\n{\n  int F(C c)\n  {\n    return c.F(c);\n  }\n}");

			string text = Run(file, "SmartTagExecute", "5:5", "Exit Method").Replace("\r\n", "\n");

			Assert.Contains("        int result = 0;\n        if (c == null)\n            return result;\n", text);
		}
	}
}
