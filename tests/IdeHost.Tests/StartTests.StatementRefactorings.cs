using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's statement refactorings (Refactor_Statements, Refactor_WidenScope) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Lock to Try/Finally, Widen Scope and Widen Scope (promote to field, its picker taking Enter) put what they write
		/// before a statement or a member on a line of its own: the plug-ins took the generated element to end with a line
		/// break, which the C# generator does not write.
		/// </summary>
		[Fact]
		public void LockToTryFinallyAndWidenScope_WriteWhatTheyPutBeforeOnALineOfItsOwn()
		{
			Directory.CreateDirectory(_Home);
			string locked = Path.Combine(_Home, "Locked.cs");
			File.WriteAllText(locked, "class C\n{\n    object o = new object();\n    int n;\n    void F()\n    {\n        lock (o)\n        {\n            n++;\n        }\n    }\n}");
			string widened = Path.Combine(_Home, "Widened.cs");
			File.WriteAllText(widened, "class C\n{\n    int F(bool b)\n    {\n        if (b)\n        {\n            int t = 5;\n            return t;\n        }\n        return 0;\n    }\n}");

			Assert.Contains("    {\n        System.Threading.Monitor.Enter(o);\n        try\n        {\n            n++;\n", Run(locked, "SmartTagExecute", "7:9", "Lock to Try/Finally").Replace("\r\n", "\n"));
			Assert.Contains("    {\n        int t = 5;\n        if (b)\n", Run(widened, "SmartTagExecute", "7:17", "Widen Scope").Replace("\r\n", "\n"));
			string promoted = Path.Combine(_Home, "Promoted.cs");
			File.WriteAllText(promoted, "class C\n{\n    int F(int x)\n    {\n        int a = x + 1;\n        return a * 2;\n    }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Widen Scope (promote to field)", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });
			Assert.Contains("{\n    private int a;\n    int F(int x)\n    {\n        a = x + 1;\n", Run(promoted, "Keys", "5:13", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Using to Try/Finally declares the variable on a line of its own before the try, and its finally disposes it only
		/// when it is not null: the inverted null check, simplified, is the opposite comparison.
		/// </summary>
		[Fact]
		public void UsingToTryFinally_DeclaresTheVariableBeforeTheTryAndChecksItIsNotNull()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Using.cs");
			File.WriteAllText(file, "using System.IO;\nclass C\n{\n    int n;\n    void G()\n    {\n        using (StreamReader r = new StreamReader(\"a.txt\"))\n        {\n            n = r.Read();\n        }\n    }\n}");

			string text = Run(file, "SmartTagExecute", "7:9", "Using to Try/Finally").Replace("\r\n", "\n");

			Assert.Contains("    {\n        StreamReader r = new StreamReader(\"a.txt\");\n        try\n", text);
			Assert.Contains("            if (r != null)\n                r.Dispose();\n", text);
		}
	}
}
