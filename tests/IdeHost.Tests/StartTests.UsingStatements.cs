using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Consolidate Using Statements (Refactor_IntroduceUsing) in a one-project solution joins a nested using of the
		/// same type into the outer one: one type for both variables (082's generator wrote each with its type), and the
		/// method's closing brace stays on a line of its own (the statement's code had no line end).
		/// </summary>
		[Fact]
		public void ConsolidateUsingStatements_DeclaresBothResourcesWithOneType()
		{
			string solution = WriteOneFileSolution("Using.cs", "using System.IO;\nclass C\n{\n    void F()\n    {\n        using (MemoryStream s = new MemoryStream())\n        {\n            using (MemoryStream t = new MemoryStream())\n            {\n                s.WriteByte(1);\n            }\n        }\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Using.cs:6:10", "Consolidate Using Statements").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Using.cs") + ":\nusing System.IO;\nclass C\n{\n    void F()\n    {\n        using (MemoryStream s = new MemoryStream(), t = new MemoryStream())\n        {\n            s.WriteByte(1);\n        }\n    }\n}\n", output);
		}

		/// <summary>
		/// Consolidate Using Statements on a nested using joins it to the one around it only, not to a later using of the
		/// same type that follows another statement.
		/// </summary>
		[Fact]
		public void ConsolidateUsingStatements_LeavesAnUnrelatedUsing()
		{
			string solution = WriteOneFileSolution("Apart.cs", "using System.IO;\nclass C\n{\n    void F()\n    {\n        using (MemoryStream s = new MemoryStream())\n        {\n            using (MemoryStream t = new MemoryStream())\n            {\n                s.WriteByte(1);\n            }\n        }\n        int k = 0;\n        using (MemoryStream u = new MemoryStream())\n        {\n            u.WriteByte(2);\n        }\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Apart.cs:8:14", "Consolidate Using Statements").Replace("\r\n", "\n");

			Assert.Contains("        using (MemoryStream s = new MemoryStream(), t = new MemoryStream())\n        {\n            s.WriteByte(1);\n        }\n        int k = 0;\n        using (MemoryStream u = new MemoryStream())\n        {\n            u.WriteByte(2);\n        }\n", output);
		}

		/// <summary>
		/// 162's Introduce Using Statement (Refactor_IntroduceUsing) in a one-project solution on the name of a local of a
		/// framework type that is disposable through its base type puts the local and the statements after it in a using
		/// block (044's types read from metadata answered Is only for the type itself, not for what it descends from, so it
		/// was never offered), with no blank line left in the block (044's snippet statement ended with a line break of its
		/// own, and the block wrote another).
		/// </summary>
		[Fact]
		public void IntroduceUsingStatement_PutsTheDisposableLocalInAUsingBlock()
		{
			string solution = WriteOneFileSolution("Stream.cs", "using System.IO;\nclass C\n{\n    void F()\n    {\n        MemoryStream s = new MemoryStream();\n        s.WriteByte(1);\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Stream.cs:6:23", "Introduce Using Statement").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Stream.cs") + ":\nusing System.IO;\nclass C\n{\n    void F()\n    {\n        using (MemoryStream s = new MemoryStream())\n        {\n            s.WriteByte(1);\n        }\n    }\n}\n", output);
		}
	}
}
