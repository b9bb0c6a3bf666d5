using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's string refactorings (Concatenate Strings, Introduce Format Item), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>The text of the file after the refactoring named ran at the place given in a one-file solution.</summary>
		string TextAfterRefactoringInSolution(string name, string text, string place, string refactoring)
		{
			string solution = WriteOneFileSolution(name, text);
			string output = Run(solution, "SmartTagExecute", "A/" + name + ":" + place, refactoring).Replace("\r\n", "\n");
			string head = "Text of " + Path.Combine(_Home, "A", name) + ":\n";
			Assert.Contains(head, output);
			return output.Substring(output.IndexOf(head) + head.Length);
		}

		/// <summary>Concatenate Strings at the + between two literals joins them into one ("a" + "b" becomes "ab").</summary>
		[Fact]
		public void ConcatenateStrings_JoinsTheTwoLiteralsAroundTheOperator()
		{
			string text = "class C\n{\n  string F()\n  {\n    return \"a\" + \"b\";\n  }\n}";

			string result = TextAfterRefactoringInSolution("S.cs", text, "5:16", "Concatenate Strings");

			Assert.StartsWith(text.Replace("\"a\" + \"b\"", "\"ab\""), result);
		}

		/// <summary>Introduce Format Item on a selected part of a literal makes it a String.Format call with the part as its argument.</summary>
		[Fact]
		public void IntroduceFormatItem_MovesTheSelectedTextIntoAFormatArgument()
		{
			string text = "class C\n{\n  string F()\n  {\n    return \"Hello world\";\n  }\n}";

			string result = TextAfterRefactoringInSolution("F.cs", text, "5:19-5:24", "Introduce Format Item");

			Assert.StartsWith("using System;\n" + text.Replace("\"Hello world\"", "string.Format(\"Hello {0}\", \"world\")"), result);
		}

		/// <summary>
		/// The folder's availability rules: Concatenate Strings is not offered where an operand is no literal, Introduce
		/// Format Item not where the selection takes a quote of the literal.
		/// </summary>
		[Fact]
		public void StringRefactorings_AreNotOfferedWhereTheirRulesRefuse()
		{
			string concatenation = "class C\n{\n  string F(string x)\n  {\n    return \"a\" + x;\n  }\n}";
			Assert.StartsWith(concatenation, TextAfterRefactoringInSolution("N1.cs", concatenation, "5:16", "Concatenate Strings"));

			string literal = "class C\n{\n  string F()\n  {\n    return \"Hello world\";\n  }\n}";
			Assert.StartsWith(literal, TextAfterRefactoringInSolution("N2.cs", literal, "5:19-5:25", "Introduce Format Item"));
		}
	}
}
