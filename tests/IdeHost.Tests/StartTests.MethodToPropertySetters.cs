using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Method to Property (Refactor_MethodToProperty) on a setter and on a method that calls itself, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Method to Property on a method that returns nothing and takes one value writes a write-only property, and its
		/// call statement becomes an assignment (the cascade's call statement was found, but 044 restored no parsed
		/// element from it, so the call stayed).
		/// </summary>
		[Fact]
		public void MethodToProperty_AssignsThePropertyWhereTheSetterWasCalled()
		{
			string solution = WriteOneFileSolution("S.cs", "class C\n{\n  int _c;\n  public void SetCount(int c)\n  {\n    _c = c;\n  }\n  void F()\n  {\n    SetCount(3);\n  }\n}");

			string output = TrimLines(Run(solution, "SmartTagExecute", "A/S.cs:4:16", "Method to Property"));

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "S.cs") + ":\nclass C\n{\nint _c;\npublic int Count\n{\nset { _c = value; }\n}\nvoid F()\n{\nCount = 3;\n}\n}", output);
		}

		/// <summary>Not offered on a getter nor on a setter that calls itself (the plug-in's rule: 044's MethodCallSearcher finds the call).</summary>
		[Fact]
		public void MethodToProperty_IsNotOfferedOnAMethodThatCallsItself()
		{
			foreach (string[] test in new[] {
				new[] { "class C\n{\n  public int GetCount()\n  {\n    return GetCount();\n  }\n}", "3:14" },
				new[] { "class C\n{\n  int _c;\n  public void SetCount(int c)\n  {\n    if (c > 0)\n      SetCount(c - 1);\n    _c = c;\n  }\n}", "4:16" } })
			{
				string solution = WriteOneFileSolution("R.cs", test[0]);

				string output = Run(solution, "SmartTagExecute", "A/R.cs:" + test[1], "Method to Property");

				Assert.Contains("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\n" + test[0], output.Replace("\r\n", "\n"));
			}
		}
	}
}
