using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Linq;
using DevExpress.CodeRush.StructuralParser.Html;
using ObreRio;
using UnitTestPlugIns.Tests;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class CoreProvidersAndCssSearcherTests {
		/// <summary>
		/// Starts the core once; a parsed project (ParsedProject, as CoreMetricsTests and the style searcher's test use)
		/// takes the core's Initialized state away when it is disposed, while the core stays started: it is given back.
		/// </summary>
		internal static void StartCore() {
			if (EventNexus.IsStarted && !CodeRush.Initialized)
				CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			Core.Start();
		}

		[Fact]
		public void CoreListProviders_ServesTheStoredListsOfALanguageByTheirTemplateVariable() {
			StartCore();
			DynamicList types = new DynamicList();
			types.DisplayName = "Types";
			types.TemplateVariable = "Type";
			types.Add("sb", "System.Text.StringBuilder");
			DynamicListCollection lists = new DynamicListCollection();
			lists.Add(types);
			using (DecoupledStorage storage = OptDynamicLists.Storage) {
				storage.LanguageID = "CSharp";
				lists.Save(storage);
			}
			CoreListProviders plugIn = new CoreListProviders();
			try {
				DynamicListCollection found = CodeRush.DynamicLists.Get("Core Lists", "Type", "CSharp");
				Assert.Single(found);
				Assert.Equal("Types", found[0].DisplayName);
				Assert.Empty(CodeRush.DynamicLists.Get("Core Lists", "Variable", "CSharp"));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void CoreTypeInitializersProvider_ServesTheStoredInitializersOfAType_WhenTheyAreOn() {
			StartCore();
			TypeInitializers color = new TypeInitializers();
			color.Name = "System.Drawing.Color";
			color.Add("Color.Empty");
			TypeInitializersCollection stored = new TypeInitializersCollection();
			stored.Add(color);
			stored.UseTypeInitializers = true;
			using (DecoupledStorage storage = OptTypeInitializers.Storage) {
				storage.LanguageID = "CSharp";
				stored.Save(storage);
			}
			CoreTypeInitializersProvider plugIn = new CoreTypeInitializersProvider();
			try {
				List<string> found = CodeRush.TypeInitializers.GetTypeInitializers(new TypeReferenceExpression("System.Drawing.Color"), "CSharp");
				Assert.Equal(new[] { "Color.Empty" }, found);
				Assert.Empty(CodeRush.TypeInitializers.GetTypeInitializers(new TypeReferenceExpression("System.Drawing.Point"), "CSharp"));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}

		// The CSS style searcher's search, as its plug-in hands it the element at the caret: on a page of a project, from
		// a class attribute to the style rule of that class and the class attributes that use it.
		[Fact]
		public void CssStyleSearcher_FromAClassAttribute_FindsTheStyleOfItsClass() {
			StartCore();
			using (ParsedProject parsed = new ParsedProject("class C { }")) {
				SourceFile page = parsed.Project.AddDiskFile("/src/Page.html", false);
				ParserContext context = new ParserContext();
				context.SourceFile = page;
				using (SourceStringReader reader = new SourceStringReader("<html>\n<style>\n.price { color: red; }\n.total { color: blue; }\n</style>\n<p class=\"price\">x</p>\n</html>"))
					new HtmlParser().Parse(context, reader);
				parsed.Project.AddSourceFile(page);
				((ProjectSourceModelCache)parsed.Project.SourceModel).ForceBuildProjectSymbols(page);
				HtmlAttribute attribute = new ElementEnumerable(page, typeof(HtmlAttribute), true).Cast<HtmlAttribute>().Single(a => a.Name == "class");
				IElementCollection references = new IElementCollection();
				FileSourceRangeCollection ranges = CssStyleReferenceSearcherHelper.GetQualifiedRanges(references, attribute, new SourcePoint(6, 12), false);
				string[] found = ranges.Select(r => string.Format("{0},{1}", r.Range.Start.Line, r.Range.Start.Offset)).ToArray();
				// the name of .price's selector (after its dot), not .total's, then the class attribute's value
				Assert.Equal(new[] { "3,2", "6,11" }, found);
			}
			StartCore();
		}

		// In a class attribute of several classes, the class at the caret is the one whose name also ends an earlier class.
		[Fact]
		public void CssStyleSearcher_FromTheSecondClassOfAnAttribute_FindsThatClass() {
			StartCore();
			using (ParsedProject parsed = new ParsedProject("class C { }")) {
				SourceFile page = parsed.Project.AddDiskFile("/src/Page.html", false);
				ParserContext context = new ParserContext();
				context.SourceFile = page;
				using (SourceStringReader reader = new SourceStringReader("<html>\n<style>\n.b { color: red; }\n</style>\n<p class=\"ab b\">x</p>\n</html>"))
					new HtmlParser().Parse(context, reader);
				parsed.Project.AddSourceFile(page);
				((ProjectSourceModelCache)parsed.Project.SourceModel).ForceBuildProjectSymbols(page);
				HtmlAttribute attribute = new ElementEnumerable(page, typeof(HtmlAttribute), true).Cast<HtmlAttribute>().Single(a => a.Name == "class");
				FileSourceRangeCollection ranges = CssStyleReferenceSearcherHelper.GetQualifiedRanges(new IElementCollection(), attribute, new SourcePoint(5, 14), false);
				Assert.Equal(new[] { "3,2", "5,14" }, ranges.Select(r => string.Format("{0},{1}", r.Range.Start.Line, r.Range.Start.Offset)).ToArray());
			}
			StartCore();
		}
	}
}
