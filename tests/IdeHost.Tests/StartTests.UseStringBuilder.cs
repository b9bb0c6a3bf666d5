using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Use StringBuilder from the start, where 044 finds an initialized local's uses.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Use StringBuilder, on a selection from a string local's declaration to its last use, makes the local a
		/// StringBuilder: its concatenation an Append and its read a ToString(). Not offered where a use passes the
		/// local by ref (the plug-in's rule: a call may write the string).
		/// </summary>
		[Fact]
		public void UseStringBuilder_AppendsWhereTheLocalWasConcatenated_NotWhereItIsPassedByRef()
		{
			string body = "    string s = \"\";\n    foreach (string item in items)\n      s += item;\n";
			string text = "class C\n{\n  void G(ref string t)\n  {\n  }\n  string F(string[] items)\n  {\n" + body + "    return s;\n  }\n}\n";

			string result = TrimLines(TextAfterRefactoringInSolution("B.cs", text, "8:1-11:14", "Use StringBuilder"));

			Assert.Contains("\nSystem.Text.StringBuilder sb = new System.Text.StringBuilder();\nforeach (string item in items)\nsb.Append(item);\nreturn sb.ToString();\n", result);

			string byRef = text.Replace(body, body + "    G(ref s);\n");
			Assert.StartsWith(byRef, TextAfterRefactoringInSolution("R.cs", byRef, "8:1-12:14", "Use StringBuilder"));
		}
	}
}
