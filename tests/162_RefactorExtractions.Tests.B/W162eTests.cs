using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The property code providers (w162e), through their providers as the core asks them, on C# open in the editor.</summary>
	public class W162eTests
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
			}
			return CodeRush.CodeMod.Get(name);
		}
		static RefactoringAvailability AvailabilityAtCaret(ContentProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		static string Flat(EditorDocument document)
		{
			return System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " ");
		}

		[Fact]
		public void IntroduceSetterGuardClause_IsOfferedOnASetter_AndReturnsEarlyWhenTheValueIsUnchanged()
		{
			ContentProvider provider = Provider("Introduce Setter Guard Clause");
			// Visual Basic: its setter declares the value parameter that the assignment must read (C#'s is implicit, and the C# parser declares none).
			EditorDocument document = Editor.Open("Guard.vb",
				"Class C\n  Dim a As Integer\n  Public Property B As Integer\n    Get\n      Return a\n    End Get\n    Set(ByVal value As Integer)\n      a = value\n    End Set\n  End Property\nEnd Class", "Basic");
			document.SetCaret(5, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(7, 6);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("Class C Dim a As Integer Public Property B As Integer Get Return a End Get Set(ByVal value As Integer) If a = value Then Return End If a = value End Set End Property End Class", Flat(document));
		}
	}
}
