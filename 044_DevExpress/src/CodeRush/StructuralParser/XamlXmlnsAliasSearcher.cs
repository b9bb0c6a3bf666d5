/*
 * Finds references to a XAML namespace alias, declared either as a using declaration statement in
 * a XAML file or as an AliasDeclaration whose expression lies in one. PrepareDeclaration reduces
 * both forms to an alias name and a target expression, and DeclarationsAreEqual compares those
 * pairs. CheckElement resolves a candidate reference with alias resolution on and passes the
 * result to that comparison.
 */
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
	public class XamlXmlnsAliasSearcher : SearcherBase {
		public XamlXmlnsAliasSearcher(ISourceTreeResolver resolver) : base(resolver) {
		}
		/// <summary>
		/// Both outputs are null for any other kind of declaration, and the alias name is null when
		/// the namespace reference has no name expression.
		/// </summary>
		void PrepareDeclaration(IElement declaration, out string aliasName, out IElement expression) {
			aliasName = null;
			expression = null;
			IUsingDeclarationStatement usingStatement = declaration as IUsingDeclarationStatement;
			if (usingStatement != null && usingStatement.NamespaceReference != null) {
				aliasName = usingStatement.NamespaceReference.NameExpression != null ? usingStatement.NamespaceReference.NameExpression.Name : null;
				expression = usingStatement.NamespaceReference.Expression;
				return;
			}
			AliasDeclaration aliasDeclaration = declaration as AliasDeclaration;
			if (aliasDeclaration != null) {
				aliasName = aliasDeclaration.Name;
				expression = aliasDeclaration.Expression;
			}
		}
		bool DeclarationsAreEqual(IElement referenceDeclaration, IElement declaration) {
			if ((declaration == null) || (referenceDeclaration == null))
				return false;
			if (declaration == referenceDeclaration)
				return true;
			string declarationAliasName;
			IElement declarationExpression;
			PrepareDeclaration(declaration, out declarationAliasName, out declarationExpression);
			string referenceDeclarationAliasName;
			IElement referenceDeclarationExpression;
			PrepareDeclaration(referenceDeclaration, out referenceDeclarationAliasName, out referenceDeclarationExpression);
			// Target expressions are compared as objects, so two aliases with the same name but
			// separate target expression objects are not equal.
			return declarationAliasName == referenceDeclarationAliasName && declarationExpression == referenceDeclarationExpression;
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			IReferenceExpression referenceExpression = element as IReferenceExpression;
			if (referenceExpression == null)
				return false;
			// The alias name inside the using statement being searched is its own declaring site
			// and counts as a hit only when it is that statement's NameExpression.
			IUsingDeclarationStatement usingDeclarationStatement = element.Parent != null ? element.Parent.Parent as IUsingDeclarationStatement : null;
			if (usingDeclarationStatement != null && usingDeclarationStatement == declaration) {
				INamespaceReference namespaceReference = usingDeclarationStatement.NamespaceReference;
				return namespaceReference.NameExpression == element;
			}
			// Otherwise the reference must be unqualified and sit in a qualified reference or a
			// XAML namespace expression, unless it is an element reference carrying the alias name
			// itself.
			if (referenceExpression.Parent == null || referenceExpression.Source != null)
				return false;
			if (!(referenceExpression.Parent is IQualifiedElementReferenceExpression || referenceExpression.Parent.ElementType == LanguageElementType.XamlNamespaceExpression)
				&& !((referenceExpression is IElementReferenceExpression) && (referenceExpression.Name == GetName(declaration))))
				return false;
			// Resolution uses the global resolver from ParserServices, not this searcher's own;
			// ResolveAliases is turned on so GetDeclaration returns the alias rather than its
			// target, and it is restored in finally.
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			bool wasResolving = resolver.Options.ResolveAliases;
			resolver.Options.ResolveAliases = true;
			try {
				IElement aliasDeclaration = referenceExpression.GetDeclaration(false);
				return DeclarationsAreEqual(aliasDeclaration, declaration);
			}
			finally {
				resolver.Options.ResolveAliases = wasResolving;
			}
		}
		protected override string[] GetDeclarationName(IElement declaration) {
			string declarationName = GetName(declaration);
			if (declarationName != null)
				return new string[] { declarationName };
			return null;
		}
		/// <summary>
		/// Returns null for a declaration of neither form, and GetDeclarationName then yields no
		/// names.
		/// </summary>
		string GetName(IElement declaration) {
			IUsingDeclarationStatement usingDeclaration = declaration as IUsingDeclarationStatement;
			if (usingDeclaration != null) {
				INamespaceReference namespaceReference = usingDeclaration.NamespaceReference;
				if (namespaceReference != null)
					return namespaceReference.Name;
				return null;
			}
			AliasDeclaration aliasDeclaration = declaration as AliasDeclaration;
			if (aliasDeclaration != null)
				return aliasDeclaration.Name;
			return null;
		}
		public override bool Supports(IElement declaration) {
			IUsingDeclarationStatement usingDeclaration = declaration as IUsingDeclarationStatement;
			if (usingDeclaration != null)
				return SourceModelUtils.IsXamlFile(declaration.FirstFile);
			AliasDeclaration aliasDeclaration = declaration as AliasDeclaration;
			return aliasDeclaration != null && aliasDeclaration.Expression != null && SourceModelUtils.IsXamlFile(aliasDeclaration.Expression.FirstFile);
		}
	}
}
