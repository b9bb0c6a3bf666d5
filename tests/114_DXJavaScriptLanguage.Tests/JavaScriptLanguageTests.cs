using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.JavaScript;
using DX_JavaScriptLanguage;
using Xunit;
using Assert = Xunit.Assert;

namespace DX_JavaScriptLanguage.Tests
{
	public class JavaScriptLanguageTests
	{
		[Fact]
		public void PlugInsLanguageExtension_AnswersTheCoreForJavaScript()
		{
			// As the host starts the core: its services set up, then the core marked initialized,
			// so that the plug-in's extension registers itself when the plug-in is created.
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			try
			{
				JavaScriptPlugin plugIn = new JavaScriptPlugin();

				ParserBase parser = CodeRush.Language.GetParserFromFileExt(".js");
				Assert.IsType<JavaScriptParser>(parser);
				SourceFile file = (SourceFile)parser.ParseString("function add(a, b) { return a + b; }");
				Assert.Equal("add", ((Method)file.Nodes[0]).Name);
				Assert.True(CodeRush.Language.IsKeyword("typeof", "JavaScript"));
				Assert.False(CodeRush.Language.IsKeyword("add", "JavaScript"));

				TokenCollection tokens = CodeRush.Language.GetTokens("var r = /a[/]b/g, q = x / 2; // end", "JavaScript");
				Assert.Equal(new[] { "var", "r", "=", "/a[/]b/g", ",", "q", "=", "x", "/", "2", ";", "// end" },
					tokens.Where(t => t.Value.Trim().Length > 0).Select(t => t.Value).ToArray());
				Assert.Equal(new[] { "Keyword", "Identifier", "Operator", "String", "Operator", "Identifier", "Operator", "Identifier", "Operator", "Number", "Operator", "Comment" },
					tokens.Where(t => t.Value.Trim().Length > 0).Select(t => CodeRush.Language.GetTokenCategory(t, "JavaScript")).ToArray());
				plugIn.Dispose();
			}
			finally
			{
				CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
			}
		}

		[Fact]
		public void Numbers_AreWholeJavaScriptNumericLiterals()
		{
			Assert.True(JavaScriptTokensHelper.IsNumber("0x1F"));
			Assert.True(JavaScriptTokensHelper.IsNumber("1_000.5e-3"));
			Assert.True(JavaScriptTokensHelper.IsNumber("10n"));
			Assert.False(JavaScriptTokensHelper.IsNumber("1.5n"));
			Assert.False(JavaScriptTokensHelper.IsNumber("x1"));
		}

		[Fact]
		public void CaretLocation_FollowsStringsAndComments()
		{
			JavaScriptLanguageExtension language = new JavaScriptLanguageExtension();

			Assert.Equal(CaretLocation.String, language.GetCaretLocation("x = 'a \\' b", "", null));
			Assert.Equal(CaretLocation.Comment, language.GetCaretLocation("x = 1; // c", "", null));
			Assert.Equal(CaretLocation.Doc, language.GetCaretLocation("/// d", "", null));
			Assert.Equal(CaretLocation.BlockComment, language.GetCaretLocation("x /* a", "", null));
			Assert.Equal(CaretLocation.Code, language.GetCaretLocation("/* a */ b", "", null));
		}
	}
}
