using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's statement refactorings (Refactor_Statements, Refactor_WidenScope) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Lock to Try/Finally and Widen Scope put the statement they write before another on a line of its own: the plug-ins
		/// took the generated statement to end with a line break, which the C# generator does not write.
		/// </summary>
		[Fact]
		public void LockToTryFinallyAndWidenScope_WriteTheStatementBeforeOnALineOfItsOwn()
		{
			Directory.CreateDirectory(_Home);
			string locked = Path.Combine(_Home, "Locked.cs");
			File.WriteAllText(locked, "class C\n{\n    object o = new object();\n    int n;\n    void F()\n    {\n        lock (o)\n        {\n            n++;\n        }\n    }\n}");
			string widened = Path.Combine(_Home, "Widened.cs");
			File.WriteAllText(widened, "class C\n{\n    int F(bool b)\n    {\n        if (b)\n        {\n            int t = 5;\n            return t;\n        }\n        return 0;\n    }\n}");

			Assert.Contains("    {\n        System.Threading.Monitor.Enter(o);\n        try\n        {\n            n++;\n", Run(locked, "SmartTagExecute", "7:9", "Lock to Try/Finally").Replace("\r\n", "\n"));
			Assert.Contains("    {\n        int t = 5;\n        if (b)\n", Run(widened, "SmartTagExecute", "7:17", "Widen Scope").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Using to Try/Finally declares the variable on a line of its own before the try, and its finally disposes it only
		/// when it is not null: the C# generator wrote the inverted null check without parentheses (!r == null).
		/// </summary>
		[Fact]
		public void UsingToTryFinally_DeclaresTheVariableBeforeTheTryAndChecksItIsNotNull()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Using.cs");
			File.WriteAllText(file, "using System.IO;\nclass C\n{\n    int n;\n    void G()\n    {\n        using (StreamReader r = new StreamReader(\"a.txt\"))\n        {\n            n = r.Read();\n        }\n    }\n}");

			string text = Run(file, "SmartTagExecute", "7:9", "Using to Try/Finally").Replace("\r\n", "\n");

			Assert.Contains("    {\n        StreamReader r = new StreamReader(\"a.txt\");\n        try\n", text);
			Assert.Contains("            if (!(r == null))\n                r.Dispose();\n", text);
		}
	}
}
