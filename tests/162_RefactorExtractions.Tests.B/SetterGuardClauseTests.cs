using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The property code providers, through their providers as the core asks them, on C# open in the editor.</summary>
	public class SetterGuardClauseTests
	{
		static bool _Created;
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates this class's plug-ins once.</summary>
		static ContentProvider Provider(string name)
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
				new Refactor_Properties.IntroduceSetterGuardClausePlugIn();
				new Refactor_Properties.RemoveSetterGuardClausePlugIn();
			}
			return CodeRush.CodeMod.Get(name);
		}
		static RefactoringAvailability AvailabilityAtCaret(ContentProvider provider)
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
		public void SetterGuardClause_IsIntroducedOnASetter_AndRemovedAgain()
		{
			ContentProvider introduce = Provider("Introduce Setter Guard Clause");
			ContentProvider remove = Provider("Remove Setter Guard Clause");
			// Visual Basic: its setter declares the value parameter that the assignment must read (C#'s is implicit, and the C# parser declares none).
			EditorDocument document = Editor.Open("Guard.vb",
				"Class C\n  Dim a As Integer\n  Public Property B As Integer\n    Get\n      Return a\n    End Get\n    Set(ByVal value As Integer)\n      a = value\n    End Set\n  End Property\nEnd Class", "Basic");
			string before = Flat(document);
			document.SetCaret(5, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(introduce));
			// No guard clause to remove yet.
			document.SetCaret(7, 6);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(remove));

			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(introduce));
			introduce.Execute();
			Assert.Equal("Class C Dim a As Integer Public Property B As Integer Get Return a End Get Set(ByVal value As Integer) If a = value Then Return End If a = value End Set End Property End Class", Flat(document));

			// Guarded now: not offered twice, and its removal is.
			document.SetCaret(7, 6);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(introduce));
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(remove));
			remove.Execute();
			Assert.Equal(before, Flat(document));
		}
	}
}
