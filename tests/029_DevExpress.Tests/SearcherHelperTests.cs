using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	/// <summary>The searchers' choice of the element under the caret, from the element the caret is in.</summary>
	public class SearcherHelperTests {
		[Fact]
		public void FindsTheStatementUnderTheCaretInAMethodBody() {
			Method method = new Method("Run");
			method.SetRange(new SourceRange(1, 1, 4, 2));
			method.SetNameRange(new SourceRange(1, 13, 1, 16));
			Return statement = new Return();
			statement.SetRange(new SourceRange(2, 5, 2, 12));
			method.AddNode(statement);

			Assert.Same(statement, SearcherHelper.GetActiveElement(method, new SourcePoint(2, 7), SourceRange.Empty));
		}
	}
}
