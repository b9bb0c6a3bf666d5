using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Conditional to Case, through its provider as the core asks it, on C# open in the editor.</summary>
	public class ConditionalToCaseTests
	{
		static bool _Created;
		/// <summary>Starts the core as the other tests of this project do (whichever runs first starts it), creates the plug-in once and gives its provider.</summary>
		static RefactoringProvider Provider()
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (!_Created)
			{
				_Created = true;
				StringRefactoringTests.CreateCodeStyle();
				new Refactor_SwitchStatementToConditionals.ConditionalsToSwitchStatementPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get("Conditional to Case");
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		[Fact]
		public void ConditionalToCase_OnAnElseWhoseIfIsFollowedByOtherStatements_KeepsTheWholeElseAsTheDefault()
		{
			RefactoringProvider provider = Provider();
			EditorDocument document = Editor.Open("CaseElse.cs",
				"class C\n{\n  void F(int x)\n  {\n    if (x == 1)\n      A();\n    else\n    {\n      if (x == 2)\n        B();\n      A();\n    }\n  }\n  void A() { }\n  void B() { }\n}\nnamespace System { struct Int32 { } }");
			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { void F(int x) { switch (x) { case 1: A(); break; default: if (x == 2) B(); A(); break; } } void A() { } void B() { } } namespace System { struct Int32 { } }", document.Code);
		}

		[Fact]
		public void ConditionalToCase_IsNotOfferedOnANotEqualComparison()
		{
			RefactoringProvider provider = Provider();
			EditorDocument document = Editor.Open("CaseNotEqual.cs",
				"class C\n{\n  void F(int x)\n  {\n    if (x != 1)\n      A();\n    else\n      B();\n    if (x == 1)\n      A();\n    else\n      B();\n  }\n  void A() { }\n  void B() { }\n}\nnamespace System { struct Int32 { } }");
			document.SetCaret(9, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));

			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));
		}
	}
}
