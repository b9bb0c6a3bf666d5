using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The parameter refactorings (Refactor_Parameters), through their providers as the core asks them, on C# open in the editor.</summary>
	public class ParameterRefactoringTests
	{
		static bool _Created;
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
				StringRefactoringTests.CreateCodeStyle();
				TernaryAndInitializerRefactoringTests.CoreTextCommands();
				new Refactor_Parameters.AddParameterPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		[Fact]
		public void AddParameter_IsOfferedInAMethodsSignature_NotInAnInterfacesMember()
		{
			RefactoringProvider provider = Provider("Add Parameter");
			EditorDocument document = Editor.Open("AddParameter.cs",
				"interface I\n{\n  void H(int b);\n}\nclass C\n{\n  void F(int a)\n  {\n  }\n  void G()\n  {\n    F(1);\n  }\n}");
			// The cascade's search covers the solution: the editor's file is put in a project of one.
			CodeRush.SmartTags.UpdateContext();
			var solution = new DevExpress.CodeRush.StructuralParser.SolutionElement("S");
			var project = new DevExpress.CodeRush.StructuralParser.ProjectElement("P", "/src/P.csproj");
			project.AddSourceFile((DevExpress.CodeRush.StructuralParser.SourceFile)CodeRush.Source.ActiveFileNode);
			solution.AddProject(project);
			// An interface's member is a signature alone (MethodCharacteristics.Signature).
			document.SetCaret(3, 12);
			Assert.Equal(RefactoringAvailability.Unavailable, AvailabilityAtCaret(provider));

			document.SetCaret(7, 15);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			// Not applied here: it starts a session of text fields that only the fields' engine (138),
			// the user's Enter/Esc or an undo ends, and the core allows one active refactoring at a time.
		}
	}
}
