
/*
 * Base for searchers that accept a candidate when it passes CheckPreConditions and its first
 * resolved declaration matches the target. CheckPreConditions runs the null, IsValidElement,
 * expression and name checks in that order. CheckSimpleElement then resolves the first declaration
 * and rejects it when the resolver judges the use a type reference. It leaves the final comparison
 * to a handler, which CheckElement supplies as DeclarationsMatch.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public abstract class SimpleSearcher : SearcherBase {
		public SimpleSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		protected virtual bool IsValidElement(IElement element) {
			return DeclarationTester.IsElementReference(element);
		}
		protected virtual bool CheckPreConditions(IElement element, IElement declaration) {
			if (element == null || declaration == null)
				return false;
			if (!IsValidElement(element))
				return false;
			// Ensure valid element, must at least be an expression
			if (!(element is IExpression))
				return false;
			if (!NamesMatch(element, declaration))
				// Must have the same name
				return false;
			return true;
		}
		public delegate bool CheckElementHandler(IElement element, IElement declaration);
		protected virtual bool CheckSimpleElement(IElement element, IElement declaration, CheckElementHandler handler) {
			if (!CheckPreConditions(element, declaration))
				return false;
			IExpression currentExp = (IExpression)element;
			IElement first = Resolver.FindFirstDeclaration(currentExp);
			if (first == null)
				return false;
			if (Resolver.IsTypeReference(first, currentExp))
				return false;
			// The handler receives the target declaration first and the resolved one second.
			return handler(declaration, first);
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			return CheckSimpleElement(element, declaration, DeclarationsMatch);
		}
	}
}
