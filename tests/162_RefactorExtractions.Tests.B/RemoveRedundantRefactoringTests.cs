using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The Remove Redundant refactorings, through their providers as the core asks them, on C# open in the editor; the content engine says what is redundant.</summary>
	public class RemoveRedundantRefactoringTests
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
				new Refactor_RemoveRedundantElement.RemoveRedundantConstructorPlugIn();
				new Refactor_RemoveRedundantElement.RemoveRedundantCallPlugIn();
				new Refactor_RemoveRedundantElement.RemoveRedundantDelegateCreationPlugIn();
				// the content engine, which says what is redundant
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
			return System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", "");
		}

		[Fact]
		public void RemoveRedundantConstructor_IsOfferedOnAnEmptyPublicConstructor_AndDeletesIt()
		{
			RefactoringProvider provider = Provider("Remove Redundant Constructor");
			EditorDocument document = Editor.Open("RedundantConstructor.cs",
				"class C\n{\n  public C(int a)\n  {\n  }\n}\nclass D\n{\n  public D()\n  {\n  }\n  int F() { return 1; }\n}");
			// A constructor with a parameter is not redundant.
			document.SetCaret(3, 11);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(9, 11);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("classC{publicC(inta){}}classD{intF(){return1;}}", Flat(document));
		}

		[Fact]
		public void RemoveRedundantCall_IsOfferedOnABaseCallWithoutArguments_AndDeletesItWithItsColon()
		{
			RefactoringProvider provider = Provider("Remove Redundant Call");
			EditorDocument document = Editor.Open("RedundantCall.cs",
				"class B\n{\n  public B() { }\n  public B(int a) { }\n}\nclass C : B\n{\n  public C(int a) : base(a) { }\n  public C() : base() { }\n}");
			// A base call that passes arguments is not redundant.
			document.SetCaret(8, 22);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(9, 17);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("classB{publicB(){}publicB(inta){}}classC:B{publicC(inta):base(a){}publicC(){}}", Flat(document));
		}

		[Fact]
		public void RemoveRedundantDelegateCreation_IsOfferedOnANewDelegateOfAMethod_AndLeavesTheMethod()
		{
			RefactoringProvider provider = Provider("Remove Redundant Delegate Creation");
			EditorDocument document = Editor.Open("RedundantDelegate.cs",
				"delegate void D();\nclass C\n{\n  void F() { }\n  void G()\n  {\n    D d = new D(F);\n  }\n}");
			// A delegate type of the source (the tests load no framework assemblies); not on the declared variable's type.
			document.SetCaret(7, 5);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(7, 13);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("delegatevoidD();classC{voidF(){}voidG(){Dd=F;}}", Flat(document));
		}
	}
}
