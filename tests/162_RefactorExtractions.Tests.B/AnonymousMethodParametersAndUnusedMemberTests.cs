using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Name Anonymous Method, Break Apart Parameters and Remove Unused Member, through their providers as the core asks them, on C# open in the editor.</summary>
	public class AnonymousMethodParametersAndUnusedMemberTests
	{
		static bool _Created;
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates this class's plug-ins once.</summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (!_Created)
			{
				_Created = true;
				TernaryAndInitializerRefactoringTests.CoreTextCommands();
				LinkedIdentifiersEngine();
				new Refactor_NameAnonymousMethod.Refactor_NameAnonymousMethodPlugIn();
				new Refactor_SplitCallParameters.SplitCallParametersPlugIn();
				new Refactor_RemoveRedundantElement.RemoveUnusedMember();
				// the content engine, which says what is unused
				TernaryAndInitializerRefactoringTests.ContentEngine();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		static bool _EngineCreated;
		/// <summary>
		/// The links of a name written in several places (a new member and its uses, the MultiLink text command), which the
		/// program loads from 116: created once for the test classes that apply such refactorings, whichever runs first.
		/// </summary>
		internal static void LinkedIdentifiersEngine()
		{
			if (_EngineCreated)
				return;
			_EngineCreated = true;
			new ElmeLix.MultiDocumentLidEnginePlugIn();
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}
		static string Flat(EditorDocument document)
		{
			return System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " ");
		}

		[Fact]
		public void NameAnonymousMethod_IsOfferedOnTheDelegateKeyword_AndMovesTheBodyIntoAMethod()
		{
			RefactoringProvider provider = Provider("Name Anonymous Method");
			EditorDocument document = Editor.Open("NameAnonymous.cs",
				"delegate int D(int x);\nclass C\n{\n  void G()\n  {\n    int k = 1;\n    D e = delegate(int y) { return y + k; };\n    D d = delegate(int x) { return x + 1; };\n  }\n}");
			// Not in the body, nor on one that reads a local of the method it is in.
			document.SetCaret(8, 31);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));
			document.SetCaret(7, 12);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(8, 12);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// Applying it starts the target picker; Enter accepts the place it starts at.
			CodeRush.Refactoring.ActivePicker.Accept();

			// A private method of the delegate's signature before G (static: it uses no instance member), and its name in place
			// of the anonymous method (a link of the two, 116).
			Assert.Equal("delegate int D(int x); class C { private static int NewMethod(int x) { return x + 1; } void G() { int k = 1; D e = delegate(int y) { return y + k; }; D d = NewMethod; } }", Flat(document));
		}

		[Fact]
		public void NameAnonymousMethod_NamesTheMethodApartFromOneTheClassDeclares()
		{
			RefactoringProvider provider = Provider("Name Anonymous Method");
			EditorDocument document = Editor.Open("NameAnonymousTaken.cs",
				"delegate int D(int x);\nclass C\n{\n  void NewMethod() { }\n  void G()\n  {\n    int NewMethod = 0;\n    D d = delegate(int x) { return x + 1; };\n  }\n}");
			document.SetCaret(8, 12);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			CodeRush.Refactoring.ActivePicker.Accept();

			Assert.Contains("private static int NewMethod1(int x) { return x + 1; }", Flat(document));
			Assert.Contains("D d = NewMethod1;", Flat(document));
		}
	
		[Fact]
		public void BreakApartParameters_IsOfferedInAListOfThreeParametersOnOneLine_AndPutsEachOnALine()
		{
			RefactoringProvider provider = Provider("Break Apart Parameters");
			EditorDocument document = Editor.Open("BreakApart.cs",
				"class C\n{\n  void F(int a, int b, int c) { }\n  void G(int a, int b) { }\n  void H()\n  {\n    F(1, 2, 3);\n  }\n}");
			// Not in a list of fewer parameters than the options ask (three), nor in a method's body.
			document.SetCaret(4, 12);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));
			document.SetCaret(6, 3);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(3, 12);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// Each parameter after the first on a line of its own, one tab (four columns) in from the method's start: the
			// block indentation the options default to.
			Assert.Equal("class C\r\n{\r\n  void F(int a,\r\n      int b,\r\n      int c) { }\r\n  void G(int a, int b) { }\r\n  void H()\r\n  {\r\n    F(1, 2, 3);\r\n  }\r\n}", document.Text);
		}
	
		[Fact]
		public void RemoveUnusedMember_IsOfferedOnAPrivateMethodNothingCalls_AndDeletesIt()
		{
			RefactoringProvider provider = Provider("Remove Unused Member");
			EditorDocument document = Editor.Open("Unused.cs",
				"class C\n{\n  private void F() { }\n  public void G() { H(); }\n  private void H() { }\n}");
			// Not on a public method (others may call it). The references are searched in the solution, and the editor's file
			// is in none: the private H that G calls is not tested here.
			document.SetCaret(4, 16);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(3, 17);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The method goes with its whole line.
			Assert.Equal("class C\r\n{\r\n  public void G() { H(); }\r\n  private void H() { }\r\n}", document.Text);
		}
	}
}
