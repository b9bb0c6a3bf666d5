namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The builder's blocks, switch cases and flow breaks, as the code providers that add missing
	/// case statements (019) build them: a case's expression is an expression, or its code; an
	/// empty one (or none) makes the default case.
	/// </summary>
	public partial class ElementBuilder {
		/// <summary>{ }: a block of its own, its statements added as child nodes.</summary>
		public virtual Block BuildBlock() {
			return new Block();
		}
		public Block AddBlock(LanguageElement parent) {
			return (Block)AddNode(parent, BuildBlock());
		}

		/// <summary>case expression: (default: without an expression).</summary>
		public virtual Case BuildCase(Expression expression) {
			Case result = new Case(expression);
			result.IsDefault = expression == null;
			return result;
		}
		public Case AddCase(LanguageElement parent, object expression) {
			return (Case)AddNode(parent, BuildCase(GetExpressionOrSnippet(expression)));
		}

		public virtual Break BuildBreak() {
			return new Break();
		}
		public Break AddBreak(LanguageElement parent) {
			return (Break)AddNode(parent, BuildBreak());
		}
	}
}
