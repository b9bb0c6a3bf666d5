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
	}
}
