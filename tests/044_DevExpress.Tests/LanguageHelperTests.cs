using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;
using Xunit;

namespace StructuralParser.Tests
{
	public class LanguageHelperTests
	{
		[Fact]
		public void CSharpTokens_GetTheirCategoriesAndPositions()
		{
			ITokenCategoryHelper helper = TokenCategoryHelperFactory.CreateHelper(ParserLanguageID.CSharp);
			TokenCollection tokens = helper.GetTokens("int x = 42; // six\r\nname = \"s\";");
			Assert.Equal(new[] { "int", "x", "=", "42", ";", "// six", "name", "=", "\"s\"", ";" }, tokens.Select(t => t.Value));
			Assert.Equal(new[] { "Keyword", "Identifier", "Operator", "Number", "Operator", "Comment", "Identifier", "Operator", "String", "Operator" },
				tokens.Select(helper.GetTokenCategory));
			Token name = tokens[6];
			Assert.Equal(new[] { 2, 1, 2, 5 }, new[] { name.Line, name.Column, name.EndLine, name.EndColumn });
			Assert.Null(TokenCategoryHelperFactory.CreateHelper(ParserLanguageID.C_Cpp));
		}

		[Fact]
		public void BasicKeywords_AreKeywords_WhereCSharpSeesIdentifiers()
		{
			ITokenCategoryHelper basic = TokenCategoryHelperFactory.CreateHelper(ParserLanguageID.VisualBasic);
			ITokenCategoryHelper csharp = TokenCategoryHelperFactory.CreateHelper(ParserLanguageID.CSharp);
			Assert.Equal("Keyword", basic.GetTokenCategory(basic.GetTokens("Dim").Single()));
			Assert.Equal("Identifier", csharp.GetTokenCategory(csharp.GetTokens("Dim").Single()));
		}

		[Fact]
		public void BasicOperatorNames_MatchTheParsedOperators()
		{
			VB90Parser parser = (VB90Parser)ParserFactory.CreateParser(ParserLanguageID.VisualBasic, ParserVersion.Dev14);
			Assert.Equal(ParserVersion.Dev14, parser.VsVersion);
			SourceFile file = new SourceFile("/src/Money.vb");
			ParserContext context = new ParserContext();
			context.SourceFile = file;
			using (SourceStringReader reader = new SourceStringReader(
				"Class Money\r\n" +
				"    Public Shared Operator +(a As Money, b As Money) As Money\r\n        Return a\r\n    End Operator\r\n" +
				"    Public Shared Operator Mod(a As Money, b As Money) As Money\r\n        Return a\r\n    End Operator\r\n" +
				"    Public Shared Widening Operator CType(a As Money) As Integer\r\n        Return 0\r\n    End Operator\r\n" +
				"End Class\r\n"))
				parser.Parse(context, reader);
			Method[] operators = ((Class)file.Nodes[0]).Nodes.OfType<Method>().ToArray();
			Assert.Equal(operators.Select(m => m.Name), new[] {
				VBOperatorHelper.GetOperatorName(OperatorType.Add, 2),
				VBOperatorHelper.GetOperatorName(OperatorType.Modulus, 2),
				VBOperatorHelper.GetOperatorName(OperatorType.Implicit, 1) });
			Assert.Equal(string.Empty, VBOperatorHelper.GetOperatorName(OperatorType.Increment, 1));
		}
	}
}
