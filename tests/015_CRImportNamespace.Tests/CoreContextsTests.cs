using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>106's contexts plug-in, as the core asks its contexts, on C# open in the editor.</summary>
	public class CoreContextsTests {
		const string Code = "class C\n{\n  void F(int[] a, System.Action<int> g)\n  {\n    foreach (int i in a)\n    {\n      if (i > 0)\n        g(i);\n      g = x => { int y = x; };\n    }\n    int n = a.Length;\n  }\n}";

		static ContextResult At(EditorDocument document, int line, int column, string context) {
			document.SetCaret(line, column);
			CodeRush.SmartTags.UpdateContext();
			return CodeRush.Context.Satisfied(context);
		}

		[Fact]
		public void Contexts_BreakableLoopAndExpectingAssignment_FollowTheCaret() {
			ImportNamespaceTests.StartEditor();
			using (MivoVo.CoreContextsPlugIn plugIn = new MivoVo.CoreContextsPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = Editor.Open("Contexts.cs", Code);
					Editor.Activate(document);
					// In a loop, through an if; not in a lambda's body within it, nor after the loop.
					Assert.Equal(ContextResult.Satisfied, At(document, 8, 9, "Editor\\Code\\InBreakableLoop"));
					Assert.Equal(ContextResult.NotSatisfied, At(document, 9, 26, "Editor\\Code\\InBreakableLoop"));
					Assert.Equal(ContextResult.NotSatisfied, At(document, 11, 14, "Editor\\Code\\InBreakableLoop"));
					// In a variable's initializer, not in a call.
					Assert.Equal(ContextResult.Satisfied, At(document, 11, 15, "Editor\\Code\\Analysis\\Expecting Assignment"));
					Assert.Equal(ContextResult.NotSatisfied, At(document, 8, 9, "Editor\\Code\\Analysis\\Expecting Assignment"));
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		[Fact]
		public void Mvc3Context_HoldsForAnMvc3Project_NotForAnMvc2One() {
			ImportNamespaceTests.StartEditor();
			using (MivoVo.CoreContextsPlugIn plugIn = new MivoVo.CoreContextsPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					ImportNamespaceTests.OpenInProject("Mvc.cs", "class C { }");
					CodeRush.Source.ActiveProject.SetProjectTypeGuids("{E53F8FEA-EAE0-44A6-8774-FFD645390401}");
					Assert.Equal(ContextResult.Satisfied, CodeRush.Context.Satisfied("Project\\IsMvc\\Mvc3"));
					CodeRush.Source.ActiveProject.SetProjectTypeGuids("{F85E285D-A4E0-4152-9332-AB1D724D3325}");
					Assert.Equal(ContextResult.NotSatisfied, CodeRush.Context.Satisfied("Project\\IsMvc\\Mvc3"));
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}
	}
}
