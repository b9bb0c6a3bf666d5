using CR_ForEach;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>The for each plug-in, on C# open in the editor.</summary>
	public class W015bTests {
		[Fact]
		public void ForEach_DeclareOverrideItem_WritesTheOverrideOfTheIteratedMember() {
			ImportNamespaceTests.StartEditor();
			using (ForEachPlugIn plugIn = new ForEachPlugIn()) {
				plugIn.InitializePlugIn();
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
	}
}
