using Xunit;
using Assert = Xunit.Assert;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>The CLR type names the visualizer reads from the types the debugger gives for its values.</summary>
	public class TypeNameTests {
		[Fact]
		public void AValueOfADeclaredTypeKeepsItsRuntimeTypeInBraces() {
			RefactoringTests.Editor.Start(() => new RallaTo.CSharpLanguage(), () => new RalsaBex.VBLanguagePlugIn(), () => new DX_JavaScriptLanguage.JavaScriptPlugin());

			Assert.Equal("object {Shop}", TypeNameUtils.TranslateToClrTypeName("CSharp", "object {Shop}"));
		}
	}
}
