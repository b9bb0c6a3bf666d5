using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The code providers of the assembly, as the core asks them, on C# open in the editor.</summary>
	public class CodeProviderTests
	{
		/// <summary>The editor and core, started once for every test of the assembly, with the C# language and the plug-ins tested.</summary>
		internal static void Start()
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new Code_Deletions.RemoveRegionDirectivesPlugIn());
		}

		[Fact]
		public void RemoveRegionDirectives_IsOfferedOnARegionLine_AndDeletesBothDirectives()
		{
			Start();
			ContentProvider provider = CodeRush.CodeMod.Get("Remove Region Directives");
			EditorDocument document = Editor.Open("Regions.cs", "class C\n{\n  #region Fields\n  int a;\n  #endregion\n  int b;\n}");

			document.SetCaret(4, 4);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.NotAvailable, provider.GetAvailability());

			document.SetCaret(3, 5);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			Assert.Equal("class C { int a; int b; }", document.Code);
		}
	}
}
