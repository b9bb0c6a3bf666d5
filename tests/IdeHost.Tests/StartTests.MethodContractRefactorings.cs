using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's method contracts (Refactor_CreateMethodContract), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Throw Exceptions at a method's first statement guards its string parameter with a message and the parameter's
		/// name as string literals (the generator wrote a literal built by code without its quotes).
		/// </summary>
		[Fact]
		public void ThrowExceptions_QuotesTheMessageAndTheParametersName()
		{
			string solution = WriteOneFileSolution("Guard.cs", "class C\n{\n    int F(string s, int n)\n    {\n        return s.Length + n;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Guard.cs:5:9", "Throw Exceptions").Replace("\r\n", "\n");

			Assert.Contains("        if (string.IsNullOrEmpty(s))\n            throw new ArgumentException(\"s is null or empty.\", \"s\");\n        return s.Length + n;\n", output);
		}
	}
}
