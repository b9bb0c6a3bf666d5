/*
 * Decides whether a reference expression or attribute refers to a given alias declaration, and
 * whether this searcher applies to a declaration at all. CheckElement filters candidates by kind
 * and name and drops the alias's own name site. It then resolves the candidate's name with alias
 * resolution switched on and compares the result through DeclarationsMatch. Two alias declarations
 * count as the same when their alias names, file names and first name ranges agree. Supports
 * excludes JavaScript and XAML sources.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public class AliasDeclarationSearcher : SearcherBase {
		public AliasDeclarationSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if (declaration == null || element == null)
				return false;
			if (!(element is IReferenceExpression) && !(element is IAttributeElement))
				return false;
			if (!NamesMatch(element, declaration)) {
				return false;
			}
			// When the candidate sits inside an alias namespace reference, the alias's own name
			// expression is the declaring site, not a use; it is rejected by identity or, for a
			// different node over the same text, by equal first name ranges.
			INamespaceReference namespaceRef = element.Parent as INamespaceReference;
			if (namespaceRef != null && namespaceRef.IsAlias) {
				IExpression aliasName = namespaceRef.NameExpression;
				if (aliasName == element)
					return false;
				SourceRange aliasRange = (SourceRange)aliasName.FirstNameRange;
				SourceRange elementRange = (SourceRange)element.FirstNameRange;
				if (aliasRange == elementRange)
					return false;
			}
			string name = string.Empty;
			if (element is IReferenceExpression)
				name = ((IReferenceExpression)element).FullSignature;
			if (element is IAttributeElement)
				name = ((IAttributeElement)element).Name;
			if (name == null || name.Length == 0)
				return false;
			// Alias resolution is switched on so ResolveFirst returns the alias declaration itself
			// rather than its target; the finally block restores the resolver's shared option even
			// if resolution throws.
			bool old = Resolver.Options.ResolveAliases;
			Resolver.Options.ResolveAliases = true;
			try {
				IElement decl = Resolver.ResolveFirst(element, name);
				if (!(decl is IAliasDeclaration))
					return false;
				return DeclarationsMatch(declaration, decl);
			}
			finally {
				Resolver.Options.ResolveAliases = old;
			}
		}
		protected override bool DeclarationsMatch(IElement first, IElement second) {
			IAliasDeclaration firstAlias = first as IAliasDeclaration;
			IAliasDeclaration secondAlias = second as IAliasDeclaration;
			if (firstAlias == null || secondAlias == null || firstAlias.AliasName != secondAlias.AliasName)
				return false;
			// Matching is by position, not object identity: two alias objects match when their
			// expressions lie in files of the same name and start at the same first name range, so
			// two separate objects for one alias line still compare equal.
			IExpression firstNamespace = firstAlias.Expression;
			IExpression secondNamespace = secondAlias.Expression;
			if (firstNamespace == null || secondNamespace == null || firstNamespace.FirstFile == null || secondNamespace.FirstFile == null)
				return false;
			if (firstNamespace.FirstFile.Name != secondNamespace.FirstFile.Name)
				return false;
			if (firstNamespace.NameRanges == null || secondNamespace.NameRanges == null)
				return false;
			if (firstNamespace.NameRanges.Count == 0 || secondNamespace.NameRanges.Count == 0)
				return false;
			if (firstNamespace.NameRanges[0] != secondNamespace.NameRanges[0])
				return false;
			return true;
		}
		public override bool Supports(IElement declaration) {
			if (LiteModelUtils.InJavaScript(declaration))
				return false;
			INamespaceReference namespaceReference = declaration as INamespaceReference;
			if (namespaceReference != null && namespaceReference.IsAlias)
				return true;
			IAliasDeclaration aliasDeclaration = declaration as IAliasDeclaration;
			if (aliasDeclaration == null)
				return false;
			return !SourceModelUtils.IsXamlFile(aliasDeclaration.Expression.FirstFile);
		}
	}
}
