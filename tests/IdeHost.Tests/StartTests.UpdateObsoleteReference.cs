using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Update Obsolete Reference (Refactor_Visibilities) on a call of a method marked [Obsolete("Use Bar")], in a
		/// one-project solution, calls the method the attribute names: it reads the attribute's argument from the solution's
		/// lite model, where a literal keeps the text it is written with as its name.
		/// </summary>
		[Fact]
		public void UpdateObsoleteReference_CallsTheMethodTheAttributeNames()
		{
			string solution = WriteOneFileSolution("O.cs", "using System;\nclass C\n{\n    [Obsolete(\"Use Bar\")]\n    public int Foo() { return 1; }\n    public int Bar() { return 2; }\n    int F()\n    {\n        return Foo() + 1;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/O.cs:9:17", "Update Obsolete Reference").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "O.cs") + ":\nusing System;\nclass C\n{\n    [Obsolete(\"Use Bar\")]\n    public int Foo() { return 1; }\n    public int Bar() { return 2; }\n    int F()\n    {\n        return Bar() + 1;\n    }\n}\n", output);
		}
	}
}
