using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's Code_Inversion providers from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Use Equality Operator on an Equals call whose argument binds no tighter than the comparison writes the argument
		/// in parentheses, in C# and Visual Basic; an argument that binds tighter is written as it stands.
		/// </summary>
		[Fact]
		public void UseEqualityOperator_KeepsTheGroupingOfTheArgument()
		{
			string text = RunOnFile("Eq.cs", "class C\n{\n    bool F(string a, string b, bool c)\n    {\n        return c && !(a + \"x\").Equals(b ?? \"y\");\n    }\n}\n",
				"SmartTagExecute", "5:33", "Use Equality Operator");
			Assert.Contains("        return c && (a + \"x\") != (b ?? \"y\");\n", text);

			text = RunOnFile("Eq.cs", "class C\n{\n    bool F(int i, int j)\n    {\n        return i.Equals(j + 1);\n    }\n}\n",
				"SmartTagExecute", "5:18", "Use Equality Operator");
			Assert.Contains("        return i == j + 1;\n", text);

			text = RunOnFile("Eq.vb", "Module M\n    Function F(ByVal c As Boolean, ByVal i As Integer, ByVal j As Integer) As Boolean\n        Return c.Equals(i = j OrElse i > 2)\n    End Function\nEnd Module\n",
				"SmartTagExecute", "3:18", "Use Equality Operator");
			Assert.Contains("        Return c = (i = j OrElse i > 2)\n", text);
		}
	}
}
