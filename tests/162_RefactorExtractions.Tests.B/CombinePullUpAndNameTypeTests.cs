using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Combine Conditionals, Pull Member Up and Name Anonymous Type, through their providers as the core asks them, on C# open in the editor.</summary>
	public class CombinePullUpAndNameTypeTests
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
				new Refactor_CombineConditionals.FlattenConditional();
				new Refactor_CombineConditionals.ConsolidateConditionalBlocksPlugIn();
				new Refactor_MoveMembers.PullMemberUpPlugIn();
				new Refactor_MoveMembers.PushMemberDownPlugIn();
				new Refactor_AnonymousTypes.NameAnonymousTypePlugIn();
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
		public void CombineConditionals_JoinsSiblingIfsWithOneBody_AndNestedIfs()
		{
			RefactoringProvider provider = Provider("Combine Conditionals");
			EditorDocument document = Editor.Open("Combine.cs",
				"class C\n{\n  int F(bool a, bool b, bool c)\n  {\n    if (a)\n      return 1;\n    if (b)\n      return 1;\n    if (c)\n      return 2;\n    return 0;\n  }\n}");
			// Only on the if keyword, and only where a sibling has the same body.
			document.SetCaret(11, 6);
			Assert.Equal(RefactoringAvailability.None, AvailabilityAtCaret(provider));
			document.SetCaret(9, 5);
			Assert.Equal(RefactoringAvailability.None, AvailabilityAtCaret(provider));

			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// The conditions are joined with the short-circuit or, each in parentheses.
			Assert.Equal("class C { int F(bool a, bool b, bool c) { if ((a) || (b)) return 1; if (c) return 2; return 0; } }", Flat(document));

			// An if that holds only another if: the two are consolidated into one.
			document = Editor.Open("Consolidate.cs",
				"class C\n{\n  int F(bool a, bool b)\n  {\n    if (a)\n    {\n      if (b)\n        return 1;\n    }\n    return 0;\n  }\n}");
			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			Assert.Equal("class C { int F(bool a, bool b) { if ((a) && (b)) return 1; return 0; } }", Flat(document));
		}

		[Fact]
		public void PullMemberUp_MovesAMethodToItsBaseClass_NotOneCallingTheBase()
		{
			RefactoringProvider provider = Provider("Pull Member Up");
			EditorDocument document = Editor.Open("Pull.cs",
				"class A\n{\n  public virtual int H() { return 1; }\n}\nclass B : A\n{\n  public int F() { return 2; }\n  public int G() { return base.H(); }\n}");
			// Not on a member that calls its base class, nor off the member's name.
			document.SetCaret(8, 15);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));
			document.SetCaret(7, 22);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(7, 15);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// Applied at once: F goes after the base class's last member.
			Assert.Equal("class A { public virtual int H() { return 1; } public int F() { return 2; }} class B : A { public int G() { return base.H(); } }", Flat(document));
		}

		[Fact]
		public void NameAnonymousType_IsOfferedOnAnAnonymousTypesCreation_NotOnANamedOne()
		{
			RefactoringProvider provider = Provider("Name Anonymous Type");
			EditorDocument document = Editor.Open("Anonymous.cs",
				"class C\n{\n  void F()\n  {\n    var p = new { A = 1 };\n    var q = new C();\n  }\n}");
			// Not on a creation of a named type.
			document.SetCaret(6, 14);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			// It names the type's creations all over the project: the editor's file is put in a project of one.
			CodeRush.SmartTags.UpdateContext();
			var project = new DevExpress.CodeRush.StructuralParser.ProjectElement("P", "/src/P.csproj");
			project.AddSourceFile((DevExpress.CodeRush.StructuralParser.SourceFile)CodeRush.Source.ActiveFileNode);
			new DevExpress.CodeRush.StructuralParser.SolutionElement("S").AddProject(project);
			document.SetCaret(5, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
		}
	}
}
