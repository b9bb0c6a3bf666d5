
/*
 * Decides whether a reference expression refers to a given namespace declaration, for
 * non-JavaScript namespaces only. After the kind and name checks, the candidate's full signature
 * is resolved. When that does not yield a namespace, FindFirstElementDeclaration is tried instead,
 * and the namespace found is compared with the declaration through the inherited
 * DeclarationsMatch.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public class NamespaceSearcher : SearcherBase {
		public NamespaceSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if (declaration == null || element == null)
				return false;
			if (!(element is IReferenceExpression))
				return false;
			if (!NamesMatch(element, declaration)) {
				return false;
			}
			string name = string.Empty;
			if (element is IReferenceExpression) {
				name = ((IReferenceExpression)element).FullSignature;
			}
			if (name == null || name.Length == 0) {
				return false;
			}
			IElement first = Resolver.ResolveFirst(element, name);
			if ((first == null) || !(first is INamespaceElement)) {
				first = Resolver.FindFirstElementDeclaration(element);
				if (!(first is INamespaceElement)) {
					return false;
				}
			}
			return DeclarationsMatch(declaration, first);
		}
		public override bool Supports(IElement declaration) {
			if (LiteModelUtils.InJavaScript(declaration))
				return false;
			return declaration is INamespaceElement;
		}
	}
}
