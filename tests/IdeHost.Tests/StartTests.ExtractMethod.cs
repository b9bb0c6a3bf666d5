using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Extract Method (Refactor_Extractions) on the declaration of a local that the code after it uses: the new
		/// method returns the local, and the call declares it (044's filter of the names in the selection kept references
		/// only, not the locals declared there, so the local was left in the new method and undeclared at the call).
		/// </summary>
		[Fact]
		public void ExtractMethod_ReturnsALocalDeclaredInTheSelectionAndUsedAfterIt()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Twice.cs");
			File.WriteAllText(file, "class C\n{\n    int F(int a)\n    {\n        int b = a * 2;\n        return b + 1;\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Extract Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "5:9-5:23", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n    private static int GetB(int a)\n    {\n        int b = a * 2;\n        return b;\n    }\n    int F(int a)\n    {\n        int b = GetB(a);\n        return b + 1;\n    }\n}\n", output);
		}

		/// <summary>
		/// 162's Extract Method (Refactor_Extractions) on statements that use two of the method's variables: each use is
		/// linked in the new method in place, and the selection gives way to the call alone (029's text buffer keeps its
		/// references' ranges ending after their last character, so a reference after an edited one moves with the edit).
		/// </summary>
		[Fact]
		public void ExtractMethod_PassesEachVariableTheSelectionUses()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Twice.cs");
			File.WriteAllText(file, "class C\n{\n    int F(int a)\n    {\n        int b = 0;\n        b = a * 2;\n        b += 3;\n        return b + 1;\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Extract Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "6:9-7:16", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n    private static void FExtracted(int a, ref int b)\n    {\n        b = a * 2;\n        b += 3;\n    }\n    int F(int a)\n    {\n        int b = 0;\n        FExtracted(a, ref b);\n        return b + 1;\n    }\n}\n", output);
		}
	}
}
