using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The layout of what the declare providers write into a one-line type and into a new enum, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Method (162's Create Method Stub) into a one-line class with a member, at the picker's target after that
		/// member: the target is on the line of the class's end, where the formatter lays the class out over lines (the stub
		/// was aligned to the target's column and the closing brace stayed on its last line).
		/// </summary>
		[Fact]
		public void DeclareMethod_IntoAOneLineClassLaysTheClassOut()
		{
			string solution = WriteOneFileSolution("D.cs", "class C { int x; }\nclass U\n{\n    void M()\n    {\n        new C().G(1);\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string text = TextOf(Run(solution, "Keys", "A/D.cs:6:18", "Ctrl+Shift+Q, Enter"), "D.cs");

			Assert.Contains(":\nclass C\n{\n    int x;\n    public void G(int param1)\n    {\n        throw new System.NotImplementedException();\n    }\n}\nclass U\n", text);
		}

		/// <summary>
		/// Declare Enum declares the element its use names on the new enum's blank caret line, leaving no blank line before
		/// the closing brace.
		/// </summary>
		[Fact]
		public void DeclareEnum_LeavesNoBlankLineBeforeTheClosingBrace()
		{
			string solution = WriteOneFileSolution("E.cs", "class U\n{\n    void M()\n    {\n        Shade s = Shade.Dark;\n    }\n}\n");

			string declared = TextOf(Run(solution, "SmartTagExecute", "A/E.cs:5:9", "Declare Enum"), "Shade.cs");

			Assert.Contains("public enum Shade\n{\n    Dark\n}", declared);
		}
	}
}
