/*
 * Contracts for normalizing source trees: a provider hands out a resolver, resolved scopes,
 * variable caches and declaration and reference lookups, and each rule says which elements it
 * supports, turns an element into a resulting element, and names its tree walk.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public interface INormalizationResolverProvider {
		ISourceTreeResolver RequestResolver();
		ScopeResolveResult RequestResolvedScope(IElement element);
		VariablesCache RequestVariablesCache(IElement element);
		VariablesCache BuildVariablesCache(IElement memberScope);
		IElement GetFirstDeclaration(IExpression expr);
		IElement GetFirstReference(IElement scope, IBaseVariable variable);
		IEnumerable<IElement> GetReferences(IElement scope, IBaseVariable local);
		IEnumerable<IElement> GetReferences(IElement scope, IBaseVariable local, int count);
		IEnumerable<KeyValuePair<IElement, VariablesCache>> VariablesCacheMap { get; }
	}

	public interface INormalizationRule {
		bool Supports(IElement element);
		IElement Execute(IElement element);
		SourceTreeEnumerationMode EnumerationMode { get; }
		SourceTreeNormalizer Normalizer { get; set; }
	}
}
