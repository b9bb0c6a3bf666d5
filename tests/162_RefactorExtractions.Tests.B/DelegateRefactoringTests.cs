using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The delegate refactorings (Refactor_Delegates), through their providers as the core asks them, on C# open in the editor.</summary>
	public class DelegateRefactoringTests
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
				new Refactor_Delegates.ConvertToAnonymousMethodPlugIn();
				new Refactor_Delegates.ConvertToLambdaExpressionPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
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
		public void ExpandLambda_IsOfferedOnALambdasParametersAndArrow_AndWritesAnAnonymousMethod()
		{
			RefactoringProvider provider = Provider("Expand Lambda Expression");
			EditorDocument document = Editor.Open("Expand.cs",
				"delegate int D(int x);\nclass C\n{\n  void F()\n  {\n    D d = (int x) => x + 1;\n  }\n}");
			// Not in the lambda's body.
			document.SetCaret(6, 22);
			Assert.Equal(RefactoringAvailability.None, AvailabilityAtCaret(provider));

			// On its arrow: the body returns the expression.
			document.SetCaret(6, 19);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			Assert.Equal("delegate int D(int x); class C { void F() { D d = delegate(int x) { return x + 1; }; } }", Flat(document));
		}

		[Fact]
		public void CompressToLambda_IsOfferedOnTheDelegateKeyword_AndWritesALambda()
		{
			RefactoringProvider provider = Provider("Compress to Lambda Expression");
			EditorDocument document = Editor.Open("Compress.cs",
				"delegate int D(int x);\nclass C\n{\n  void F()\n  {\n    D d = delegate(int x) { return x + 1; };\n  }\n}");
			// Not in the body.
			document.SetCaret(6, 33);
			Assert.Equal(RefactoringAvailability.None, AvailabilityAtCaret(provider));

			document.SetCaret(6, 12);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			Assert.Equal("delegate int D(int x); class C { void F() { D d = x => x + 1; } }", Flat(document));
		}
	}
}
