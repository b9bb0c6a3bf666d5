using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Widen Scope (promote constant) (Refactor_PromoteConstantToClass) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>A local constant becomes a constant of its class, on a line of its own before the first member (it ran into that member's line).</summary>
		[Fact]
		public void WidenScopePromoteConstant_PutsTheConstantOnItsOwnLine()
		{
			string solution = WriteOneFileSolution("K.cs", "class C\n{\n    int F()\n    {\n        const int Size = 10;\n        return Size * 2;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/K.cs:5:19", "Widen Scope (promote constant)").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "K.cs") + ":\nclass C\n{\n    private const int Size = 10;\n    int F()\n    {\n        return Size * 2;\n    }\n}\n", output);
		}
	}
}
