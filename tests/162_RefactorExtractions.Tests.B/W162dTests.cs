using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The string refactorings (w162d), through their providers as the core asks them, on C# open in the editor.</summary>
	public class W162dTests
	{
		static bool _Created;
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates this class's plug-ins once.</summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			if (!_Created)
			{
				_Created = true;
				new Refactor_Strings.SplitStringLiteralPlugIn();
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
		public void SplitString_IsOfferedBetweenCharactersButNotInsideAnEscapeOrADoubledQuote_AndSplitsTheLiteral()
		{
			RefactoringProvider provider = Provider("Split String");
			EditorDocument document = Editor.Open("SplitString.cs",
				"class C\n{\n  string F()\n  {\n    return \"ab\\tcd\";\n  }\n  string G() { return @\"x\"\"y\"; }\n}");
			// Between the backslash and the t of \t.
			document.SetCaret(5, 16);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));
			// Between the two quotes of the verbatim literal's doubled quote.
			document.SetCaret(7, 27);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 14);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { string F() { return \"a\" «Caret»+ \"b\\tcd\"; } string G() { return @\"x\"\"y\"; } }", Flat(document));
		}
	}
}
