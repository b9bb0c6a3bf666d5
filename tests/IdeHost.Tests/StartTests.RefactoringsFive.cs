using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Add to Interface on an auto-implemented property, Split Conditional and rollbacks to an undo marker, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Add to Interface on an auto-implemented property with a private setter adds its getter to the interface and
		/// writes the class's property again on one line (082's formatter broke the line before the setter's modifier,
		/// and before the keyword of an accessor with a modifier in a property laid out on lines).
		/// </summary>
		[Fact]
		public void AddToInterface_KeepsAnAutoImplementedPropertyOnOneLine()
		{
			string text = "interface IC\n{\n    void F();\n}\nclass C : IC\n{\n    public void F()\n    {\n    }\n    public int Y { get; private set; }\n}\n";
			string solution = WriteOneFileSolution("Ati.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/Ati.cs:10:16", "Add to Interface").Replace("\r\n", "\n");

			Assert.Contains("interface IC\n{\n    int Y { get; }\n    void F();\n}\n", output);
			Assert.Contains("    }\n    public int Y { get; private set; }\n}\n", output);
		}

		/// <summary>
		/// Split Conditional on an if whose condition joins two terms with || and whose body returns writes an if for each
		/// term, one after the other; on a C++ if joined by &amp;&amp; it writes no such ifs (the split took the terms of
		/// an AND, which doesn't keep what the code does, and was never offered on an OR).
		/// </summary>
		[Fact]
		public void SplitConditional_SplitsAnOrIntoIfsOneAfterAnother()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Or.cs");
			File.WriteAllText(file, "class C\n{\n    int F(bool a, bool b)\n    {\n        if (a || b)\n            return 1;\n        return 2;\n    }\n}\n");
			string cpp = Path.Combine(_Home, "And.cpp");
			string cppText = "int f(bool a, bool b)\n{\n\tif (a && b)\n\t{\n\t\treturn 1;\n\t}\n\treturn 2;\n}\n";
			File.WriteAllText(cpp, cppText);

			string output = Run(file, "SmartTagExecute", "5:9", "Split Conditional").Replace("\r\n", "\n");

			Assert.Contains("    {\n        if (a)\n            return 1;\n", output);
			Assert.Contains("        if (b)\n            return 1;\n        return 2;\n", output);
			Assert.Contains("Text of " + cpp + ":\n" + cppText, Run(cpp, "SmartTagExecute", "3:2", "Split Conditional").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// A rollback to an undo marker undoes the buffer's edits above it (the stand-in's undo manager served the core's
		/// interop no units and kept no units of the buffer's edits): Create Overload with a parameter unchecked in its picker
		/// (Space) writes one overload without it and leaves the method as it was; Reorder Parameters cancelled (Esc) after a
		/// move puts the parameters back.
		/// </summary>
		[Fact]
		public void RollbackToAnUndoMarker_UndoesTheEditsAboveIt()
		{
			string solution = WriteOneFileSolution("R.cs", "class C\n{\n  public int F(int a, int b)\n  {\n    return a - b;\n  }\n}");
			string file = Path.Combine(_Home, "Add.cs");
			File.WriteAllText(file, "class C\n{\n    int Add(int a, int b) { return a + b; }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Create Overload", "81", "True" }, new[] { "SmartTagExecute", "Reorder Parameters", "87", "True" }, new[] { "Target Picker Accept", "", "13", "False" },
				new[] { "Target Picker Check", "", "32", "False" }, new[] { "Target Picker Move Right", "", "39", "True" }, new[] { "Target Picker Cancel", "", "27", "False" });

			string text = Run(file, "Keys", "3:9", "Ctrl+Shift+Q, Enter, Space, Enter").Replace("\r\n", "\n");
			string output = Run(solution, "Keys", "A/R.cs:3:15", "Ctrl+Shift+W, Ctrl+Shift+Right, Esc").Replace("\r\n", "\n");

			Assert.Contains("class C\n{\n    int Add(int a)\n    {\n        int b = 0;\n        return Add(a, b);\n    }\n    int Add(int a, int b) { return a + b; }\n}\n", text);
			Assert.Contains("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\nclass C\n{\n  public int F(int a, int b)\n", output);
		}
	}
}
