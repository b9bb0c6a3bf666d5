/*
 * Works out whether the caret in XAML is on an x:Name definition or on a use of the field it
 * defines, and collects the name ranges of every reference to that field. IsXNameDefinition runs
 * first. Even when it fails, the XAML element it found at the caret is handed to IsXNameReference
 * as the fallback check. IsAvailable and GetRanges both run these two checks in the same order, so
 * they agree on which cases qualify.
 */
namespace ObreRio {
	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;

	internal static class XamlXNameReferencesSearcher {
		/// <summary>
		/// Returns true only for a reference named "Name" whose qualifier resolves to a using
		/// declaration of one of the two XAML language namespace URIs, which is the x:Name
		/// directive.
		/// </summary>
		static bool IsXNameDirectiveReference(IElement leftSide) {
			IReferenceExpression referenceExpression = leftSide as IReferenceExpression;
			if(referenceExpression == null || referenceExpression.Name != "Name" || referenceExpression.Source == null)
				return false;
			IUsingDeclarationStatement usingDeclaration = ((IElement)referenceExpression.Source).GetDeclaration(false) as IUsingDeclarationStatement;
			if(usingDeclaration == null || usingDeclaration.NamespaceReference == null)
				return false;
			string namespaceName = ((IElement)usingDeclaration.NamespaceReference).Name;
			return namespaceName == "http://schemas.microsoft.com/winfx/2006/xaml" || namespaceName == "http://schemas.microsoft.com/winfx/2009/xaml";
		}
		/// <summary>
		/// Succeeds only when the caret element is the value side of a XAML property initializer
		/// and the enclosing type has a field with that same name.
		/// </summary>
		static bool IsXNameDefinition(IElement activeElement, SourcePoint caret, out IElement activeXamlElement, out IFieldElement xNameDeclaration) {
			activeXamlElement = null;
			xNameDeclaration = null;
			// This is set before any early return, so callers still get the caret element for the
			// fallback reference check when this method returns false.
			activeXamlElement = XamlResolvingHelper.FindXamlElement(activeElement, caret);
			IReferenceExpression activeReferenceExpression = activeXamlElement as IReferenceExpression;
			if(activeReferenceExpression == null)
				return false;
			IElement parentPropertyInitializer = XamlResolvingHelper.GetParentXamlPropertyInitializer(activeXamlElement);
			if(parentPropertyInitializer == null || !XamlResolvingHelper.IsXamlPropertyInitializerRightSide(parentPropertyInitializer, activeReferenceExpression))
				return false;
			IElement xamlPropertyInitializerRightSide = XamlResolvingHelper.GetXamlPropertyInitializerRightSide(parentPropertyInitializer);
			// Rejects the initializer when this right-side element is itself an x:Name directive
			// reference.
			if(IsXNameDirectiveReference(xamlPropertyInitializerRightSide))
				return false;
			ITypeElement classType = activeReferenceExpression.GetParent(LanguageElementType.Type) as ITypeElement;
			if(classType == null)
				return false;
			// A member with that name that is not a field gives a null result, so the method
			// returns false.
			xNameDeclaration = classType.FindMember(activeReferenceExpression.Name) as IFieldElement;
			return xNameDeclaration != null;
		}
		static bool IsXNameReference(IElement activeXamlElement, out IFieldElement xNameDeclaration) {
			// Only fields flagged IsAspxTag count here. A null element or a declaration that is
			// not a field yields false.
			xNameDeclaration = activeXamlElement != null ? activeXamlElement.GetDeclaration() as IFieldElement : null;
			return xNameDeclaration != null && xNameDeclaration.IsAspxTag;
		}
		public static bool IsAvailable(IElement activeElement, SourcePoint caret) {
			IElement activeXamlElement;
			IFieldElement xNameDeclaration;
			if(IsXNameDefinition(activeElement, caret, out activeXamlElement, out xNameDeclaration))
				return true;
			if(IsXNameReference(activeXamlElement, out xNameDeclaration))
				return true;
			return false;
		}
		public static Dictionary<IElement, FileSourceRange> GetRanges(IElement activeElement, SourcePoint caret) {
			IElement activeXamlElement;
			IFieldElement xNameDeclaration;
			// If both checks fail the result is null. The reference check reuses the element found
			// by the definition check.
			if(!IsXNameDefinition(activeElement, caret, out activeXamlElement, out xNameDeclaration) && !IsXNameReference(activeXamlElement, out xNameDeclaration))
				return null;
			// References are searched across the whole project that contains the active XAML
			// element.
			IElementCollection nodes = ParserServices.RefactoringService.FindAllReferences(activeXamlElement.Project as ProjectElement, xNameDeclaration);
			if(nodes == null)
				return null;
			Dictionary<IElement, FileSourceRange> ranges = new Dictionary<IElement, FileSourceRange>();
			// Dictionary.Add throws on a repeated key, so every returned reference must be
			// distinct and must not be the declaration, which is added afterwards.
			foreach(IElement element in (NodeList)nodes)
				ranges.Add(element, new FileSourceRange(element.FirstFile as SourceFile, element.FirstNameRange));
			ranges.Add(xNameDeclaration, new FileSourceRange(xNameDeclaration.FirstFile as SourceFile, xNameDeclaration.FirstNameRange));
			return ranges;
		}
	}
}
