/*
 * Works out whether the caret is on an xmlns alias prefix where it is declared or on a use of that
 * prefix, and returns the name ranges of all references to the alias declaration in the current
 * file. IsXmlnsAlias runs first, and the XAML element it finds is passed to IsXmlnsAliasReference
 * as the fallback. The declaration itself is not part of the returned ranges.
 */
namespace ObreRio {
	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;

	internal static class XamlXmlnsAliasSearcherHelper {
		/// <summary>
		/// The declaration is the using statement that owns the namespace reference. It returns
		/// true only when the caret element is that reference's name expression, not some other
		/// child.
		/// </summary>
		static bool IsXmlnsAlias(IElement activeElement, SourcePoint caret, out IElement activeXamlElement, out IElement xmlnsAliasDeclaration) {
			activeXamlElement = null;
			xmlnsAliasDeclaration = null;
			activeXamlElement = XamlResolvingHelper.FindXamlElement(activeElement, caret);
			INamespaceReference namespaceReference = activeXamlElement != null ? activeXamlElement.Parent as INamespaceReference : null;
			if(namespaceReference == null)
				return false;
			xmlnsAliasDeclaration = ((IElement)namespaceReference).Parent as IUsingDeclarationStatement;
			return namespaceReference.NameExpression == activeXamlElement;
		}
		static bool IsXmlnsAliasReference(IElement activeXamlElement, out IElement xmlnsAliasDeclaration) {
			xmlnsAliasDeclaration = null;
			IReferenceExpression referenceExpression = activeXamlElement as IReferenceExpression;
			// Only unqualified references can be alias prefixes, so a reference with a source is
			// rejected.
			if(referenceExpression == null || referenceExpression.Source != null)
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			// Alias resolution is switched on in the shared resolver options so that
			// GetDeclaration yields the alias declaration. The finally block restores the previous
			// setting even if resolving throws.
			bool oldValue = resolver.Options.ResolveAliases;
			resolver.Options.ResolveAliases = true;
			try {
				xmlnsAliasDeclaration = ((IElement)referenceExpression).GetDeclaration(false);
			} finally {
				resolver.Options.ResolveAliases = oldValue;
			}
			if(xmlnsAliasDeclaration == null)
				return false;
			// Declarations that are metadata elements are rejected, so the alias must be declared
			// in source.
			if(xmlnsAliasDeclaration is IMetaDataElement)
				return false;
			return true;
		}
		public static bool IsAvailable(IElement activeElement, SourcePoint caret) {
			IElement activeXamlElement, xmlnsAliasDeclaration;
			if(IsXmlnsAlias(activeElement, caret, out activeXamlElement, out xmlnsAliasDeclaration))
				return true;
			if(IsXmlnsAliasReference(activeXamlElement, out xmlnsAliasDeclaration))
				return true;
			return false;
		}
		public static Dictionary<IElement, FileSourceRange> GetRanges(IElement activeElement, SourcePoint caret) {
			IElement activeXamlElement, xmlnsAliasDeclaration;
			if(!IsXmlnsAlias(activeElement, caret, out activeXamlElement, out xmlnsAliasDeclaration) && !IsXmlnsAliasReference(activeXamlElement, out xmlnsAliasDeclaration))
				return null;
			// IsXmlnsAlias can return true with no declaration when the namespace reference's
			// parent is not a using declaration.
			if(xmlnsAliasDeclaration == null)
				return null;
			if(!ParserServices.HasRefactoringService)
				return null;
			// The search is limited to the first file of the active XAML element.
			IElementCollection nodes = ParserServices.RefactoringService.FindAllReferences((IElement)activeXamlElement.FirstFile, xmlnsAliasDeclaration);
			if(nodes == null)
				return null;
			Dictionary<IElement, FileSourceRange> ranges = new Dictionary<IElement, FileSourceRange>();
			foreach(IElement element in (NodeList)nodes)
				ranges.Add(element, new FileSourceRange(element.FirstFile as SourceFile, element.FirstNameRange));
			return ranges;
		}
	}
}
