
/*
 * Finds references to variables flagged IsTypeDef, using DeclarationTester's type-def suitability
 * test as the validity hook. Its CheckElement follows the inherited path but omits the
 * IsTypeReference rejection, so a use that resolves as a type still counts.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public class TypeDefSearcher : SimpleSearcher {
		public TypeDefSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		protected override bool IsValidElement(IElement element) {
			return DeclarationTester.IsSuitableForTypeDefReference(element);
		}
		public override bool Supports(IElement declaration) {
			if (!(declaration is IBaseVariable))
				return false;
			IBaseVariable variable = (IBaseVariable)declaration;
			return variable.IsTypeDef;
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if (!CheckPreConditions(element, declaration))
				return false;
			IExpression currentExp = (IExpression)element;
			IElement first = Resolver.FindFirstDeclaration(currentExp);
			if (first == null)
				return false;
			return DeclarationsMatch(declaration, first);
		}
	}
}
