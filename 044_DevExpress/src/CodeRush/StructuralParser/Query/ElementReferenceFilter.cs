/*
 * Accepts element reference expressions and skips their children. A walk with this filter
 * therefore yields outermost references but not references nested inside them.
 */
namespace DevExpress.CodeRush.StructuralParser.Query {
	class ElementReferenceFilter : ElementFilterBase {
		bool IsElementReference(IElement element) {
			return element is IElementReferenceExpression;
		}
		public override bool Apply(IElement element) {
			return IsElementReference(element);
		}
		public override bool SkipChildren(IElement element) {
			return IsElementReference(element);
		}
	}
}
