using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Method to Property (Refactor_MethodToProperty), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Method to Property on the name of a method that returns a value and takes nothing writes a read-only property of the name without Get, read where the method was called.</summary>
		[Fact]
		public void MethodToProperty_WritesAGetterAndReadsItWhereTheMethodWasCalled()
		{
			string solution = WriteOneFileSolution("G.cs", "class C\n{\n  public int GetCount()\n  {\n    return 5;\n  }\n  void F()\n  {\n    int y = GetCount();\n  }\n}");

			string output = TrimLines(Run(solution, "SmartTagExecute", "A/G.cs:3:14", "Method to Property"));

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "G.cs") + ":\nclass C\n{\npublic int Count\n{\nget { return 5; }\n}\nvoid F()\n{\nint y = Count;\n}\n}", output);
		}

		/// <summary>
		/// Not offered on a method that returns a value and takes a parameter, nor on one that returns nothing and takes
		/// nothing (neither a getter nor a setter), nor in a method's body, away from its name, visibility and type.
		/// </summary>
		[Fact]
		public void MethodToProperty_IsNotOfferedOffAGetterOrSetterNorAwayFromTheName()
		{
			foreach (string[] test in new[] {
				new[] { "class C\n{\n  public int GetTwice(int x)\n  {\n    return x * 2;\n  }\n}", "3:14" },
				new[] { "class C\n{\n  int _c;\n  public void Reset()\n  {\n    _c = 0;\n  }\n}", "4:16" },
				new[] { "class C\n{\n  public int GetCount()\n  {\n    return 5;\n  }\n}", "5:6" } })
			{
				string solution = WriteOneFileSolution("N.cs", test[0]);

				string output = Run(solution, "SmartTagExecute", "A/N.cs:" + test[1], "Method to Property");

				Assert.Contains("Text of " + Path.Combine(_Home, "A", "N.cs") + ":\n" + test[0], output.Replace("\r\n", "\n"));
			}
		}
	}
}
