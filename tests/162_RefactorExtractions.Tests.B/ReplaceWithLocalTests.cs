using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Replace with Local, through its provider as the core asks it, on C# open in the editor.</summary>
	public class ReplaceWithLocalTests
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
				new Refactor_Replacement.ReplaceWithLocalPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}

		[Fact]
		public void ReplaceWithLocal_IsOfferedInAnIfsCondition_OnTheValueOfALocalOfTheMethod()
		{
			RefactoringProvider provider = Provider("Replace with Local");
			EditorDocument document = Editor.Open("ReplaceWithLocalCondition.cs",
				"class C\n{\n  void F(string s)\n  {\n    int n = s.Length;\n    if (s.Length > 0)\n      F(s);\n  }\n}");
			document.Select(6, 9, 6, 17);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			Assert.Equal("class C { void F(string s) { int n = s.Length; if (n > 0) F(s); } }",
				System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " "));
		}
	}
}
