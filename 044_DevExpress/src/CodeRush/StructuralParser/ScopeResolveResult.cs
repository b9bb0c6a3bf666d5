/*
 * Gathers the declarations and resolved references found within one scope element. Two lookup maps
 * are built lazily from them: reference to declaration, and declaration to its references.
 * AddDeclaration and AddReference discard both maps, and the next Get call rebuilds them from the
 * full reference list. Separate caches hold event-handler checks, the single-type answer and the
 * unfiltered elements of the main scope. The resolver is attached internally after construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	public class ScopeResolveResult {
		private bool _CalculationWasAborted;
		private IElement _Scope;
		/// <summary>
		/// Used as a set: each declaration is stored as both key and value, and only the keys are
		/// read back.
		/// </summary>
		private Hashtable _Declarations;
		private ResolvedReferenceCollection _References;
		private ReferenceDeclarationMapping _ReferenceDeclarationMapping;
		private DeclarationReferencesMapping _DeclarationReferencesMapping;
		private ISourceTreeResolver _Resolver;
		private Dictionary<IMethodElement, bool> _EventHandlersCache;
		private bool? _ContainsSingleType;
		private List<IElement> _ElementsInScope;

		public ScopeResolveResult()
			: this(null) {
		}

		/// <summary>
		/// The mapping fields stay null until a Get call first builds them.
		/// </summary>
		public ScopeResolveResult(IElement scope) {
			_Scope = scope;
			_Declarations = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_References = new ResolvedReferenceCollection();
		}
		/// <summary>
		/// For an activated generic this returns its template, so references to a constructed type
		/// such as List&lt;int&gt; can also be looked up under List&lt;T&gt;. Any other element is
		/// returned unchanged.
		/// </summary>
		private IElement GetGenericTemplate(IElement element) {
			if (element == null)
				return null;
			IGenericElement generic = element as IGenericElement;
			if ((generic != null) && generic.IsActivatedGeneric)
				return generic.GenericTemplate;
			return element;
		}
		/// <summary>
		/// Both maps are rebuilt from scratch on each call. A reference's position in each
		/// declaration's collection follows the order of _References. parsedDeclarations lives only
		/// for this rebuild and keeps the file lookup to once per declaration.
		/// </summary>
		private void UpdateMapping() {
			_ReferenceDeclarationMapping = new ReferenceDeclarationMapping();
			_DeclarationReferencesMapping = new DeclarationReferencesMapping();
			if (_References == null)
				return;
			int numReferences = _References.Count;
			Dictionary<IElement, IElement> parsedDeclarations = new Dictionary<IElement, IElement>();
			for (int i = 0; i < numReferences; i++) {
				ResolvedReference reference = _References[i];
				if (reference == null)
					continue;
				// A reference with a null Declaration still gets an entry here, mapped to null,
				// but gets no entry in the declaration-to-references map because that Add drops
				// null keys.
				_ReferenceDeclarationMapping.Add(reference.Reference, reference.Declaration);
				_DeclarationReferencesMapping.Add(reference.Declaration, reference.Reference);
				IElement genericTemplate = GetGenericTemplate(reference.Declaration);
				// Recording under the template as well lets a lookup of the generic definition
				// find references made through any of its constructed forms.
				if ((genericTemplate != null) && (genericTemplate != reference.Declaration))
					_DeclarationReferencesMapping.Add(genericTemplate, reference.Reference);
				// A reference of a parsed file to a symbol declared in that file is recorded under the
				// file's element of the declaration too, which the code checks walk.
				IElement parsedDeclaration = GetParsedDeclaration(parsedDeclarations, reference.Reference, reference.Declaration);
				if ((parsedDeclaration != null) && (parsedDeclaration != reference.Declaration))
					_DeclarationReferencesMapping.Add(parsedDeclaration, reference.Reference);
			}
		}
		/// <summary>
		/// The element of the reference's parsed file that a lite declaration in that file stands for
		/// (the same kind and name range); null for any other.
		/// </summary>
		static IElement GetParsedDeclaration(Dictionary<IElement, IElement> found, IElement reference, IElement declaration) {
			// Only a reference inside a parsed tree whose declaration is not itself a
			// LanguageElement qualifies. Each outcome is cached in found, including null, so a
			// failed lookup is not repeated for later references to the same declaration.
			LanguageElement element = reference as LanguageElement;
			if ((element == null) || (declaration == null) || (declaration is LanguageElement))
				return null;
			IElement result;
			if (found.TryGetValue(declaration, out result))
				return result;
			SourceFile file = element.FileNode;
			ISourceFile declarationFile = declaration.FirstFile;
			// The two files are matched by Name. The element is then located by the declaration's
			// first name range and element type.
			if ((file != null) && (declarationFile != null) && (declarationFile.Name == file.Name))
				result = LanguageElementRestorer.FindElement(file, declaration.FirstNameRange, declaration.ElementType);
			found.Add(declaration, result);
			return result;
		}
		/// <summary>
		/// Only non-nested types are counted, and the walk stops at the second one. A null scope
		/// counts as holding a single type.
		/// </summary>
		private bool CheckContainsSingleType(IElement scope) {
			if (scope == null)
				return true;
			int typeCount = 0;
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(ITypeElement)));
			foreach (IElement element in elements) {
				ITypeElement type = element as ITypeElement;
				if ((type != null) && (!type.IsNestedType)) {
					typeCount++;
					if (typeCount > 1)
						return false;
				}
			}
			return true;
		}
		internal void SetResolver(ISourceTreeResolver resolver) {
			// Passing null keeps the current resolver rather than clearing it.
			if (resolver == null)
				return;
			_Resolver = resolver;
		}
		public void AddDeclaration(IElement declaration) {
			if (declaration == null)
				return;
			// A duplicate declaration returns here before the maps are discarded, so the cached
			// maps stay valid.
			if (_Declarations.ContainsKey(declaration))
				return;
			_Declarations.Add(declaration, declaration);
			_DeclarationReferencesMapping = null;
			_ReferenceDeclarationMapping = null;
		}
		/// <summary>
		/// References are appended without a duplicate check, and each one discards both maps.
		/// </summary>
		public void AddReference(ResolvedReference reference) {
			if (reference == null)
				return;
			_References.Add(reference);
			_DeclarationReferencesMapping = null;
			_ReferenceDeclarationMapping = null;
		}
		public ReferenceDeclarationMapping GetReferenceDeclarationMapping() {
			if (_ReferenceDeclarationMapping == null)
				UpdateMapping();
			return _ReferenceDeclarationMapping;
		}
		public DeclarationReferencesMapping GetDeclarationReferencesMapping() {
			if (_DeclarationReferencesMapping == null)
				UpdateMapping();
			return _DeclarationReferencesMapping;
		}
		/// <summary>
		/// The result is built with the default constructor, so its Scope and Resolver are null.
		/// Its GetElementEnumerator therefore never uses the element cache, and its
		/// ContainsSingleType is true.
		/// </summary>
		public ScopeResolveResult ApplyFilter(IElementFilter filter) {
			ScopeResolveResult result = new ScopeResolveResult();
			ResolvedReferenceCollection filteredReferences = _References.Filter(filter);
			foreach (ResolvedReference reference in filteredReferences) {
				result.AddDeclaration(reference.Declaration);
				result.AddReference(reference);
			}
			return result;
		}
		/// <summary>
		/// Both true and false results are cached per method, so SourceModelUtils.IsEventHandler
		/// runs once per method.
		/// </summary>
		public bool IsEventHandler(IMethodElement method) {
			if (method == null)
				return false;
			if (_EventHandlersCache == null)
				_EventHandlersCache = new Dictionary<IMethodElement, bool>();
			bool isEvent;
			if (_EventHandlersCache.TryGetValue(method, out isEvent))
				return isEvent;
			isEvent = SourceModelUtils.IsEventHandler(method);
			_EventHandlersCache.Add(method, isEvent);
			return isEvent;
		}
		/// <summary>
		/// Materializes the unfiltered element list once so that later calls with different filters
		/// can be served from memory.
		/// </summary>
		private List<IElement> GetElementsInScope(IElement scope) {
			List<IElement> result = new List<IElement>();
			if (scope == null)
				return result;
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, null);
			if (elements == null)
				return result;
			foreach (IElement element in elements)
				result.Add(element);
			return result;
		}
		/// <summary>
		/// This is an iterator, so the cache is filled on the first enumeration rather than when
		/// the method is called. Only the constructor's scope is cached, and the filter is applied
		/// on every pass.
		/// </summary>
		public IEnumerable<IElement> GetElementEnumerator(IElement scope, IElementFilter filter) {
			if ((scope != null) && (scope == _Scope)) {
				// Use cache for main scope
				if (_ElementsInScope == null)
					_ElementsInScope = GetElementsInScope(scope);
				foreach (IElement element in _ElementsInScope) {
					if ((filter != null) && !filter.Apply(element))
						continue;
					yield return element;
				}
				yield break;
			}
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, filter);
			foreach (IElement element in elements)
				yield return element;
		}
		public bool CalculationWasAborted {
			get { return _CalculationWasAborted; }
			internal set { _CalculationWasAborted = value; }
		}
		/// <summary>
		/// Each call copies the keys into a new array. The order comes from the Hashtable and is
		/// not defined.
		/// </summary>
		public IElement[] Declarations {
			get {
				IElement[] declarations = new IElement[_Declarations.Keys.Count];
				_Declarations.Keys.CopyTo(declarations, 0);
				return declarations;
			}
		}
		public ResolvedReferenceCollection References {
			get { return _References; }
		}
		public IElement Scope {
			get { return _Scope; }
		}
		/// <summary>
		/// Computed once on first read and not reset when declarations or references are added
		/// later.
		/// </summary>
		public bool ContainsSingleType {
			get {
				if (!_ContainsSingleType.HasValue)
					_ContainsSingleType = CheckContainsSingleType(Scope);
				return _ContainsSingleType.Value;
			}
		}
		public ISourceTreeResolver Resolver {
			get { return _Resolver; }
		}
	}
}
