using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	// The lookups that the searchers, the source model and the code analysis call through the
	// resolver they are handed; SourceTreeResolver implements each of them.
	public partial interface ISourceTreeResolver
	{
		ISourceTreeResolverOptions Options { get; }

		/// <summary>The type or declaration an expression stands for.</summary>
		IElement ResolveExpression(IExpression expression);
		IElement ResolveExpression(IExpression expression, bool resolveMethodGroup);
		/// <summary>The type a primitive type (int, string ...) stands for, seen from <paramref name="start"/>.</summary>
		IElement Resolve(IElement start, PrimitiveType type);
		IElement ResolveType(ITypeReferenceExpression typeRef);
		IElement ResolveNullable(ITypeReferenceExpression typeRef);
		ITypeElement ResolveCoreType(IElement start, string typeName);
		ITypeElement ResolveSystemObject(IElement start);
		ITypeElement ResolveSystemArray(IElement start);
		ITypeElement ResolveSystemDelegateType(IElement start);
		ITypeElement[] ResolveBaseTypes(ITypeElement type);
		ITypeElement[] ResolveAllBaseTypes(ITypeElement type);

		IElement FindLocalDeclaration(IElement element);
		IElement FindFirstDeclaration(IExpression expression);
		IElement FindTypeOrNamespace(IElement element);
		ITypeElement FindParentType(IElement element);
		IElement FindFieldDeclaration(IElement element);
		IElement FindAttributeDeclaration(IElement element);
		IElement FindIndexerDeclaration(IElement element, IElement type, IExpressionCollection arguments);
		IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments);
		IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass);
		IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass);
		IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass);
		IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments);
		IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments);
		IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments);
		IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments);
		IElementCollection FindConstructors(IElement start, ITypeElement type, IExpressionCollection arguments);
		IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments);
		IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member);
		IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName);
		IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName, bool checkExplicitMembers);
		IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, string implementedMemberName, bool ignoreInterfaceName, bool checkExplicitMembers);
		IElementCollection FilterExplicitDeclarationsIfNeeded(IElementCollection declarations, IExpression active);
		IFieldElement FindPrototype(IBaseVariable variable);
		IMethodPrototypeElement FindPrototype(IMethodElement method);
		IFieldElement[] FindPrototypes(IBaseVariable variable);
		IMethodPrototypeElement[] FindPrototypes(IMethodElement method);

		bool IsDeclarationOverriden(IElement declaration, IElement target);
		bool IsImplicitVariableReference(IElement reference);
		bool IsAttributeMemberAssignment(IExpression expression);
	}
}
