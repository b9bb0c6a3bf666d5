using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Css;
using DevExpress.CodeRush.StructuralParser.Html;
using DevExpress.CodeRush.StructuralParser.JavaScript;
using DevExpress.CodeRush.StructuralParser.Xml;
using Xunit;

namespace StructuralParser.Tests
{
	public class MarkupParserTests
	{
		static T Node<T>(LanguageElement parent, int index) where T : LanguageElement
		{
			return Assert.IsAssignableFrom<T>(parent.Nodes[index]);
		}

		[Fact]
		public void Html_SelfClosingServerTag_LeavesItsParentEndingAtItsCloseTag()
		{
			LanguageElement file = new HtmlParser().ParseString("<div>\n<asp:Label ID=\"Title\" runat=\"server\" Text=\"Hi\" />\n</div>");
			HtmlElement div = Node<HtmlElement>(file, 0);
			Assert.Equal(new SourceRange(1, 1, 3, 7), div.Range);
			Assert.Equal(new SourceRange(1, 6, 3, 1), div.InnerRange);
		}

		[Fact]
		public void Html_HiddenInputServerTag_IsTypedAsAHiddenInputControl()
		{
			LanguageElement file = new HtmlParser().ParseString("<input type=\"hidden\" id=\"token\" runat=\"server\" />");
			HtmlElement input = Node<HtmlElement>(file, 0);
			ProjectElement site = new ProjectElement("Site", "/src/Site/Site.csproj");

			Assert.Equal("System.Web.UI.HtmlControls.HtmlInputHidden", site.SourceModel.GetAspxServerControlType(input, new System.Collections.Hashtable()));
		}

		[Fact]
		public void Html_NestedTagsAttributesAndScript_GetTheirRanges()
		{
			string page = "<html>\n<body class=\"main\" id=b1>\n<p>Hello <b>world</b></p>\n<script type=\"text/javascript\">\nvar n = 1;\n</script>\n</body>\n</html>";
			LanguageElement file = new HtmlParser().ParseString(page);

			HtmlElement html = Node<HtmlElement>(file, 0);
			Assert.Equal(new SourceRange(1, 1, 8, 8), html.Range);
			HtmlElement body = Node<HtmlElement>(html, 0);
			Assert.Equal("body", body.Name);
			Assert.Equal(new SourceRange(2, 2, 2, 6), body.NameRange);
			HtmlAttribute cssClass = body.Attributes["class"];
			Assert.Equal("main", cssClass.Value);
			Assert.Equal(new SourceRange(2, 7, 2, 12), cssClass.NameRange);
			Assert.Equal(new SourceRange(2, 14, 2, 18), cssClass.ValueRange);
			Assert.Equal(QuoteType.DoubleQuote, cssClass.AttributeQuoteType);
			HtmlAttribute id = body.Attributes["id"];
			Assert.Equal("b1", id.Value);
			Assert.Equal(QuoteType.None, id.AttributeQuoteType);
			Assert.Equal(new SourceRange(2, 23, 2, 25), id.ValueRange);

			HtmlElement p = Node<HtmlElement>(body, 0);
			Assert.Equal("Hello ", Node<XmlText>(p, 0).Name);
			HtmlElement bold = Node<HtmlElement>(p, 1);
			Assert.Equal(new SourceRange(3, 10, 3, 22), bold.Range);
			Assert.Equal(new SourceRange(3, 13, 3, 18), bold.InnerRange);
			Assert.Equal(new SourceRange(3, 20, 3, 21), bold.CloseTagNameRange);

			HtmlScriptDefinition script = Node<HtmlScriptDefinition>(body, 1);
			Assert.Equal(DotNetLanguageType.JavaScript, script.Language);
			Assert.Equal(new SourceRange(4, 32, 6, 1), script.CodeRange);
			InitializedVariable n = Node<InitializedVariable>(script, 0);
			Assert.Equal("n", n.Name);
			Assert.Equal(new SourceRange(5, 1, 5, 11), n.Range);

			HtmlXmlCodeGen generator = new HtmlXmlCodeGen();
			Assert.Equal("<p>Hello <b>world</b></p>", generator.GenerateCode(p));
			Assert.Equal("id=b1", generator.GenerateCode(id));
		}

		[Fact]
		public void Html_AspDirectiveAndCodeBlocks_AreServerElements()
		{
			string page = "<%@ Page Language=\"VB\" %>\n<div><%-- note --%><%= Title %><% Dim x = 1 %></div>";
			SourceFile file = (SourceFile)new HtmlParser().ParseString(page);

			PageDirective directive = Node<PageDirective>(file, 0);
			Assert.Equal("VB", directive.GetAttributeValue("Language"));
			Assert.Equal(new SourceRange(1, 20, 1, 22), directive.Attributes["Language"].ValueRange);
			Assert.Equal(DotNetLanguageType.Basic, file.AspPageLanguage);
			HtmlElement div = Node<HtmlElement>(file, 1);
			Assert.Equal(" note ", Node<Comment>(div, 0).Name);
			AspCodeEmbedding expression = Node<AspCodeEmbedding>(div, 1);
			Assert.Equal("= Title ", expression.Name);
			AspCodeEmbedding block = Node<AspCodeEmbedding>(div, 2);
			Assert.Equal(new SourceRange(2, 32, 2, 47), block.Range);
			Assert.Equal(new SourceRange(2, 34, 2, 45), block.InnerRange);
			Assert.Equal("<% Dim x = 1 %>", new HtmlXmlCodeGen().GenerateCode(block));
		}

		[Fact]
		public void Razor_ModelExpressionsAndCodeBlocks_AreEmbeddings()
		{
			string page = "@model Shop.Order\n<p>@Model.Name user@mail.com</p>\n@{ var a = \"}\"; }";
			SourceFile file = (SourceFile)new HtmlParser(true, false, DotNetLanguageType.CSharp).ParseString(page);

			RazorModelDirective model = Node<RazorModelDirective>(file, 0);
			Assert.Equal("Shop.Order", model.Model);
			Assert.Equal(new SourceRange(1, 8, 1, 18), model.ModelRange);
			HtmlElement p = Node<HtmlElement>(file, 1);
			AspCodeEmbedding expression = Node<AspCodeEmbedding>(p, 0);
			Assert.True(expression.IsRazorEmbedding);
			Assert.Equal("Model.Name", expression.Name);
			Assert.Equal(" user@mail.com", Node<XmlText>(p, 1).Name);
			AspCodeEmbedding block = Node<AspCodeEmbedding>(file, 2);
			Assert.Equal(new SourceRange(3, 1, 3, 18), block.Range);
			Assert.Equal(DotNetLanguageType.CSharp, file.AspPageLanguage);
			HtmlXmlCodeGen generator = new HtmlXmlCodeGen();
			Assert.Equal("<p>@Model.Name user@mail.com</p>", generator.GenerateCode(p));
			Assert.Equal("@{ var a = \"}\"; }", generator.GenerateCode(block));
		}

		[Fact]
		public void Xaml_ElementsAndAttributes_GetTheirRanges()
		{
			string xaml = "<Window x:Class=\"App.Main\"\n        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n  <Grid>\n    <Button Content=\"OK\" />\n  </Grid>\n</Window>";
			LanguageElement file = new HtmlParser(true).ParseString(xaml);

			ServerControlElement window = Node<ServerControlElement>(file, 0);
			Assert.Equal(new SourceRange(1, 1, 6, 10), window.Range);
			Assert.Equal("App.Main", window.GetAttributeValue("x:Class"));
			Assert.Equal(new SourceRange(1, 9, 1, 16), window.Attributes["x:Class"].NameRange);
			Assert.Equal(new SourceRange(1, 18, 1, 26), window.Attributes["x:Class"].ValueRange);
			HtmlElement grid = Node<HtmlElement>(window, 0);
			Assert.Equal(new SourceRange(3, 3, 5, 10), grid.Range);
			Assert.Equal(new SourceRange(5, 5, 5, 9), grid.CloseTagNameRange);
			HtmlElement button = Node<HtmlElement>(grid, 0);
			Assert.True(button.IsEmptyTag);
			Assert.Equal(new SourceRange(4, 5, 4, 28), button.Range);
			Assert.Equal("OK", button.GetAttributeValue("Content"));
			Assert.Equal("<Button Content=\"OK\" />", new HtmlXmlCodeGen().GenerateCode(button));
		}

		[Fact]
		public void Xaml_NotWellFormed_KeepsWhatWasReadUpToTheError()
		{
			LanguageElement file = new HtmlParser(true).ParseString("<Grid>\n  <Button>\n</Grid>");

			HtmlElement grid = Node<HtmlElement>(file, 0);
			HtmlElement button = Node<HtmlElement>(grid, 0);
			Assert.Equal(new SourcePoint(3, 3), button.Range.End);
			Assert.Equal(new SourcePoint(3, 3), grid.Range.End);
		}

		[Fact]
		public void XmlDocComment_ThroughTheRegisteredParser_GetsElementsWithRanges()
		{
			ParserServices.RegisterXmlDocParser(new NewXmlParser());
			try
			{
				string text = "/// <summary>Adds two numbers.</summary>\n    /// <param name=\"a\">The first.</param>";
				XmlDocComment comment = ParserServices.XmlDocParser.ParseXmlDocComment(text, "///", 10, 5);

				XmlElement summary = Node<XmlElement>(comment, 0);
				Assert.Equal(new SourceRange(10, 9, 10, 45), summary.Range);
				XmlText content = Node<XmlText>(summary, 0);
				Assert.Equal("Adds two numbers.", content.Name);
				Assert.Equal(new SourceRange(10, 18, 10, 35), content.Range);
				XmlElement param = Node<XmlElement>(comment, 2);
				Assert.Equal("a", param.GetValue("name"));
				XmlAttribute name = param.GetAttribute("name");
				Assert.Equal(new SourceRange(11, 16, 11, 20), name.NameRange);
				Assert.Equal(new SourceRange(11, 22, 11, 23), name.ValueRange);
				Assert.Equal(new SourceRange(11, 37, 11, 42), param.CloseTagNameRange);

				string written = new JavaScriptXmlCodeGen(new JavaScriptCodegen()).GenerateCode(comment);
				Assert.Equal("/// <summary>Adds two numbers.</summary>\n/// <param name=\"a\">The first.</param>", written.Replace("\r\n", "\n"));
			}
			finally
			{
				ParserServices.UnregisterXmlDocParser();
			}
		}

		[Fact]
		public void Css_TwoRules_GetSelectorsPropertiesAndValues()
		{
			string css = "body { color: red; margin: 0 auto; }\n.nav a:hover { font-size: 12px !important }";
			LanguageElement file = new CssParser().ParseString(css);

			CssStyleSheet sheet = Node<CssStyleSheet>(file, 0);
			Assert.Equal(2, sheet.NodeCount);
			CssStyleRule body = Node<CssStyleRule>(sheet, 0);
			Assert.Equal(new SourceRange(1, 1, 1, 37), body.Range);
			Assert.Equal(CssSelectorType.Element, ((CssSelector)body.Selectors[0]).SelectorType);
			CssPropertyDeclaration color = (CssPropertyDeclaration)body.Properties[0];
			Assert.Equal("color", color.Name);
			Assert.Equal(new SourceRange(1, 8, 1, 13), color.NameRange);
			Assert.Equal(new SourceRange(1, 8, 1, 19), color.Range);
			Assert.Equal("red", Assert.IsType<CssIdentifierReference>(color.Values[0]).Name);
			CssPropertyDeclaration margin = (CssPropertyDeclaration)body.Properties[1];
			Assert.Equal(2, margin.ValuesCount);
			Assert.IsType<CssNumberLiteral>(margin.Values[0]);

			CssStyleRule nav = Node<CssStyleRule>(sheet, 1);
			CssSelector navClass = (CssSelector)nav.Selectors[0];
			Assert.Equal("nav", navClass.Name);
			Assert.Equal(CssSelectorType.Class, navClass.SelectorType);
			Assert.Equal("a", navClass.ChildSelector.Name);
			CssPseudoSelector hover = Assert.IsType<CssPseudoSelector>(navClass.ChildSelector.ChildSelector);
			Assert.Equal(CssPseudoClassType.Hover, hover.PseudoClassType);
			CssPropertyDeclaration fontSize = (CssPropertyDeclaration)nav.Properties[0];
			Assert.True(fontSize.IsImportant);
			CssLengthLiteral size = Assert.IsType<CssLengthLiteral>(fontSize.Values[0]);
			Assert.Equal(CssMeasureUnit.px, size.Unit);
			Assert.Equal(12.0, size.Value);
			Assert.Equal(new SourceRange(2, 27, 2, 31), size.Range);
		}

		[Fact]
		public void StyleBlock_IsReadAsAStyleSheet_AndWrittenBackAsItWas()
		{
			string page = "<head><style>\nb { color: red }\n</style></head>";
			LanguageElement file = new HtmlParser().ParseString(page);

			HtmlStyleDefinition style = Node<HtmlStyleDefinition>(Node<HtmlElement>(file, 0), 0);
			Assert.Equal(new SourceRange(1, 14, 3, 1), style.TextRange);
			CssStyleRule rule = Node<CssStyleRule>(Node<CssStyleSheet>(style, 0), 0);
			Assert.Equal(new SourceRange(2, 1, 2, 17), rule.Range);
			Assert.Equal("<style>\nb { color: red }\n</style>", new HtmlXmlCodeGen().GenerateCode(style).Replace("\r\n", "\n"));
		}

		[Fact]
		public void JavaScript_FunctionWithLoop_BuildsMethodAndStatements()
		{
			string js = "function sum(a, b) {\n  var t = 0;\n  for (var i = 0; i < a; i++) {\n    t += b;\n  }\n  return t;\n}";
			LanguageElement file = new JavaScriptParser().ParseString(js);

			Method sum = Node<Method>(file, 0);
			Assert.Equal(new SourceRange(1, 1, 7, 2), sum.Range);
			Assert.Equal(new SourceRange(1, 10, 1, 13), sum.NameRange);
			Assert.Equal(2, sum.Parameters.Count);
			Assert.Equal(new SourceRange(2, 3, 2, 13), Node<InitializedVariable>(sum, 0).Range);
			For loop = Node<For>(sum, 1);
			Assert.Equal(new SourceRange(3, 3, 5, 4), loop.Range);
			Assert.Equal("i", ((LanguageElement)loop.Initializers[0]).Name);
			BinaryOperatorExpression condition = Assert.IsType<BinaryOperatorExpression>(loop.Condition);
			Assert.Equal(BinaryOperatorType.LessThan, condition.BinaryOperator);
			Assert.Equal(new SourceRange(3, 19, 3, 24), condition.Range);
			Assert.IsType<UnaryOperatorExpression>(loop.Incrementors[0]);
			Assignment body = Node<Assignment>(loop, 0);
			Assert.Equal(new SourceRange(4, 5, 4, 12), body.Range);
			Return result = Node<Return>(sum, 2);
			Assert.Equal("t", result.Expression.Name);

			string written = new JavaScriptMemberCodeGen(new JavaScriptCodegen()).GenerateCode(loop);
			Assert.Equal("for (var i = 0; i < a; i++)\n{\n\tt += b;\n}", written.Replace("\r\n", "\n"));
		}

		[Fact]
		public void JavaScript_SyntaxError_LeavesTheFileEmpty()
		{
			LanguageElement file = new JavaScriptParser().ParseString("function (");
			Assert.Equal(0, file.NodeCount);
		}
	}
}
