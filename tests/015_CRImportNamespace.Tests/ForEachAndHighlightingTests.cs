using CR_ForEach;
using CR_StructuralHighlighting;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>The for each plug-in, on C# open in the editor.</summary>
	public class ForEachAndHighlightingTests {
		[Fact]
		public void ForEach_DeclareOverrideItem_WritesTheOverrideOfTheIteratedMember() {
			ImportNamespaceTests.StartEditor();
			using (ForEachPlugIn plugIn = new ForEachPlugIn()) {
				// Set up by its own EndInit, as the loader creates it.
				try {
					EditorDocument document = Editor.Open("ForEach.cs", "abstract class B\n{\n  public abstract int F(int x);\n}\nclass C : B\n{\n}");
					Editor.Activate(document);
					document.SetCaret(6, 2);
					TypeDeclaration baseType = (TypeDeclaration)CodeRush.Source.ActiveFileNode.Nodes[0];
					// As a template run by the ForEach command asks it for the item iterated.
					CodeRush.Templates.ForEachElement = baseType.Nodes[0] as IElement;
					string code = CodeRush.Strings.Get("DeclareOverrideItem", "");
					Assert.Equal("public override int F(int x) { }", System.Text.RegularExpressions.Regex.Replace(code, @"\s+", " ").Trim());
				}
				finally {
					CodeRush.Templates.ForEachElement = null;
					plugIn.FinalizePlugIn();
				}
			}
		}
		[Fact]
		public void StructuralHighlighting_Settings_KeepACustomLineAndASwitchedOffElementOverASaveAndLoad() {
			ImportNamespaceTests.StartEditor();
			StructuralElementSettingCollection settings = new StructuralElementSettingCollection();
			settings.InitializeWithDefaults();
			StructuralElementSetting method = settings.Find(LanguageElementType.Method);
			Assert.Equal(System.Drawing.Color.FromArgb(50, System.Drawing.Color.DarkRed), method.GetLineColor());
			Assert.False(settings.Find(LanguageElementType.Class).ShouldPaint);
			method.Color = System.Drawing.Color.Green;
			method.ShouldPaint = false;
			using (DecoupledStorage storage = OptStructuralHighlighting.Storage) {
				settings.Save("Round Trip", storage);
				StructuralElementSettingCollection loaded = new StructuralElementSettingCollection();
				loaded.Load("Round Trip", storage);
				StructuralElementSetting loadedMethod = loaded.Find(LanguageElementType.Method);
				Assert.False(loadedMethod.ShouldPaint);
				Assert.Equal(System.Drawing.Color.FromArgb(50, System.Drawing.Color.Green).ToArgb(), loadedMethod.GetLineColor().ToArgb());
				Assert.Equal(StructuralElementSetting.DefaultThickness, loadedMethod.Thickness);
			}
		}
	}
}
