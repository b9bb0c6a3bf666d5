using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's parallel refactorings (Refactor_Parallel) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Execute Statements in Parallel imports System.Threading.Tasks, where Parallel is (it imported System.Threading).</summary>
		[Fact]
		public void ExecuteStatementsInParallel_ImportsTheNamespaceOfParallel()
		{
			string solution = WriteOneFileSolution("P.cs", "class C\n{\n    void A() { }\n    void B() { }\n    void F()\n    {\n        A();\n        B();\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:7:9-8:13", "Execute Statements in Parallel").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "P.cs") + ":\nusing System.Threading.Tasks;\nclass C\n", output);
			Assert.Contains("Parallel.Invoke(", output);
		}

		/// <summary>Execute Statement Asynchronously (StartNew) on a call statement runs the call in a task, leaves no call behind it, and waits for the task where the method offers one place only.</summary>
		[Fact]
		public void ExecuteStatementAsynchronously_ReplacesTheCallStatement()
		{
			string solution = WriteOneFileSolution("P.cs", "class C\n{\n    int A() { return 1; }\n    void F()\n    {\n        A();\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:6:9", "Execute Statement Asynchronously (StartNew)").Replace("\r\n", "\n");

			Assert.Contains("\n    void F()\n    {\n        var t = Task.Factory.StartNew(() =>\n        {\n            A();\n        });\n        t.Wait();\n    }\n}\n", output);
		}

		/// <summary>Execute Statements in Serial writes each action of Parallel.Invoke as a statement on its own line (they ran together on one).</summary>
		[Fact]
		public void ExecuteStatementsInSerial_WritesEachStatementOnItsOwnLine()
		{
			string solution = WriteOneFileSolution("P.cs", "using System.Threading.Tasks;\nclass C\n{\n    void A() { }\n    void B() { }\n    void F()\n    {\n        Parallel.Invoke(() =>\n        {\n            A();\n        }, () =>\n        {\n            B();\n        });\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:8:9", "Execute Statements in Serial").Replace("\r\n", "\n");

			Assert.Contains("\n    void F()\n    {\n        A();\n        B();\n    }\n}\n", output);
		}
	}
}
