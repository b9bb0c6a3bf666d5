using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Promote to Parameter from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Promote to Parameter on a local of an internal class: it is offered (a local's type, int, is public, so no
		/// less visible than the class: 044's MemberVisibility now goes from Private to Public), the method takes the
		/// local as its last parameter and the call passes the local's value (029's ElementInstruction.IsValidMethodReference
		/// takes the call that 044's reference search hands).
		/// </summary>
		[Fact]
		public void PromoteToParameter_AddsTheParameterAndTheCallsArgument()
		{
			string solution = WriteOneFileSolution("P.cs", "class C\n{\n  int F(int a)\n  {\n    int b = 5;\n    return a + b;\n  }\n  int G()\n  {\n    return F(1);\n  }\n}\n");
			WriteShortcuts();

			string output = Run(solution, "SmartTagExecute", "A/P.cs:5:9", "Promote to Parameter").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "P.cs")));
			Assert.Contains("int F(int a, int b)\n", text);
			Assert.DoesNotContain("int b = 5;", text);
			Assert.Contains("return F(1, 5);", text);
		}
	}
}
