using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Use IsNullOrEmpty on a check of the string's length against zero, through its provider as the core asks it, on C# open in the editor.</summary>
	public class UseIsNullOrEmptyTests
	{
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates the plug-in unless an earlier test did.</summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			// Use IsNullOrEmpty asks for an IDE of 2005 or later (the method came with .NET 2.0).
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (CodeRush.Refactoring.Get(name) == null)
			{
				StringRefactoringTests.CreateCodeStyle();
				new Refactor_Strings.UseIsNullOrEmptyPlugIn();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}

		[Fact]
		public void UseIsNullOrEmpty_WritesALengthAboveZeroAsNotNullOrEmpty()
		{
			RefactoringProvider provider = Provider("Use IsNullOrEmpty");
			// The file is in no project, so no assembly declares the string and length types: the file declares them.
			EditorDocument document = Editor.Open("LengthAboveZero.cs",
				"class C\n{\n  bool F(string s)\n  {\n    return s == null || s.Length > 0;\n  }\n}\nnamespace System { class String { public int Length { get { return 0; } } } struct Int32 { } }");
			document.SetCaret(5, 22);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			// s.Length > 0 holds where the string is neither null nor empty; the null check, no partner of it, stays.
			Assert.Equal("class C { bool F(string s) { return s == null || !string.IsNullOrEmpty(s); } } namespace System { class String { public int Length { get { return 0; } } } struct Int32 { } }",
				System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " "));
		}
	}
}
