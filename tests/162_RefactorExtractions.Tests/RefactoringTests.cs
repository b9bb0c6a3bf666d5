using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The refactorings of Refactor_All, through their providers as the core asks them, on C# open in the editor.</summary>
	public class RefactoringTests
	{
		/// <summary>
		/// Starts the core once with the C# language, the source tree resolver, the code style
		/// (the naming rules), the text expansion engine and the plug-ins under test, and gives the
		/// provider of the name as the core holds it.
		/// </summary>
		static RefactoringProviderBase Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(), () => new DorbeVia.CodeStylePlugIn(), () => new VeldeTro.TextExpansionEnginePlugin(),
				() => new Refactor_CreateMultivariableDeclaration.CreateMultivariableDeclarationPlugIn(),
				() => new Refactor_Extractions.IntroduceLocalPlugIn(),
				// the extract method plug-in is internal, as the loader creates plug-ins by reflection
				() => System.Activator.CreateInstance(typeof(Refactor_Extractions.IntroduceLocalPlugIn).Assembly.GetType("Refactor_Extractions.ExtractMethodPlugIn"), true));
			// The IDE's editor settings are read through the program's own stand-alone replacement (088).
			ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			return CodeRush.Refactoring.Get(name);
		}
		static RefactoringAvailability Availability(RefactoringProviderBase provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}
		/// <summary>
		/// The one document the tests share (the editor stand-in keeps the first it opens active):
		/// a method, then fields that one test joins, below the lines the other reads.
		/// </summary>
		static EditorDocument _Document;
		static EditorDocument Document
		{
			get
			{
				return _Document ?? (_Document = Editor.Open("Code.cs",
					"class C\n{\n  int F(string s)\n  {\n    return s.Length + \"text\".Length;\n  }\n  void G()\n  {\n    int y = 6 * 2;\n    System.Console.WriteLine(y);\n  }\n  int a;\n  int b;\n  string t;\n}"));
			}
		}

		[Fact]
		public void CreateMultivariableDeclaration_IsOfferedOnTwoSelectedDeclarationsOfOneType_AndJoinsThem()
		{
			RefactoringProviderBase provider = Provider("Create Multi-variable Declaration");
			EditorDocument document = Document;
			System.Console.WriteLine("DBG " + CodeRush.Documents.ActiveTextDocument.FullName + " " + CodeRush.TextViews.Active.GetHashCode() + " " + CodeRush.Documents.ActiveTextDocument.LineCount);
			document.Select(12, 3, 14, 12);
			System.Console.WriteLine("DBG " + CodeRush.Caret.Line + " " + CodeRush.TextViews.Active.Caret.Line+ " " + CodeRush.TextViews.Active.GetHashCode());

			document.Select(12, 3, 14, 12);
			Assert.Equal(RefactoringAvailability.NotAvailable, Availability(provider));

			document.Select(12, 3, 13, 9);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();

			// The declaration is generated with the first one's visibility, written out.
			Assert.Equal("class C { int F(string s) { return s.Length + \"text\".Length; } void G() { int y = 6 * 2; System.Console.WriteLine(y); } private int a, b; string t; }", document.Code);
		}

		[Fact]
		public void IntroduceLocal_IsOfferedOnASelectedExpression_AndDeclaresALocalForIt()
		{
			RefactoringProviderBase provider = Provider("Introduce Local");
			EditorDocument document = Editor.Open("Local.cs", "class C\n{\n  int F(string s)\n  {\n    return s.Length + \"text\".Length;\n  }\n}");

			// Without a selection it is offered on a string literal only.
			document.SetCaret(5, 12);
			Assert.Equal(RefactoringAvailability.NotAvailable, Availability(provider));

			document.Select(5, 23, 5, 29);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));

			// What applying it writes (the editor stand-in has no line markers for the core's
			// edit points, so the edit itself is not made here): a declaration of the
			// expression's type, its name linked, before the statement that uses the expression,
			// and the one occurrence replaced by the name.
			Expression expression = SourceUtils.GetSelectedExpression(CodeRush.Source.ActiveMethod, CodeRush.TextViews.Active.Selection.Range);
			LanguageElement scope;
			LanguageElementCollection replaced;
			Refactor_Extractions.CodeInsertionPoint point;
			string name, declaration;
			new Refactor_Extractions.IntroduceLocal(new Refactor_Extractions.IntroduceLocalOptions()).GetRefactoringInfo(
				expression, CodeRush.Documents.ActiveTextDocument, false, out scope, out replaced, out point, out name, out declaration);
			Assert.Equal("string «Caret»«Link(" + name + ")»«BlockAnchor» = \"text\";", declaration.Trim());
			Assert.Equal(new SourcePoint(5, 5), point.Point);
			Assert.Single(replaced);
			provider.Execute();
			System.Console.WriteLine("APPLIED: " + document.Text);
		}
	
		[Fact]
		public void ExtractMethod_IsOfferedOnSelectedStatements_AndMovesThemIntoAMethod()
		{
			RefactoringProviderBase provider = Provider("Extract Method");
			EditorDocument document = Document;

			document.SetCaret(9, 9);
			Assert.Equal(RefactoringAvailability.NotAvailable, Availability(provider));

			document.Select(9, 5, 10, 33);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));

			// What applying it writes (see above: the edit itself needs the editor's line markers).
			Refactor_Extractions.ExtractMethodInfo info = new Refactor_Extractions.ExtractMethodRefactoring(new Refactor_Extractions.ExtractMethodOptions(),
				CodeRush.Source.ActiveMethod, CodeRush.TextViews.Active.Selection.Range).BuildExtractMethodInfo();
			// The new method, named after the one the code comes from, holds the statements; a call replaces them.
			Assert.Equal("private static void «Caret»«MultiLink(GExtracted)»«BlockAnchor»() { int y = 6 * 2; System.Console.WriteLine(y); }",
				System.Text.RegularExpressions.Regex.Replace(info.BuildExtractedMethodExpansion(), @"\s+", " ").Trim());
			Assert.Equal("«MultiLink(GExtracted)»();", info.GetCallingSideString().Trim());
		}
	}
}
