using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Convert to Initializer on an assignment of a new object that a later statement creates anew, through its provider as the core asks it, on C# open in the editor.</summary>
	public class ConvertToInitializerReassignmentTests
	{
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates the plug-in unless an earlier test did.</summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			// Object initializers ask for an IDE of 2008 or later.
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (CodeRush.Refactoring.Get(name) == null)
			{
				TernaryAndInitializerRefactoringTests.CoreTextCommands();
				new Refactor_Initializers.ConvertToInitializerPlugIn();
				TernaryAndInitializerRefactoringTests.ContentEngine();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}

		[Fact]
		public void ConvertToInitializer_StopsAtASecondCreationOfTheVariable_AndKeepsItWithTheAssignmentsAfterIt()
		{
			RefactoringProvider provider = Provider("Convert to Initializer");
			EditorDocument document = Editor.Open("Recreated.cs",
				"class P\n{\n  public int A;\n  public int B;\n}\nclass C\n{\n  void F()\n  {\n    P p = null;\n    p = new P();\n    p.A = 1;\n    p = new P();\n    p.B = 2;\n  }\n}");
			document.SetCaret(11, 5);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			// Only p.A belongs to the first object; the second one starts with A unset.
			Assert.Equal("classP{publicintA;publicintB;}classC{voidF(){Pp=null;p=newP(){A=1};p=newP();p.B=2;}}", System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", ""));
		}
	}
}
