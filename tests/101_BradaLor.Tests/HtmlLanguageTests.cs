using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using BradaLor;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Css;
using DevExpress.CodeRush.StructuralParser.Html;
using Xunit;
using Assert = Xunit.Assert;

namespace BradaLor.Tests
{
	// The core is one static object: the tests share it and run one at a time.
	[CollectionDefinition("Core", DisableParallelization = true)]
	public class CoreCollection
	{
	}

	/// <summary>The IDE's project, which the loader only needs to be there.</summary>
	class IdeProject : RealProxy
	{
		public IdeProject()
			: base(typeof(EnvDTE.Project))
		{
		}
		public override IMessage Invoke(IMessage msg)
		{
			throw new NotSupportedException();
		}
	}

	[Collection("Core")]
	public class HtmlLanguageTests : IDisposable
	{
		readonly string _Folder = Path.Combine(Path.GetTempPath(), "BradaLor.Tests." + Guid.NewGuid().ToString("N"));
		readonly HtmlLanguagePlugin _PlugIn;

		public HtmlLanguageTests()
		{
			// As the host starts the core: its services set up, then the core marked initialized,
			// so that the plug-in's extensions register themselves when the plug-in is created.
			Directory.CreateDirectory(_Folder);
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			_PlugIn = new HtmlLanguagePlugin();
		}

		public void Dispose()
		{
			_PlugIn.Dispose();
			CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
			Directory.Delete(_Folder, true);
		}

		/// <summary>Writes the page and parses it with the parser the core hands out for its extension.</summary>
		SourceFile Parse(string fileName, string text)
		{
			string path = Path.Combine(_Folder, fileName);
			File.WriteAllText(path, text);
			ParserBase parser = CodeRush.Language.GetParserFromFileExt(Path.GetExtension(fileName));
			return (SourceFile)parser.ParseFile(path);
		}

		static T Node<T>(LanguageElement parent, int index) where T : LanguageElement
		{
			return Assert.IsAssignableFrom<T>(parent.Nodes[index]);
		}

		[Fact]
		public void PlugInsLanguageExtensions_AnswerTheCoreForPagesStyleSheetsAndXaml()
		{
			Assert.IsType<HtmlParser>(CodeRush.Language.GetParserFromFileExt(".aspx"));
			Assert.Equal("XAML", CodeRush.Language.GetParserFromFileExt(".xaml").Language);
			Assert.True(CodeRush.Language.GetParserFromFileExt(".vbhtml").SupportsFileExtension(".vbhtml"));
			Assert.IsType<HtmlProjectLoader>(CodeRush.Language.GetProjectLoader("HTML"));
			Assert.Equal("<%@ Import Namespace=\"System.Linq\" %>", CodeRush.Language.GetUsingDirective("System.Linq", "HTML"));

			SourceFile css = Parse("site.css", "p { color: red; }");
			Assert.Equal("color", Node<CssStyleRule>(Node<CssStyleSheet>(css, 0), 0).Properties.Cast<CssPropertyDeclaration>().Single().Name);
			TokenCollection tokens = CodeRush.Language.GetTokens("p { color: red; }", "CSS");
			Assert.Equal(new[] { "p", "{", "color", ":", "red", ";", "}" }, tokens.Where(t => t.Value.Trim().Length > 0).Select(t => t.Value.Trim()).ToArray());
			Assert.Equal(new[] { "CSS Selector", "Operator", "CSS Property Name", "Operator", "CSS Property Value", "Operator", "Operator" }, tokens.Where(t => t.Value.Trim().Length > 0).Select(t => CodeRush.Language.GetTokenCategory(t, "CSS")).ToArray());
			Assert.Equal("/*", CodeRush.Language.GetLanguageExtension("CSS").GetPrefferedMultiLineCommentBeginEndPair().Item1);

			SourceFile xaml = Parse("Window.xaml", "<Grid>\n  <TextBlock>Hi</TextBlock>\n</Grid>");
			HtmlElement grid = Node<HtmlElement>(xaml, 0);
			Assert.Equal(LanguageElementType.HtmlText, Node<HtmlText>(Node<HtmlElement>(grid, 0), 0).ElementType);
		}

		[Fact]
		public void ActiveLanguage_IsTheScriptsOrThePagesWhereCodeStands()
		{
			SourceFile page = Parse("Default.aspx", "<%@ Page Language=\"VB\" %>\n<div>Hi<%= Title %></div>\n<script type=\"text/javascript\">var a = 1;</script>");
			HtmlElement div = Node<HtmlElement>(page, 1);
			HtmlScriptDefinition script = Node<HtmlScriptDefinition>(page, 2);

			// Markup keeps the page's markup language (no ID); code takes the page's or the script's.
			Assert.Equal("", CodeRush.Language.GetLanguageID(div));
			Assert.Equal("", CodeRush.Language.GetLanguageID(Node<HtmlText>(div, 0)));
			Assert.Equal("Basic", CodeRush.Language.GetLanguageID(Node<AspCodeEmbedding>(div, 1)));
			Assert.Equal("JavaScript", CodeRush.Language.GetLanguageID((LanguageElement)script.Nodes[0]));
			Assert.False(CodeRush.Language.NeedChangeLanguage(div, "HTML"));
			Assert.True(CodeRush.Language.NeedChangeLanguage(script, "HTML"));

			SourceFile razor = Parse("Index.vbhtml", "<p>@Model.Name</p>");
			Assert.Equal("Basic", CodeRush.Language.GetLanguageID(Node<AspCodeEmbedding>(Node<HtmlElement>(razor, 0), 0)));
		}

		[Fact]
		public void WebHandler_ItsDirectiveIsMarkupAndTheRestIsCode()
		{
			SourceFile handler = Parse("Ping.ashx", "<%@ WebHandler Language=\"C#\" Class=\"Ping\" %>\npublic class Ping { }");
			Assert.True(AspHelper.IsWebHandlerFile(handler));
			Assert.Equal("HTML", CodeRush.Language.GetLanguageID(Node<AspDirective>(handler, 0)));
			Assert.Equal("CSharp", CodeRush.Language.GetLanguageID(Node<HtmlText>(handler, 1)));
			Assert.True(CodeRush.Language.NeedChangeLanguage(Node<HtmlText>(handler, 1), "HTML"));

			Assert.False(AspHelper.IsWebHandlerFile(Parse("Default.aspx", "<%@ Page Language=\"C#\" %>\n<p>Hi</p>")));
		}

		[Fact]
		public void ProjectLoader_TakesVisualBasicOptionsFromTheSitesWebConfig()
		{
			string config = Path.Combine(_Folder, "web.config");
			File.WriteAllText(config, "<configuration><system.codedom><compilers><compiler language=\"vb\">"
				+ "<providerOption name=\"OptionStrict\" value=\"true\"/><providerOption name=\"OptionInfer\" value=\"True\"/>"
				+ "</compiler></compilers></system.codedom></configuration>");
			// The core's language service reaches the parser layer when the core starts its services.
			ParserServices.RegisterLanguageService(CodeRush.Language);
			ProjectElement site = new ProjectElement("Site", _Folder);
			site.AddDiskFile(config);
			ParserServices.UnregisterLanguageService();
			site.OptionExplicit = OptionExplicit.Off;

			CodeRush.Language.GetProjectLoader("HTML").ReloadOptions(site, (EnvDTE.Project)new IdeProject().GetTransparentProxy());

			// Only a lowercase "true" turns an option on; an option the config doesn't name takes the loader's default.
			Assert.Equal(OptionStrict.On, site.OptionStrict);
			Assert.Equal(OptionInfer.Off, site.OptionInfer);
			Assert.Equal(OptionExplicit.On, site.OptionExplicit);
		}
	}
}
