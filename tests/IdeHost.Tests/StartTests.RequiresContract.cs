using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Requires Contract (Refactor_CreateMethodContract), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Requires Contract at a method's first statement writes a precondition for a parameter that has only an
		/// invariant, and writes none for a parameter that a precondition checks already.
		/// </summary>
		[Fact]
		public void RequiresContract_ChecksAParameterWithoutAPrecondition_NotOneRequiredAlready()
		{
			const string text = "using System.Diagnostics.Contracts;\nclass C\n{\n  int F(C c)\n  {\n    Contract.Invariant(c != null);\n    return c.F(c);\n  }\n  int G(C c)\n  {\n    Contract.Requires(c != null);\n    return c.G(c);\n  }\n}\n";
			string solution = WriteOneFileSolution("Requires.cs", text);
			string file = Path.Combine(_Home, "A", "Requires.cs");

			Assert.Contains("    {\n        Contract.Requires(c != null, \"c is null.\");\n        Contract.Invariant(c != null);\n", Run(solution, "SmartTagExecute", "A/Requires.cs:6:5", "Requires Contract").Replace("\r\n", "\n"));

			File.WriteAllText(file, text);
			Assert.Contains("Text of " + file + ":\n" + text, Run(solution, "SmartTagExecute", "A/Requires.cs:11:5", "Requires Contract").Replace("\r\n", "\n"));
		}
	}
}
