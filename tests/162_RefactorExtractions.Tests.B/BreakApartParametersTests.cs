using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Break Apart Parameters, through its provider as the core asks it, on Visual Basic open in the editor.</summary>
	public class BreakApartParametersTests
	{
		static bool _Created;
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates Visual Basic and the plug-in once (unless another test class made it).</summary>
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
				new RalsaBex.VBLanguagePlugIn();
				TernaryAndInitializerRefactoringTests.CoreTextCommands();
				if (CodeRush.Refactoring.Get(name) == null)
					new Refactor_SplitCallParameters.SplitCallParametersPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}

		[Fact]
		public void BreakApartParameters_InVisualBasicWithNoProject_EndsEachBrokenLineWithAContinuation()
		{
			RefactoringProvider provider = Provider("Break Apart Parameters");
			EditorDocument document = Editor.Open("BreakApartNoProject.vb",
				"Module M\n  Sub F(a As Integer, b As Integer, c As Integer)\n  End Sub\nEnd Module", "Basic");
			document.SetCaret(2, 8);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			Assert.Equal("Module M\r\n  Sub F(a As Integer, _\r\n      b As Integer, _\r\n      c As Integer)\r\n  End Sub\r\nEnd Module", document.Text);
		}
	}
}
