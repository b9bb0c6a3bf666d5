using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Use String.Compare's selection rule, through its provider as the core asks it, on C# open in the editor.</summary>
	public class UseStringCompareTests
	{
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates the plug-in unless an earlier test did.</summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			// The content engine (104) has the last word on the refactoring's availability.
			TernaryAndInitializerRefactoringTests.ContentEngine();
			if (CodeRush.Refactoring.Get(name) == null)
				new Refactor_Strings.UseStringCompare();
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}

		[Fact]
		public void UseStringCompare_IsNotOfferedOnASelectionThatRunsPastTheComparisonOverCode()
		{
			RefactoringProvider provider = Provider("Use String.Compare");
			EditorDocument document = Editor.Open("CompareSelection.cs",
				"class C\n{\n  void F(string a, string b, int c)\n  {\n    if ( a == b) c = 1;\n  }\n}\nnamespace System { class String { } }");
			// A space before the comparison and nothing after it.
			document.Select(5, 9, 5, 16);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Enabled, provider.GetAvailability());

			// From the end of the if to the space before the comparison, the caret there: ") c = 1;", which the
			// refactoring would delete, follows the comparison.
			document.Select(5, 23, 5, 9);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Unavailable, provider.GetAvailability());
		}
	}
}
