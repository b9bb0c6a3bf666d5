using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// Concatenate Strings into a verbatim literal writes a regular literal's \x escape as its character: the escape's
		/// digits end at the first character that is no hexadecimal digit, and the text after it stays.
		/// </summary>
		[Fact]
		public void ConcatenateStrings_WritesAShortHexEscapeAsItsCharacterInAVerbatimLiteral()
		{
			string text = "class C\n{\n  string F()\n  {\n    return @\"a\" + \"\\x41 b\";\n  }\n}";

			string result = TextAfterRefactoringInSolution("X.cs", text, "5:17", "Concatenate Strings");

			Assert.StartsWith(text.Replace("@\"a\" + \"\\x41 b\"", "@\"aA b\""), result);
		}
	}
}
