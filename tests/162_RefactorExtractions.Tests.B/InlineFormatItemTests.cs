using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Inline Format Item's rewriting of the format string, through its provider as the core asks it, on C# open in the editor.</summary>
	public class InlineFormatItemTests
	{
		/// <summary>Starts the core as the other tests of the project do (once for all), then creates the plug-in unless an earlier test did.</summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			if (CodeRush.Refactoring.Get(name) == null)
				new Refactor_Strings.InlineFormatItemPlugIn();
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		static string InlineAt(string name, string call, int column)
		{
			RefactoringProvider provider = Provider("Inline Format Item");
			EditorDocument document = Editor.Open(name, "class C\n{\n  string F(int n)\n  {\n    return " + call + ";\n  }\n}");
			document.SetCaret(5, column);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();
			return document.Text;
		}

		[Fact]
		public void InlineFormatItem_KeepsTheFormatOfALaterItemItRenumbers()
		{
			Assert.Contains("string.Format(\"axb{0,5:X}\", n)", InlineAt("Specifier.cs", "string.Format(\"a{0}b{1,5:X}\", \"x\", n)", 29));
		}

		[Fact]
		public void InlineFormatItem_RemovesTheItemOfAnEmptyLiteral()
		{
			Assert.Contains("string.Format(\"ab{0}\", n)", InlineAt("EmptyLiteral.cs", "string.Format(\"a{0}b{1}\", \"\", n)", 29));
		}
	}
}
