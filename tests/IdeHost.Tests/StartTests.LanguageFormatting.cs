using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Refactorings from the start write code with the file's indentation, in C# and in Visual Basic.</summary>
	public partial class StartTests
	{
		/// <summary>The file's text as the view holds it after the run.</summary>
		string RunOnFile(string name, string text, params string[] command)
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, name);
			File.WriteAllText(file, text);
			string[] arguments = new string[command.Length + 1];
			arguments[0] = file;
			command.CopyTo(arguments, 1);
			string output = Run(arguments).Replace("\r\n", "\n");
			int start = output.IndexOf("Text of " + file + ":\n");
			Assert.True(start >= 0, output + _Log);
			return output.Substring(start + ("Text of " + file + ":\n").Length);
		}

		[Fact]
		public void ReverseConditional_InCSharp_WritesTheBranchesWithTheFilesIndentation()
		{
			string text = RunOnFile("Person.cs",
				"public class Person\n{\n    public string Check(int age)\n    {\n        if (age > 17)\n            return \"adult\";\n        else\n            return \"minor\";\n    }\n}\n",
				"SmartTagExecute", "5:9", "Reverse Conditional");

			Assert.Contains("    {\n        if (age <= 17)\n            return \"minor\";\n        else\n            return \"adult\";\n    }\n", text);
		}

		[Fact]
		public void ReverseConditional_InBasic_WritesNoBlankLines()
		{
			string text = RunOnFile("Person.vb",
				"Class Person\n    Function Check(age As Integer) As String\n        If age > 17 Then\n            Return \"adult\"\n        Else\n            Return \"minor\"\n        End If\n    End Function\nEnd Class\n",
				"SmartTagExecute", "3:9", "Reverse Conditional");

			Assert.Contains("        If age <= 17 Then\n            Return \"minor\"\n        Else\n            Return \"adult\"\n        End If\n    End Function\n", text);
		}

		[Fact]
		public void InlineTemp_InBasic_WritesTheValueInPlaceOfTheLocalAndDropsItsDim()
		{
			string text = RunOnFile("Shop.vb",
				"Class Shop\n    Function Price(count As Integer, unit As Integer) As Integer\n        Dim total As Integer = count * unit\n        Return total + 1\n    End Function\nEnd Class\n",
				"SmartTagExecute", "3:13", "Inline Temp");

			Assert.Contains("    Function Price(count As Integer, unit As Integer) As Integer\n        Return count * unit + 1\n    End Function\n", text);
			Assert.DoesNotContain("Dim total", text);
		}
	}
}
