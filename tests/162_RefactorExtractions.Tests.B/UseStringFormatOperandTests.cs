using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>What Use String.Format makes of a concatenation's operands, through its provider as the core asks it.</summary>
	public class UseStringFormatOperandTests
	{
		static bool _Created;
		static RefactoringProvider Provider()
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
				StringRefactoringTests.CreateCodeStyle();
				new Refactor_UseStringFormat.UseStringFormat();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get("Use String.Format");
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		[Fact]
		public void UseStringFormat_OnAProductAddedToAString_KeepsTheProductAsAnArgument()
		{
			RefactoringProvider provider = Provider();
			EditorDocument document = Editor.Open("FormatProduct.cs",
				"class C\n{\n  string F(int n, int k)\n  {\n    return \"a\" + n * k;\n  }\n}\nnamespace System { class String { } }");
			document.SetCaret(5, 16);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { string F(int n, int k) { return string.Format(\"a{0}\", n * k); } } namespace System { class String { } }", document.Code);
		}

		[Fact]
		public void UseStringFormat_OfAnApostropheBesideAVerbatimString_WritesItOnce()
		{
			RefactoringProvider provider = Provider();
			EditorDocument document = Editor.Open("FormatApostrophe.cs",
				"class C\n{\n  string F(string s)\n  {\n    return @\"c:\\\" + \"it's \" + s;\n  }\n}\nnamespace System { class String { } }");
			document.SetCaret(5, 16);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { string F(string s) { return string.Format(@\"c:\\it's {0}\", s); } } namespace System { class String { } }", document.Code);
		}
	}
}
