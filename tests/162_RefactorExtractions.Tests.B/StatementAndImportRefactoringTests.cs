using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Flatten Conditional, Promote to Parameter, Decompose Initializer, Sort Namespace References and Split Temporary Variable, through their providers as the core asks them.</summary>
	public class StatementAndImportRefactoringTests
	{
		static bool _PlugInsCreated;
		/// <summary>
		/// Starts the core as the other tests of this project do (whichever runs first starts it),
		/// creates the plug-ins under test once, and gives the provider of the name.
		/// </summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (!_PlugInsCreated)
			{
				_PlugInsCreated = true;
				new Refactor_FlattenConditional.FlattenConditional();
				// the plug-in class is internal: created as the loader creates it
				System.Activator.CreateInstance(typeof(Refactor_PromoteToParameter.AvailabilityHelper).Assembly.GetType("Refactor_PromoteToParameter.PromoteToParameterPlugIn"), true);
				new Refactor_Initializers.ConvertToCreateSetPlugIn();
				new Refactor_OptimizeUsings.OptimizeReferencesPlugIn();
				new Refactor_Temps.SplitTemporaryVariable.SplitTemporaryVariablePlugIn();
				// the code style, which decompose initializer asks whether to declare with var
				StringRefactoringTests.CreateCodeStyle();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		/// <summary>The provider's availability at the caret after the parse that the IDE's text change events start (the editor stand-in raises none).</summary>
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}
		static string Flat(string text)
		{
			return Regex.Replace(text, @"\s+", " ");
		}

		[Fact]
		public void FlattenConditional_IsOfferedOnAnIfThatReturns_AndDropsTheRedundantElse()
		{
			RefactoringProvider provider = Provider("Flatten Conditional");
			EditorDocument document = Editor.Open("Flatten.cs",
				"class C\n{\n  int F(int a)\n  {\n    if (a > 0)\n    {\n      return 1;\n    }\n    else\n    {\n      G();\n    }\n    return 2;\n  }\n  void G() { }\n}");
			document.SetCaret(7, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 6);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { int F(int a) { if (a > 0) { return 1; } G(); return 2; } void G() { } }", Flat(document.Text));
		}
		[Fact]
		public void PromoteToParameter_IsOfferedOnALocalsDeclaration_NotOnItsUse()
		{
			// Only where it is offered: the change itself is made by the cascade manager over the
			// method's declarations and callers in the solution, and the tests' editor file is in none
			// (applied here it leaves the file unchanged).
			RefactoringProvider provider = Provider("Promote to Parameter");
			EditorDocument document = Editor.Open("Promote.cs",
				"class C\n{\n  int F(int a)\n  {\n    int b = 5;\n    return a + b;\n  }\n  int G() { return F(1); }\n}");
			document.SetCaret(6, 6);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
		}
		[Fact]
		public void DecomposeInitializer_IsOfferedOnACreationWithAnInitializer_AndAssignsEachMemberAfterIt()
		{
			RefactoringProvider provider = Provider("Decompose Initializer");
			EditorDocument document = Editor.Open("Initializer.cs",
				"class P\n{\n  public int A;\n  public int B;\n}\nclass C\n{\n  P p;\n  void F()\n  {\n    p = new P();\n    p = new P { A = 1, B = 2 };\n  }\n}");
			// An assignment: the parsers' local declarations are no statements (IStatement), so a
			// declaration's creation finds no statement to put the assignments after.
			document.SetCaret(11, 12);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(12, 12);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// The creation without its initializer, then an assignment of each member (compared without
			// the layout, which the IDE's formatter sets).
			Assert.Equal("classP{publicintA;publicintB;}classC{Pp;voidF(){p=newP();p=newP();p.A=1;p.B=2;}}", Regex.Replace(document.Text, @"\s+", ""));
		}
		[Fact]
		public void SortNamespaceReferences_IsOfferedOnUnsortedImports_AndSortsThem()
		{
			RefactoringProvider provider = Provider("Sort Namespace References");
			EditorDocument document = Editor.Open("Sorted.cs", "using System;\nusing System.Text;\nclass C\n{\n}");
			document.SetCaret(2, 9);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document = Editor.Open("Unsorted.cs", "using System.Text;\nusing System;\nclass C\n{\n}");
			document.SetCaret(3, 3);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));
			document.SetCaret(1, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			Assert.Equal("using System; using System.Text; class C { }", Flat(document.Text));
		}
		[Fact]
		public void SplitTemporaryVariable_IsOfferedOnAReassignment_AndDeclaresANewVariableFromThere()
		{
			RefactoringProvider provider = Provider("Split Temporary Variable");
			EditorDocument document = Editor.Open("SplitTemporary.cs",
				"class C\n{\n  void F()\n  {\n    int a = 1;\n    G(a);\n    a = 2;\n    G(a);\n  }\n  void G(int b) { }\n}");
			// The document's window activated, as the IDE tells the core (the plug-in keeps its state per active document).
			EventNexus.OnDocumentActivated(CodeRush.Documents.ActiveTextDocument);
			document.SetCaret(6, 7);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(7, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// The reassignment declares a new variable, and the uses after it read that one.
			Assert.Equal("class C { void F() { int a = 1; G(a); int splitA = 2; G(splitA); } void G(int b) { } }", Flat(document.Text));
		}
	}
}
