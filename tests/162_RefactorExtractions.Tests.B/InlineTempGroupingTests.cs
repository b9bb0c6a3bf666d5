using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>How Inline Temp groups the value it puts in place of the temp's references, through its provider as the core asks it.</summary>
	public class InlineTempGroupingTests
	{
		static RefactoringProvider Provider()
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			return (RefactoringProvider)CodeRush.Refactoring.Get("Inline Temp");
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		[Fact]
		public void InlineTemp_OfASumMultipliedInPlace_KeepsTheSumGrouped()
		{
			RefactoringProvider provider = Provider();
			EditorDocument document = Editor.Open("TempFolded.cs",
				"class C\n{\n  int F(int a)\n  {\n    int x = a + 2;\n    x *= 3;\n    return x;\n  }\n}");
			document.SetCaret(5, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { int F(int a) { return (a + 2) * 3; } }", document.Code);
		}

		[Fact]
		public void InlineTemp_OfAConditionalWhoseMethodIsCalled_WrapsTheConditional()
		{
			RefactoringProvider provider = Provider();
			EditorDocument document = Editor.Open("TempConditional.cs",
				"class C\n{\n  string F(bool b, string s, string t)\n  {\n    string x = b ? s : t;\n    return x.Trim();\n  }\n}");
			document.SetCaret(5, 12);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { string F(bool b, string s, string t) { return (b ? s : t).Trim(); } }", document.Code);
		}
	}
}
