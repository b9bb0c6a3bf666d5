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
				() => new Refactor_SplitMultivariableDeclaration.SplitMultivariableDeclarationPlugIn(),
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
		[Fact]
		public void CreateMultivariableDeclaration_IsOfferedOnTwoSelectedDeclarationsOfOneType_AndJoinsThem()
		{
			RefactoringProviderBase provider = Provider("Create Multi-variable Declaration");
			EditorDocument document = Editor.Open("Fields.cs", "class C\n{\n  int a;\n  int b;\n  string t;\n}");

			document.Select(3, 3, 5, 12);
			Assert.Equal(RefactoringAvailability.NotAvailable, Availability(provider));

			document.Select(3, 3, 4, 9);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();

			// The declaration is generated with the first one's visibility, written out.
			Assert.Equal("class C { private int a, b; string t; }", document.Code);
		}

		[Fact]
		public void SplitMultivariableDeclaration_IsOfferedOnADeclarationOfTwo_AndWritesOnePerVariable()
		{
			RefactoringProviderBase provider = Provider("Split Multi-variable Declaration");
			EditorDocument document = Editor.Open("Split.cs", "class C\n{\n  int a, b = 2;\n  string t;\n}");

			document.SetCaret(4, 11);
			Assert.Equal(RefactoringAvailability.NotAvailable, Availability(provider));

			document.SetCaret(3, 8);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();

			Assert.Equal("class C { int a; int b = 2; string t; }", document.Code);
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
			provider.Execute();

			// A declaration of the expression's type before the statement that uses it, and the
			// expression replaced by the local's name. The declaration is a text expansion: the
			// plug-ins of its caret, link and anchor commands (106, 116) are not loaded here, so
			// the expansion engine leaves those fields (and the name the link would write) as they stand.
			Assert.Equal("class C { int F(string s) { string «Caret»«Link»«BlockAnchor» = \"text\"; return s.Length + newVariable.Length; } }", document.Code);
		}

		[Fact]
		public void IntroduceLocal_NamesAQuotientByAnIntegerAfterItsPart()
		{
			RefactoringProviderBase provider = Provider("Introduce Local");
			EditorDocument document = Editor.Open("Part.cs", "class C\n{\n  int F(int total)\n  {\n    return total / 4;\n  }\n}");
			document.Select(5, 12, 5, 21);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();
			Assert.Contains("return quarterTotal;", document.Code);
		}
	
		[Fact]
		public void ExtractMethod_IsOfferedOnSelectedStatements_AndMovesThemIntoAMethod()
		{
			RefactoringProviderBase provider = Provider("Extract Method");
			EditorDocument document = Editor.Open("Method.cs", "class C\n{\n  void G(int a)\n  {\n    int y = a * 2;\n    System.Console.WriteLine(y);\n  }\n}");

			document.SetCaret(5, 9);
			Assert.Equal(RefactoringAvailability.NotAvailable, Availability(provider));

			document.Select(5, 5, 6, 33);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));

			// What applying it writes (applying it opens the target picker, where the user picks
			// the place of the new method).
			Refactor_Extractions.ExtractMethodInfo info = new Refactor_Extractions.ExtractMethodRefactoring(new Refactor_Extractions.ExtractMethodOptions(),
				CodeRush.Source.ActiveMethod, CodeRush.TextViews.Active.Selection.Range).BuildExtractMethodInfo();
			// The new method, named after the one the code comes from, holds the statements and takes
			// the parameter of the method they come from that they use; a call passing it replaces them.
			Assert.Equal("private static void «Caret»«MultiLink(GExtracted)»«BlockAnchor»(int «MultiLink(a)») { int y = «MultiLink(a)» * 2; System.Console.WriteLine(y); }",
				System.Text.RegularExpressions.Regex.Replace(info.BuildExtractedMethodExpansion(), @"\s+", " ").Trim());
			Assert.Equal("«Marker»«MultiLink(GExtracted)»(a);", Refactor_Extractions.EmExpansionBuilder.BuildCallingSideExpansion(info).Trim());
		}
	}
}
