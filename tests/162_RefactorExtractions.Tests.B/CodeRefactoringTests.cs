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
		/// <summary>
		/// Starts the core once with the C# language, the source tree resolver and the plug-ins
		/// under test, and gives the provider of the name as the core holds it.
		/// </summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn());
			// The IDE's editor settings are read through the program's own stand-alone replacement (088).
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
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
	}
}
