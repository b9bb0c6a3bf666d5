using System;
using System.Linq;
using System.Threading;
using CR_Templates;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The template engine (CR_Templates) in the editor stand-in of 095's tests.</summary>
	public class TemplateTests
	{
		static NewTemplateEnginePlugIn _PlugIn;
		internal static void StartTemplateEngine()
		{
			CodeProviderTests.Start();
			InversionAndCreationProviderTests.StartExpansionEngine();
			SelectionInversionTests.StartCodeStyle();
			if (_PlugIn != null)
				return;
			// The plug-in registers its engine as the core's template engine when it is initialized.
			new TemplateVariablesPlugIn();
			_PlugIn = new NewTemplateEnginePlugIn();
			// The engine reads the stored templates on a thread of its own, and filters them for the language last;
			// the test adds its template after that.
			for (int i = 0; i < 400 && CodeRush.Templates.Primary == null; i++)
				Thread.Sleep(25);
			Thread.Sleep(200);
		}

		[Fact]
		public void TemplateTypedInACSharpMethod_ExpandsAtTheCaret()
		{
			StartTemplateEngine();
			CodeRush.Templates.AddCategory("Typed Templates", null, "CSharp");
			Template template = CodeRush.Templates.AddTemplate("wlx", "Typed Templates", "CSharp");
			TemplateData item = new TemplateData();
			// The editor stand-in's view is no window, so the action hint that points at the caret is turned off.
			item.Expansion = "System.Console.WriteLine();\u00abSuppressActionHint\u00bb";
			template.Items.Add(item);
			// The engine filters its templates for a language when the IDE activates a file of it: here a file of no
			// language, then the C# file.
			CodeRush.Templates.FilterTemplates(string.Empty);
			CodeRush.Templates.FilterTemplates("CSharp");
			EditorDocument document = Editor.Open("Tpl.cs", "class T\n{\n  void M()\n  {\n    wlx\n  }\n}");
			document.SetCaret(5, 8);
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();

			Assert.True(CodeRush.Templates.ExpandAtCursor(false));

			Assert.Contains("void M() { System.Console.WriteLine(); }", document.Code);
			Assert.DoesNotContain("wlx", document.Text);
		}

		[Fact]
		public void TemplateNameWithAListUsedTwice_GivesOneNamePerEntry()
		{
			DynamicList types = new DynamicList();
			types.Add("i", "int");
			types.Add("s", "string");
			DynamicListCollection lists = new DynamicListCollection();
			lists.Add(types);
			LanguageDynamicLists languageLists = new LanguageDynamicLists("CSharp");
			languageLists.Add(new DynamicListVariable("Type", lists));
			DynamicTemplateContentList contents = new DynamicTemplateContentList();

			Assert.Equal("v", contents.AddSourceTemplate(new Template("v?Type?a?Type?"), languageLists));
			Assert.Equal(new[] { "iai", "sas" }, contents.Select(content => content.Name).ToArray());
		}

		[Fact]
		public void TemplateEditorSyntax_IsBuiltForALanguageAndTakesTheTextCommandBlocks()
		{
			StartTemplateEngine();
			// The editor page builds its syntax from the language's file under the settings folder.
			LanguageSyntaxExtension syntax = new LanguageSyntaxExtension("CSharp");
			CodeRush.Templates.AddSyntaxExtensionsForCommands(syntax);
			CodeRush.Templates.AddSyntaxExtensionsForRegex(syntax);
		}

		[Fact]
		public void ImportIntoACategoryOfTheSameName_MovesItsTemplatesThere()
		{
			TemplateCategory existing = new TemplateCategory();
			existing.Name = "Loops";
			TemplateCategoryCollection categories = new TemplateCategoryCollection();
			categories.Add(existing);
			TemplateCategory imported = new TemplateCategory();
			imported.Name = "Loops";
			Template template = new Template("fe");
			imported.Templates.Add(template);
			TemplateCategoryCollection importedCategories = new TemplateCategoryCollection();
			importedCategories.Add(imported);

			categories.ImportCategories(importedCategories);

			Assert.Equal(1, categories.Count);
			Assert.Same(template, existing.Templates[0]);
			Assert.Same(existing, template.Category);
		}
	}
}
