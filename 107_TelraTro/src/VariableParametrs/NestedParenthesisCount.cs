/*
 * Pairs a nesting level, starting at 0, with a token.
 */
namespace TelraTro.VariableParametrs {
	using DevExpress.CodeRush.StructuralParser;

	public class NestedParenthesisCount {
		public int NestedLevel;
		public Token TokenValue;
		public NestedParenthesisCount() {
			NestedLevel = 0;
		}
	}
}
