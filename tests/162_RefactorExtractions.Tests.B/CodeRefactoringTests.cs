using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The refactorings on code, through their providers as the core asks them, on C# open in the editor.</summary>
	public class CodeRefactoringTests
	{
		static bool _Created;
		/// <summary>
		/// Starts the core once with the C# language, the source tree resolver and the plug-ins
		/// under test, and gives the provider of the name as the core holds it.
		/// </summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				// the linked identifiers the refactorings link names with (116), the text expansions they write with (137)
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			// The IDE's editor settings are read through the program's own stand-alone replacement (088).
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (!_Created)
			{
				_Created = true;
				new Refactor_Loops.ForToForEachPlugIn();
				// the code style (103), which names the foreach variable
				StringRefactoringTests.CreateCodeStyle();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		[Fact]
		public void InlineTemp_IsOfferedAtALocalsDeclaration_AndPutsItsValueInPlaceOfItsReferences()
		{
			RefactoringProvider provider = Provider("Inline Temp");
			EditorDocument document = Editor.Open("Temp.cs",
				"class C\n{\n  int F(int a)\n  {\n    int x = a + 2;\n    return x * 3;\n  }\n}");
			document.SetCaret(6, 5);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { int F(int a) { return (a + 2) * 3; } }", document.Code);
		}

		[Fact]
		public void LockToTryFinally_IsOfferedOnTheLockKeyword_AndEntersAndExitsTheMonitor()
		{
			RefactoringProvider provider = Provider("Lock to Try/Finally");
			EditorDocument document = Editor.Open("Lock.cs",
				"class C\n{\n  void F()\n  {\n    lock (this)\n    {\n      G();\n    }\n  }\n  void G() { }\n}");
			document.SetCaret(7, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 6);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The monitor entered before a try whose finally exits it, the lock's body in the try
			// (compared without the layout, which the IDE's formatter sets).
			Assert.Equal("classC{voidF(){System.Threading.Monitor.Enter(this);try{G();}finally{System.Threading.Monitor.Exit(this);}}voidG(){}}",
				System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", ""));
		}

		[Fact]
		public void ForEachToFor_IsOfferedOnAForEachOverAnArray_AndWalksItByIndex()
		{
			RefactoringProvider provider = Provider("ForEach to For");
			EditorDocument document = Editor.Open("ForEach.cs",
				"class C\n{\n  void F(int[] items)\n  {\n    foreach (int item in items)\n    {\n      G(item);\n    }\n  }\n  void G(int a) { }\n}");
			document.SetCaret(7, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 6);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The header written over the foreach up to its closing parenthesis, the element read by
			// index. The index's uses are written as multi-link text commands, which the core takes out
			// of the text as it applies the change (and links their places).
			Assert.Equal("class C { void F(int[] items) { for (int i = 0; i < items.Length; i++) { G((int)items[i]); } } void G(int a) { } }",
				System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " "));
		}

		[Fact]
		public void ForToForEach_OverAnArray_KeepsALocalOfTheElementTypeThatIsNotTheElement()
		{
			RefactoringProvider provider = Provider("For to ForEach");
			EditorDocument document = Editor.Open("ForToForEach.cs",
				"class C\n{\n  int F(int[] items)\n  {\n    int sum = 0;\n    for (int i = 0; i < items.Length; i++)\n    {\n      int total = 0;\n      total = total + items[i];\n      sum = sum + total;\n    }\n    return sum;\n  }\n}");
			document.SetCaret(6, 6);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The running total stays declared and named (the foreach variable's name is a link text command).
			string code = System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " ");
			Assert.Contains("in items) { int total = 0; total = total + ", code);
			Assert.Contains("; sum = sum + total; } return sum;", code);
		}

		[Fact]
		public void IntroduceConstant_IsOfferedOnALiteral_AndDeclaresAConstantForIt()
		{
			RefactoringProvider provider = Provider("Introduce Constant");
			EditorDocument document = Editor.Open("Constant.cs",
				"class C\n{\n  int F(int a)\n  {\n    return a * 42;\n  }\n}");
			// The IDE activates the document's window: the linked identifiers take its storage.
			EventNexus.OnDocumentActivated(CodeRush.Documents.ActiveTextDocument);
			document.SetCaret(5, 12);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 17);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The literal replaced by the constant named after its type, declared with the literal's
			// value before the statement that uses it (the declaration's name is written by the link text
			// command of 116, which hears of the expansion's start through the core's text commands).
			string code = System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " ");
			Assert.Matches(@"\{ const int INT_Constant = 42;\s*return a \* INT_Constant; \}", code);
		}
	}
}
