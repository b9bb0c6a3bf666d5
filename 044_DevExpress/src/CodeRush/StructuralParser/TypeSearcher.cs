/*
 * Finds references to a type declaration accepted by TypeDeclarationFilter, outside JavaScript.
 * CheckElement matches names loosely, then requires a type-reference position and resolves the
 * candidate according to its kind. Plain references count only when no local, field or property
 * declaration claims the name. In XAML files names compare exactly, and a markup extension also
 * answers to its name without the Extension suffix.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
	public class TypeSearcher : SearcherBase {
		TypeDeclarationFilter _TypeDeclarationFilter;
		SourceTreeResolver _Resolver;
		public TypeSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
			_TypeDeclarationFilter = new TypeDeclarationFilter();
			_Resolver = resolver as SourceTreeResolver;
		}
		/// <summary>
		/// A match on the short name, the full name or the root-namespace-qualified full name is
		/// enough.
		/// </summary>
		bool DefaultNameMatch(IElement element, IElement declaration) {
			return NamesMatch(element, declaration) || NamesMatch(element, declaration.FullName) || NamesMatch(element, declaration.RootNamespaceFullName);
		}
		/// <summary>
		/// The simple-name comparison is reached only when the default match fails and the project
		/// marks the name as built-in; the project is the active one or, if there is none, the
		/// element's own.
		/// </summary>
		bool TypeNamesMatch(IElement element, IElement declaration) {
			IProjectElement workspaceProject = ActiveProject;
			if (workspaceProject == null)
				workspaceProject = element.Project;
			bool result = DefaultNameMatch(element, declaration);
			if (result)
				return true;
			if (workspaceProject == null || !workspaceProject.IsBuiltInType(element, element.Name))
				return false;
			string simpleName1 = LiteModelUtils.GetSimpleName(workspaceProject, element);
			string simpleName2 = LiteModelUtils.GetSimpleName(workspaceProject, declaration);
			return LiteModelUtils.NamesMatch(simpleName1, simpleName2, workspaceProject.IsCaseSensitive(element));
		}
		bool IsTypeReference(IElement element) {
			if (element == null)
				return false;
			bool result = DeclarationTester.IsTypeReference(element);
			if (ParserServices.SupportsRootMembers(element))
				return result || (element is IMethodReferenceExpression);
			return result;
		}
		/// <summary>
		/// Accepts A.B, where the qualifier is itself a reference, and rejects any other kind of
		/// qualifier.
		/// </summary>
		bool IsValidTypeReference(IReferenceExpression reference) {
			if (reference == null)
				return false;
			return reference.Source == null || reference.Source is IReferenceExpression;
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if (element == null || declaration == null)
				return false;
			if (!TypeNamesMatch(element, declaration)) {
				// A name mismatch is forgiven for an attribute whose formed attribute name
				// matches, or for an ASPX tag field, which is resolved to a type or namespace and
				// compared at once, skipping the remaining checks.
				if (element is IAttributeElement) {
					string attrName = SourceTreeResolver.FormAttributeName((IAttributeElement)element);
					if (!NamesMatch(declaration, attrName))
						return false;
				}
				else {
					IFieldElement field = element as IFieldElement;
					if (field == null || !field.IsAspxTag)
						return false;
					IElement fieldRefDeclaration = Resolver.FindTypeOrNamespace(element);
					if (fieldRefDeclaration == null)
						return false;
					return DeclarationsMatch(fieldRefDeclaration, declaration);
				}
			}
			if (!IsTypeReference(element))
				return false;
			if (element is IAttributeElement) {
				IElement attrception = Resolver.FindFirstElementDeclaration(element);
				if (attrception == null)
					return false;
				return DeclarationsMatch(declaration, attrception);
			}
			if (!(element is IExpression)) {
				return false;
			}
			IExpression currentExp = (IExpression)element;
			if (Resolver.IsAttributeMemberAssignment(currentExp)) {
				return false;
			}
			IElement first = null;
			if (currentExp is ITypeReferenceExpression) {
				first = Resolver.ResolveExpression(currentExp);
				if (first == null && currentExp.Parent is IFieldElement)
					first = Resolver.FindTypeOrNamespace(currentExp);
			}
			else if (currentExp is IReferenceExpression) {
				IReferenceExpression currentRef = (IReferenceExpression)currentExp;
				if (!IsValidTypeReference(currentRef))
					return false;
				// A same-named local declaration takes precedence over the type, and references
				// whose declaration is a field or property are rejected likewise.
				first = Resolver.FindLocalDeclaration(currentExp);
				if (first != null)
					return false;
				IElement decl = currentExp.GetDeclaration();
				if (decl is IFieldElement || decl is IPropertyElement)
					return false;
				first = Resolver.ResolveType(currentExp, currentRef.FullSignature);
				if (first == null)
					first = Resolver.FindFirstElementDeclaration(currentExp);
			}
			if (first == null)
				return false;
			if (!Resolver.IsTypeReference(first, currentExp))
				return false;
			// A resolution that lands on a constructor is replaced by its owning type before
			// comparing.
			if (DeclarationTester.IsConstructor(first))
				first = first.ParentType;
			return DeclarationsMatch(declaration, first);
		}
		protected override string[] GetDeclarationName(IElement declaration) {
			string name = declaration.Name;
			ITypeElement typeElement = declaration as ITypeElement;
			if (typeElement.IsXamlMarkupExtension() && name.EndsWith("Extension"))
				return new String[] { name, name.Substring(0, name.Length - 9) };
			return base.GetDeclarationName(declaration);
		}
		protected override bool NamesMatch(IElement element, IElement declaration) {
			if (!SourceModelUtils.IsXamlFile(element.FirstFile))
				return base.NamesMatch(element, declaration);
			string[] declarationNames = GetDeclarationName(declaration);
			if (declarationNames == null)
				return false;
			// Array.IndexOf uses string equality here, so XAML name matching is exact and
			// case-sensitive; a null name list matches nothing.
			return System.Array.IndexOf(declarationNames, (object)element.Name) >= 0;
		}
		public override bool Supports(IElement declaration) {
			if (LiteModelUtils.InJavaScript(declaration))
				return false;
			return _TypeDeclarationFilter.Apply(declaration);
		}
	}
}
