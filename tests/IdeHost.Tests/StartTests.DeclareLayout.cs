using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The layout of the members that the declare providers write into a type with no members, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Method into a type with no members writes the stub at the type's code block start, which the language's
		/// formatter lays out: the stub takes the member indent, in C# (three-line class, in a namespace too) and Visual Basic.
		/// </summary>
		[Fact]
		public void DeclareMethod_IntoAnEmptyTypeTakesTheMemberIndent()
		{
			string calc = ApplyInFile("Calc.cs", "class Calc\n{\n}\nclass User\n{\n    int M()\n    {\n        return new Calc().Add(1, 2);\n    }\n}\n", "8:27", "Declare Method");
			string nested = ApplyInFile("Nested.cs", "namespace N\n{\n    class Calc\n    {\n    }\n    class User\n    {\n        int M()\n        {\n            return new Calc().Add(1, 2);\n        }\n    }\n}\n", "10:31", "Declare Method");
			string basic = ApplyInFile("Calc.vb", "Class Calc\nEnd Class\nClass User\n    Function M() As Integer\n        Return New Calc().Add(1, 2)\n    End Function\nEnd Class\n", "5:27", "Declare Method");

			Assert.Contains("class Calc\n{\n    public int Add(int param1, int param2)\n    {\n        throw new System.NotImplementedException();\n    }\n}\n", calc);
			Assert.Contains("    class Calc\n    {\n        public int Add(int param1, int param2)\n        {\n            throw new System.NotImplementedException();\n        }\n    }\n", nested);
			Assert.Contains("Class Calc\n    Public Function Add(ByVal param1 As Integer, ByVal param2 As Integer) As Integer\n        Throw New System.NotImplementedException\n    End Function\nEnd Class\n", basic);
		}

		/// <summary>
		/// Code declared into a one-line type or enum is laid out to the end of the inserted range's last line: the closing
		/// brace that followed the range there goes to a line of its own (it stayed after the last element or member).
		/// </summary>
		[Fact]
		public void DeclareIntoAOneLineType_PutsTheClosingBraceOnItsOwnLine()
		{
			string element = ApplyInFile("Shade.cs", "enum Shade { Dark }\nclass C\n{\n    void M()\n    {\n        Shade s = Shade.Light;\n    }\n}\n", "6:25", "Declare Enum Element");
			string property = ApplyInFile("Total.cs", "class Calc { }\nclass User\n{\n    void M(Calc c)\n    {\n        int t = c.Total;\n    }\n}\n", "6:19", "Declare Property");

			Assert.Contains("enum Shade\n{\n    Dark,\n    Light\n}\nclass C\n", element);
			Assert.Contains("class Calc\n{\n    public int Total\n    {\n        get\n        {\n            throw new NotImplementedException();\n        }\n    }\n}\nclass User\n", property);
		}
	}
}
