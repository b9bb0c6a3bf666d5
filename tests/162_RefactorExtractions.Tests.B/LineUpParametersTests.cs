using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Line-up Parameters, through its provider as the core asks it, on C# open in the editor.</summary>
	public class LineUpParametersTests
	{
		static bool _Created;
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates the plug-in once.</summary>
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
				new Refactor_SplitCallParameters.LineUpParametersPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}

		[Fact]
		public void LineUpParameters_IsOfferedInTheArgumentsOfACall_AndPutsThemOnOneLine()
		{
			RefactoringProvider provider = Provider("Line-up Parameters");
			EditorDocument document = Editor.Open("LineUpCall.cs",
				"class C\n{\n  void F(int a, int b, int c) { }\n  void H()\n  {\n    F(1,\n      2,\n      3);\n  }\n}");
			document.SetCaret(7, 7);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			Assert.Equal("class C { void F(int a, int b, int c) { } void H() { F(1, 2, 3); } }",
				System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " "));
		}
	}
}
