using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Name Anonymous Method (Refactor_NameAnonymousMethod) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// An anonymous method given to a Func&lt;int, int&gt; becomes a method returning int at the picked target
		/// (resolving the delegate's generic type threw in 044: no type reference made a resolve point).
		/// </summary>
		[Fact]
		public void NameAnonymousMethod_WritesAMethodOfTheDelegatesReturnType()
		{
			string solution = WriteOneFileSolution("D.cs", "using System;\nclass C\n{\n    void F()\n    {\n        Func<int, int> f = delegate(int x) { return x + 1; };\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Name Anonymous Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/D.cs:6:28", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("\nclass C\n{\n    private static int NewMethod(int x)\n    {\n        return x + 1;\n    }\n    void F()\n    {\n        Func<int, int> f = NewMethod;\n    }\n}\n", output);
		}
	}
}
