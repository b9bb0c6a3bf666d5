using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The string refactorings, through their providers as the core asks them, on C# open in the editor.</summary>
	public class StringRefactoringTests
	{
		static bool _Created;
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates this class's plug-ins once.</summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			// Use IsNullOrEmpty asks for an IDE of 2005 or later (the method came with .NET 2.0).
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (!_Created)
			{
				_Created = true;
				// The code style, whose choice of built-in type names the string calls follow.
				CreateCodeStyle();
				new Refactor_Strings.SplitStringLiteralPlugIn();
				new Refactor_Strings.UseIsNullOrEmptyPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		static readonly object _CodeStyleLock = new object();
		/// <summary>
		/// Creates the code style plug-in once for the process: its engine registers only once, and
		/// the test classes that need it (ConditionalTypeAndMemberRefactoringTests too) run in any order.
		/// </summary>
		internal static void CreateCodeStyle()
		{
			lock (_CodeStyleLock)
			{
				System.Reflection.FieldInfo engine = typeof(CodeRush).Assembly.GetType("DevExpress.CodeRush.Core.CodeStyleServices")
					.GetField("_Engine", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
				if (engine.GetValue(null) == null)
					new DorbeVia.CodeStylePlugIn();
			}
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

			// The caret's text command stays in the text unless the text commands' plug-in (106) was loaded by an
			// earlier test of the process: the text is compared without it.
			Assert.Equal("class C { string F() { return \"a\" + \"b\\tcd\"; } string G() { return @\"x\"\"y\"; } }", Flat(document).Replace("«Caret»", ""));
		}
	
		[Fact]
		public void UseIsNullOrEmpty_IsOfferedOnANullAndEmptyCheckButNotOnAnotherComparison_AndWritesTheCall()
		{
			RefactoringProvider provider = Provider("Use IsNullOrEmpty");
			// The file is in no project, so no assembly declares the string type: the file declares it.
			EditorDocument document = Editor.Open("NullOrEmpty.cs",
				"class C\n{\n  bool F(string s)\n  {\n    bool a = s == \"a\";\n    return s == null || s == \"\";\n  }\n}\nnamespace System { class String { } }");
			document.SetCaret(5, 14);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(6, 22);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// Each check becomes the call; the expression simplifier that merges the two equal calls is
			// Refactor_Engine's (not in the build), so both stay.
			Assert.Equal("class C { bool F(string s) { bool a = s == \"a\"; return string.IsNullOrEmpty(s) || string.IsNullOrEmpty(s); } } namespace System { class String { } }", Flat(document));
		}
}
}
