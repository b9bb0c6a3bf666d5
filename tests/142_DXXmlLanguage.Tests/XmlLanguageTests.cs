using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Html;
using DevExpress.CodeRush.StructuralParser.Xml;
using DX_XmlLanguage;
using Xunit;
using Assert = Xunit.Assert;

namespace DX_XmlLanguage.Tests
{
	public class XmlLanguageTests
	{
		[Fact]
		public void PlugInsLanguageExtensions_AnswerTheCoreForXmlAndInternalHtml()
		{
			// As the host starts the core: its services set up, then the core marked initialized,
			// so that the plug-in's extensions register themselves when the plug-in is created.
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			try
			{
				XmlLanguagePlugIn plugIn = new XmlLanguagePlugIn();

				ParserBase parser = CodeRush.Language.GetParserFromFileExt(".xml");
				Assert.IsType<NewXmlParser>(parser);
				Assert.IsType<HtmlParser>(CodeRush.Language.GetParserFromLanguageID("InternalHTML"));

				TokenCollection tokens = CodeRush.Language.GetTokens("<item name=\"a\"/><!-- c -->", "HTML/XML");
				Assert.Equal(new[] { "<", "item", " ", "name", "=", "\"a\"", "/>", "<!-- c -->" }, tokens.Select(t => t.Value).ToArray());
				XmlTokensCategoryHelper xml = new XmlTokensCategoryHelper();
				Assert.Equal(new[] { "HTML Tag Delimiter", "HTML Element Name", "Plain Text", "HTML Attribute Name", "HTML Operator", "HTML Attribute Value", "HTML Tag Delimiter", "HTML Comment" },
					tokens.Select(xml.GetTokenCategory).ToArray());

				// Server code in the internal HTML language is read as C#, where it stands.
				tokens = CodeRush.Language.GetTokens("<p><%= Name %></p>", "InternalHTML");
				Assert.Equal(new[] { "<", "p", ">", "<%=", "Name", "%>", "</", "p", ">" }, tokens.Select(t => t.Value).ToArray());
				Token name = tokens[4];
				Assert.Equal(7, name.StartPosition);
				Assert.Equal(8, name.Column);
				Assert.Equal("Identifier", HtmlTokensHelper.GetTokenCategory(name));
				Assert.Equal("HTML Server-Side Script", HtmlTokensHelper.GetTokenCategory(tokens[3]));
				plugIn.Dispose();
			}
			finally
			{
				CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
			}
		}

		[Fact]
		public void Markup_ScriptTextAndEntities()
		{
			TokenCollection tokens = HtmlTokensHelper.GetTokens("<script>if (a<b) x();</script>&amp;&x");
			Assert.Equal(new[] { "<", "script", ">", "if (a<b) x();", "</", "script", ">", "&amp;", "&x" }, tokens.Select(t => t.Value).ToArray());
			Assert.Equal("HTML Entity", HtmlTokensHelper.GetTokenCategory(tokens[7]));
			Assert.Equal("Plain Text", HtmlTokensHelper.GetTokenCategory(tokens[8]));

			// In XML the same element is plain markup, and <% is no server code.
			tokens = HtmlTokensHelper.GetTokens("<script>a<b/></script>", LanguageKind.Xml);
			Assert.Equal(new[] { "<", "script", ">", "a", "<", "b", "/>", "</", "script", ">" }, tokens.Select(t => t.Value).ToArray());
		}
	}
}
