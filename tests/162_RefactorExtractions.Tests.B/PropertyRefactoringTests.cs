using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Remove Private Setter, Create Backing Store and Initialize Conditionally, through their providers as the core asks them, on C# open in the editor.</summary>
	public class PropertyRefactoringTests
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
				AnonymousMethodParametersAndUnusedMemberTests.LinkedIdentifiersEngine();
				new Refactor_Properties.RemoveSetterPlugIn();
				new Refactor_Properties.CreateBackingStorePlugIn();
				new Refactor_RemoveRedundantElement.RemoveRedundantAssignmentPlugIn();
								TernaryAndInitializerRefactoringTests.ContentEngine();
				// the code style (103), which names the backing store's field
				StringRefactoringTests.CreateCodeStyle();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			// The parse the IDE's text change events start (the editor stand-in raises none).
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}
		static string Flat(EditorDocument document)
		{
			return System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " ");
		}

		[Fact]
		public void RemovePrivateSetter_IsOfferedOnAPrivateSetter_AndDropsIt()
		{
			RefactoringProvider provider = Provider("Remove Private Setter");
			EditorDocument document = Editor.Open("RemoveSetter.cs",
				"class C\n{\n  int _p;\n  public int P { get { return _p; } private set { _p = value; } }\n}");
			// Not in the getter.
			document.SetCaret(4, 19);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));
			document.SetCaret(4, 45);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			Assert.Equal("class C { int _p; public int P { get { return _p; } } }", Flat(document));
		}

		[Fact]
		public void CreateBackingStore_IsOfferedOnAnAutoImplementedProperty_AndGivesItAField()
		{
			RefactoringProvider provider = Provider("Create Backing Store");
			EditorDocument document = Editor.Open("BackingStore.cs",
				"class C\n{\n  public int P { get; set; }\n}");
			document.SetCaret(3, 15);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// A field named by the code style (103) before the property, whose accessors read and write it; the accessors
			// keep the property's visibility without writing it.
			Assert.Equal("class C { private int p; public int P { get { return p; } set { p = value; } }}", Flat(document));
		}

		[Fact]
		public void InitializeConditionally_IsOfferedOnALocalAssignedInAnIfWithoutElse_AndMovesItsValueToAnElse()
		{
			RefactoringProvider provider = Provider("Initialize Conditionally");
			EditorDocument document = Editor.Open("InitializeConditionally.cs",
				"class C\n{\n  void F(bool c)\n  {\n    int a = 0;\n    if (c)\n      a = 1;\n  }\n}");
			document.SetCaret(5, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// The declaration keeps no value, and the value it had goes to an else of the if.
			Assert.Equal("class C { void F(bool c) { int a; if (c) a = 1; else a = 0; } }", Flat(document));
		}
	}
}
