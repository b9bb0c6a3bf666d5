using Xunit;

namespace IdeHost.Tests
{
	/// <summary>095's and 162's providers on C++ code, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Reverse Conditional on an if whose bodies hold two statements each keeps each body in braces (a body is
		/// copied as one snippet, which the code generator braces only when asked to).
		/// </summary>
		[Fact]
		public void ReverseConditional_InCpp_KeepsABodyOfSeveralStatementsInBraces()
		{
			string text = RunOnFile("W.cpp", "int f(int a)\n{\n    if (a > 0)\n    {\n        a = 1;\n        a--;\n    }\n    else\n    {\n        a = 2;\n        a++;\n    }\n    return a;\n}\n",
				"SmartTagExecute", "3:5", "Reverse Conditional");

			Assert.Contains("{\n    if (a <= 0)\n    {\n        a = 2;\n        a++;\n    }\n    else\n    {\n        a = 1;\n        a--;\n    }\n    return a;\n}\n", text);
		}
	}
}
