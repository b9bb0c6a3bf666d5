using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's Use Equality Operator in Visual Basic; a stub declared into a one-line class through the target picker.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Use Equality Operator on an Equals call in Visual Basic writes "=", and "&lt;&gt;" under a Not, with the caret on
		/// the name or the expression selected: the VB parser gave a member access no name range, so the caret was never on
		/// the call's name.
		/// </summary>
		[Fact]
		public void UseEqualityOperator_InVisualBasic_WritesTheOperator()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "E.vb");
			string source = "Module M\n    Function F(ByVal s As String) As Boolean\n        If {0} Then\n            Return True\n        End If\n        Return False\n    End Function\nEnd Module\n";
			string[][] cases = {
				new[] { "s.Equals(\"a\")", "3:15", "s = \"a\"" },
				new[] { "Not s.Equals(\"a\")", "3:19", "s <> \"a\"" },
				new[] { "Not s.Equals(\"a\")", "3:12-3:29", "s <> \"a\"" },
			};
			foreach (string[] c in cases)
			{
				File.WriteAllText(file, string.Format(source, c[0]));

				string output = Run(file, "SmartTagExecute", c[1], "Use Equality Operator").Replace("\r\n", "\n");

				Assert.Contains("    Function F(ByVal s As String) As Boolean\n        If " + c[2] + " Then\n", output);
			}
		}

		/// <summary>
		/// Declare Method through the target picker into a class written on one line writes the stub inside the class (the
		/// picker's last target stood on the line below the last member, which is below the class's end), laid out with it.
		/// </summary>
		[Fact]
		public void CreateMethodStub_InAOneLineClass_WritesTheMethodInsideTheClass()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "One.cs");
			File.WriteAllText(file, "class C { int F(int a) { return G(a) * 3; } }\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "1:33", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.True(output.IndexOf("Text of " + file) >= 0, output);
			output = output.Substring(output.IndexOf("Text of " + file));
			Assert.Contains("class C\n{\n    int F(int a) { return G(a) * 3; }\n    private int G(int a)\n    {\n        throw new System.NotImplementedException();\n    }\n}\n", output);
		}
	}
}
