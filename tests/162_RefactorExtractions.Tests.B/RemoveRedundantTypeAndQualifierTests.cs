using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Remove Redundant Type Specification and Remove Redundant Qualifier, through their providers as the core asks them, on C# open in the editor.</summary>
	public class RemoveRedundantTypeAndQualifierTests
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
				new Refactor_RemoveRedundantElement.RemoveRedundantTypeSpecificationPlugIn();
				new Refactor_RemoveRedundantElement.RemoveRedundantQualifierPlugIn();
				// the content engine, which says where a lambda's parameter types or a qualifier are redundant
				TernaryAndInitializerRefactoringTests.ContentEngine();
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
		public void RemoveRedundantTypeSpecification_IsOfferedOnAnExplicitlyTypedLambdasParametersOnly()
		{
			RefactoringProvider provider = Provider("Remove Redundant Type Specification");
			EditorDocument document = Editor.Open("TypeSpecification.cs",
				"delegate int D(int x);\nclass C\n{\n  void F()\n  {\n    D d = (int x) => x + 1;\n    D e = y => y;\n  }\n}");
			// Not in the lambda's body, nor on a lambda whose parameters have no types.
			document.SetCaret(6, 22);
			Assert.NotEqual(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			document.SetCaret(7, 11);
			Assert.NotEqual(RefactoringAvailability.Available, AvailabilityAtCaret(provider));

			// On the typed parameter. (Applying it: IdeHost.Tests' StartTests.)
			document.SetCaret(6, 13);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
		}

		[Fact]
		public void RemoveRedundantQualifier_IsOfferedOnAThisBeforeAMember_AndDeletesIt()
		{
			RefactoringProvider provider = Provider("Remove Redundant Qualifier");
			EditorDocument document = Editor.Open("Qualifier.cs",
				"class C\n{\n  int f;\n  int F(int g)\n  {\n    return this.f + g;\n  }\n}");
			// Not on the member's name after it.
			document.SetCaret(6, 17);
			Assert.NotEqual(RefactoringAvailability.Available, AvailabilityAtCaret(provider));

			document.SetCaret(6, 13);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			Assert.Equal("class C { int f; int F(int g) { return f + g; } }", Flat(document));
		}
	}
}
