using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The caches the resolver keeps while it resolves: resolved elements and types, modules and
	/// module members, method groups, metadata elements, type references, sibling helpers,
	/// activated lambdas and dependency members. Clear drops them all.
	/// </summary>
	public interface IResolvingCache {
		void AddElementType(IElement element, IElement type);
		IElement GetElementType(IElement element);
		bool ContainsElementType(IElement element);
		void AddResolvedElement(IElement element, IElement type);
		void AddResolvedElement(IElement element, IElement type, bool resolveMethodGroup);
		IElement GetResolvedElement(IElement element);
		IElement GetResolvedElement(IElement element, bool resolveMethodGroup);
		bool ContainsResolvedElement(IElement element);
		bool ContainsResolvedElement(IElement element, bool resolveMethodGroup);
		bool TryGetResolvedElement(IElement element, bool resolveMethodGroup, out IElement resolvedElement);
		bool TryGetMetaDataElement(string fullName, out IElement resolvedElement);
		void AddElementModules(IElement element, IElementCollection modules);
		IElementCollection GetElementModules(IElement element);
		bool ContainsElementModules(IElement element);
		void AddModuleMembers(IElement element, string name, IElementCollection elements);
		IElementCollection GetModuleMembers(IElement element, string name, bool caseSensitive);
		bool ContainsModuleMembers(IElement element, string name, bool caseSensitive);
		void AddResolvedMethodGroup(IElement element, IElement type);
		IElement GetResolvedMethodGroup(IElement element);
		bool ContainsResolvedMethodGroup(IElement element);
		void AddMetaDataElement(string fullName, IElement element);
		IElement GetMetaDataElement(string fullName);
		bool ContainsMetaDataElement(string fullName);
		void AddTypeRef(IElement type, ITypeReferenceExpression reference);
		ITypeReferenceExpression GetTypeRef(IElement type);
		bool ContainsTypeRef(IElement type);
		SiblingHelper GetSiblingHelper(IElement element);
		void ClearSiblingHelperCache(IElement element);
		LambdaExpressionInfo AddActivatedLambda(IAnonymousMethodExpression sourceLambda, IAnonymousMethodExpression activatedLambda, ITypeReferenceExpressionCollection activationParameters);
		LambdaExpressionInfo GetActivatedLambda(ISourceTreeResolver resolver, IAnonymousMethodExpression sourceLambda, ITypeReferenceExpressionCollection parameterTypes);
		IElement GetLambdaReturnType(IElement expression);
		void AddLambdaReturnType(IElement expression, IElement returnType);
		void AddResolvedDependencyMembers(ITypeElement context, Dictionary<string, IDependencyInfo> resolvedMembers);
		Dictionary<string, IDependencyInfo> GetResolvedDependencyMembers(ITypeElement context);
		void Clear();
	}
}
