/*
 * Walks an element tree and pairs each visited element that passes the filter with the declaration
 * it refers to, collecting both into a ScopeResolveResult. The tree is either a parsed
 * LanguageElement tree or the lightweight elements of the project cache. Lookups are memoized in
 * _ElementsCache, a hashtable keyed by scope whose values are hashtables mapping a key derived
 * from the reference to its declaration. A public Resolve call sets up this per-run state and
 * brackets the walk with BeginResolve/EndResolve and project-symbol sync toggling, then clears the
 * cache and the external resolver in finally. StopResolving sets a flag that is checked between
 * elements, so a walk can end early and report itself aborted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
namespace DevExpress.CodeRush.StructuralParser {
	using DevExpress.ZenmeRix.Collections;
	/// <summary>
	/// Pairs a visited element with its resolved declaration; the declaration can be null when no
	/// declaration was found.
	/// </summary>
	public class ResolvedReference {
		IElement _Reference;
		IElement _Declaration;
		public ResolvedReference(IElement reference, IElement declaration) {
			_Reference = reference;
			_Declaration = declaration;
		}
		public IElement Reference { get { return _Reference; } }
		public IElement Declaration { get { return _Declaration; } }
	}
	public class ScopeReferencesResolver {
		/// <summary>
		/// Set by StopResolving and reset at the start of each public Resolve; the walkers check it
		/// between elements.
		/// </summary>
		bool _IsAborted;
		bool _ResolveLocalsOnly;
		IElementFilter _Filter;
		IElementFilter _DeclarationsFilter;
		ISourceTreeResolver _Resolver;
		ScopeReferencesFlags _Flags;
		/// <summary>
		/// Two-level memo of scope element, then source key, then declaration. It is created at the
		/// start of each Resolve and set to null in finally, so it is non-null only during a walk.
		/// </summary>
		Hashtable _ElementsCache;
		ScopeResolveResult _ResolvedResultCache;
		/// <summary>
		/// Set per Resolve call. When present it replaces the owned resolver, and
		/// BeginResolve/EndResolve are not called on it.
		/// </summary>
		ISourceTreeResolver _ExternalResovler;
		public ScopeReferencesResolver() : this(null, ScopeReferencesFlags.None) { }
		public ScopeReferencesResolver(IElementFilter filter) : this(filter, ScopeReferencesFlags.None) { }
		public ScopeReferencesResolver(IElementFilter filter, ScopeReferencesFlags flags) {
			_Filter = filter;
			_Flags = flags;
		}
		bool FlagIsSet(ScopeReferencesFlags flags, ScopeReferencesFlags flag) {
			return (flags & flag) == flag;
		}
		/// <summary>
		/// Builds a new SourceTreeResolver with its own resolving cache, unless an external
		/// resolver is active.
		/// </summary>
		ISourceTreeResolver CreateResolver() {
			if(_ExternalResovler != null)
				return _ExternalResovler;
			SourceTreeResolver res = new SourceTreeResolver();
			IResolvingCache cache = SourceModelUtils.CreateResolvingCache();
			res.SetResolvingCache(cache);
			return res;
		}
		/// <summary>
		/// Looks the element up in the precomputed mapping. A method call or call statement that
		/// has no entry of its own falls back to the entry of its Source.
		/// </summary>
		IElement GetResultFromCache(IElement element) {
			if(element == null)
				return null;
			ReferenceDeclarationMapping mapping = _ResolvedResultCache.GetReferenceDeclarationMapping();
			if(mapping == null)
				return null;
			IElement result = mapping[element];
			if(result == null) {
				IWithSource elementSource = element as IMethodCallExpression;
				if(elementSource == null)
					elementSource = element as IMethodCallStatement;
				if(elementSource == null || elementSource.Source == null)
					return null;
				result = mapping[elementSource.Source];
			}
			return result;
		}
		IElement ResolveHtmlAttribute(IElement element) {
			if(element == null)
				return null;
			if(!(element is HtmlAttribute))
				return null;
			HtmlAttribute attribute = (HtmlAttribute)element;
			return Resolver.ResolveFirst(element, attribute.Value);
		}
		IElement ResolveLocalDeclaration(IElement element) {
			// When a result cache is set, only its mapping is consulted; the HTML attribute and
			// direct lookups are skipped.
			if(_ResolvedResultCache != null) {
				return GetResultFromCache(element);
			}
			IElement result = ResolveHtmlAttribute(element);
			if(result != null)
				return result;
			return Resolver.FindLocalDeclaration(element);
		}
		IElement ResolveFieldDeclaration(IElement element) {
			if(_ResolvedResultCache != null) {
				return GetResultFromCache(element);
			}
			IElement result = ResolveHtmlAttribute(element);
			if(result != null)
				return result;
			return Resolver.FindFieldDeclaration(element);
		}
		IElement ResolveDeclaration(IElement element) {
			if(_ResolvedResultCache != null) {
				return GetResultFromCache(element);
			}
			IElement result = ResolveHtmlAttribute(element);
			if(result != null)
				return result;
			// With ResolveTypes set, a type reference resolves through ResolveType instead of the
			// general declaration search.
			if(FlagIsSet(_Flags, ScopeReferencesFlags.ResolveTypes) && (element is ITypeReferenceExpression))
				return Resolver.ResolveType((ITypeReferenceExpression)element);
			return Resolver.FindFirstElementDeclaration(element);
		}
		/// <summary>
		/// Non-local references are cached per enclosing type, falling back to the namespace and
		/// then the file, so same-keyed references within one type share one lookup.
		/// </summary>
		IElement GetScope(IElement source) {
			IElement result = source.ParentType;
			if(result == null)
				result = source.ParentNamespace;
			if(result == null)
				result = source.FirstFile;
			return result;
		}
		IElement GetLocalScope(IElement local) {
			if(local == null)
				return null;
			return local.GetParent(LanguageElementType.MemberBodyElement, new LanguageElementType[] { LanguageElementType.ElementList, LanguageElementType.ArgumentList, LanguageElementType.EventTriggerArgumentList, LanguageElementType.Argument, LanguageElementType.ForBlock, LanguageElementType.ForeachBlock, LanguageElementType.ParameterList, LanguageElementType.ExpressionBody, LanguageElementType.LambdaExpression });
		}
		/// <summary>
		/// Key within a scope: method references and calls key by the element itself, so their
		/// entries are never shared with another reference. C# and Basic references key by FullName
		/// and other references by FullSignature; any other element keys by Name, and null keys by
		/// the empty string.
		/// </summary>
		object GetSourceKey(IElement source) {
			if(source == null)
				return String.Empty;
			if(source is IMethodReferenceExpression || source is IMethodCallExpression || source is IMethodCallStatement)
				return source;
			if(source is IReferenceExpression) {
				IReferenceExpression reference = (IReferenceExpression)source;
				if(reference.Project != null) {
					string lang = reference.Project.Language;
					if(lang == "CSharp" || lang == "Basic")
						return reference.FullName;
				}
				return reference.FullSignature;
			}
			return source.Name;
		}
		/// <summary>
		/// Creates the scope's table on first use. The first value stored for a key is kept, and a
		/// null declaration is stored too, so failed lookups are cached as well.
		/// </summary>
		void AddDeclaration(Hashtable resolvedElements, IElement scope, IElement source, IElement declaration) {
			object hashValue = resolvedElements[scope];
			Hashtable hash = null;
			if(hashValue != null)
				hash = (Hashtable)hashValue;
			if(hash == null) {
				hash = new Hashtable();
				resolvedElements.Add(scope, hash);
			}
			object key = GetSourceKey(source);
			if(key != null) {
				if(!hash.Contains(key))
					hash.Add(key, declaration);
			}
		}
		bool GetResolvedLocal(IElement source, Hashtable resolvedElements, out IElement declaration) {
			declaration = null;
			IElement scope = GetLocalScope(source);
			if(scope != null) {
				// A cached local is accepted only when source.IsParentedBy(declaration) holds;
				// otherwise the local lookup runs again.
				if(GetResolvedElement(resolvedElements, scope, source, out declaration))
					if(source.IsParentedBy(declaration))
						return true;
				declaration = ResolveLocalDeclaration(source);
				if(declaration != null) {
					AddDeclaration(resolvedElements, scope, source, declaration);
					return true;
				}
				// The miss is recorded under the scope, but only if the key is not already
				// present.
				AddDeclaration(resolvedElements, scope, source, declaration);
			}
			return false;
		}
		bool GetResolvedField(IElement source, Hashtable resolvedElements, out IElement declaration) {
			declaration = null;
			IElement scope = GetScope(source);
			if(scope != null) {
				// A cached entry is reused only when it is a field. Otherwise the field lookup
				// runs again, and AddDeclaration will not overwrite the existing key.
				if(GetResolvedElement(resolvedElements, scope, source, out declaration) && declaration != null) {
					if(declaration is IFieldElement)
						return true;
				}
				declaration = ResolveFieldDeclaration(source);
				if(declaration != null) {
					AddDeclaration(resolvedElements, scope, source, declaration);
					return true;
				}
			}
			return false;
		}
		bool GetResolvedElement(Hashtable resolvedElements, IElement scope, IElement source, out IElement declaration) {
			declaration = null;
			object hashValue = resolvedElements[scope];
			Hashtable hash = null;
			if(hashValue != null) {
				hash = (Hashtable)hashValue;
				object key = GetSourceKey(source);
				if(key != null) {
					if(hash.ContainsKey(key)) {
						declaration = (IElement)hash[key];
						return true;
					}
				}
			}
			return false;
		}
		string GetElementInfo(IElement source) {
			if(source == null)
				return "";
			StringBuilder sb = new StringBuilder();
			if(source.ParentMember != null)
				sb.Append("Member: " + source.ParentMember.Name + ", ");
			sb.Append("Element: " + source.Name + " ");
			sb.Append(source.FirstNameRange.ToSourceRange());
			return sb.ToString();
		}
		/// <summary>
		/// Decides whether a declaration cached under the same key may serve this source. A type is
		/// reused only while the source is still a type reference. Attributes and anything inside
		/// an attribute block always resolve again. So do methods, non-namespace declarations in
		/// type-reference position, and locals declared in a different member.
		/// </summary>
		bool CanUseCachedDeclaration(IElement source, IElement declaration) {
			if(declaration == null)
				return false;
			if(ElementFilters.IsType(declaration))
				return Resolver.IsTypeReference(declaration, source);
			if(source is IAttributeElement)
				return false;
			if(source.GetParent(LanguageElementType.AttributeBlock) != null)
				return false;
			if(!ElementFilters.IsNamespace(declaration)) {
				if(Resolver.IsTypeReference(declaration, source))
					return false;
			}
			if(ElementFilters.IsMethod(declaration))
				return false;
			if(ElementFilters.IsLocal(declaration))
				if(declaration.ParentMember != source.ParentMember)
					return false;
			return true;
		}
		IElement GetResolvedElement(IElement source, Hashtable resolvedElements) {
			IElement declaration = null;
			// When ResolveLocals is set, locals are tried first. With resolveLocalsOnly, the local
			// result is returned, even if null, without a scope-wide search.
			if(FlagIsSet(_Flags, ScopeReferencesFlags.ResolveLocals) && GetResolvedLocal(source, resolvedElements, out declaration) && declaration != null)
				return declaration;
			if(_ResolveLocalsOnly)
				return declaration;
			IElement scope = GetScope(source);
			if(scope != null) {
				if(GetResolvedElement(resolvedElements, scope, source, out declaration) && CanUseCachedDeclaration(source, declaration))
					return declaration;
				declaration = ResolveDeclaration(source);
				// A member found where the source is used as a type reference is replaced by a
				// type resolved from the source's name.
				if(ElementFilters.IsMember(declaration) && Resolver.IsTypeReference(declaration, source) && !ElementFilters.IsTypeOrNamespace(declaration)) {
					declaration = Resolver.ResolveType(source, source.Name);
				}
				// Stored even when null. Because AddDeclaration skips existing keys, a re-resolved
				// result never replaces a rejected cached one.
				AddDeclaration(resolvedElements, scope, source, declaration);
			}
			return declaration;
		}
		void ResolveElement(ScopeResolveResult result, IElement element, Hashtable resolvedElements) {
			IElement declaration = GetResolvedElement(element, resolvedElements);
			// Elements whose declaration fails the declarations filter are left out of both the
			// declaration list and the reference list.
			if(_DeclarationsFilter != null && !_DeclarationsFilter.Apply(declaration))
				return;
			ResolvedReference referece = new ResolvedReference(element, declaration);
			result.AddDeclaration(declaration);
			result.AddReference(referece);
		}
		void Resolve(ScopeResolveResult result, NodeList list, Hashtable resolvedElements) {
			if(list == null || list.Count == 0)
				return;
			// The node count is read once before the loop.
			for(int i = list.Count, index = 0; index < i; index++) {
				if(_IsAborted)
					break;
				Resolve(result, list[index] as LanguageElement, resolvedElements, false);
			}
		}
		void ResolveElementCollection(ScopeResolveResult result, IEnumerable<IElement> list, Hashtable resolvedElements) {
			if(list == null)
				return;
			foreach(IElement element in list) {
				if(_IsAborted)
					return;
				Resolve(result, element, resolvedElements, true);
			}
		}
		void ResolveLanguageElementChildren(ScopeResolveResult result, LanguageElement scope, Hashtable resolvedElements) {
			if(scope == null)
				return;
			if(Filter != null && Filter.SkipChildren(scope))
				return;
			// Detail nodes are walked before the ordinary child nodes.
			Resolve(result, scope.DetailNodes, resolvedElements);
			Resolve(result, scope.Nodes, resolvedElements);
		}
		void ResolveSourceFileChildren(ScopeResolveResult result, ISourceFile file, Hashtable resolvedElements) {
			// A file of the full model is walked through its parsed tree, the elements the code
			// checks enumerate (SourceModelUtils.GetElementEnumerator).
			SourceFile sourceFile = file as SourceFile;
			if(sourceFile != null) {
				ResolveLanguageElementChildren(result, sourceFile.ParsedTree, resolvedElements);
				return;
			}
			// Files outside the full model are read from the project's ProjectSourceModelCache
			// snapshot by file name. Without such a cache, the file contributes nothing.
			IProjectElement project = file.Project;
			ProjectSourceModelCache sourceModel = project.SourceModel as ProjectSourceModelCache;
			if(sourceModel == null)
				return;
			IEnumerable<IElement> content = sourceModel.GetFileSnapshot(file.Name);
			List<IElement> list = new List<IElement>(content);
			ResolveElementCollection(result, list, resolvedElements);
		}
		void ResolveProjectElementChildren(ScopeResolveResult result, IProjectElement project, Hashtable resolvedElements) {
			ISourceFileCollection files = project.GetAllFiles();
			if(files == null || files.Count == 0)
				return;
			for(int i = files.Count, index = 0; index < i; index++) {
				if(_IsAborted)
					break;
				ResolveLightElementChildren(result, files[index], resolvedElements);
			}
		}
		/// <summary>
		/// Dispatches lightweight scopes. A file with a project goes through its snapshot, a
		/// project goes through each of its files, and anything else goes through AllChildren.
		/// </summary>
		void ResolveLightElementChildren(ScopeResolveResult result, IElement scope, Hashtable resolvedElements) {
			if(scope == null)
				return;
			if(Filter != null && Filter.SkipChildren(scope))
				return;
			ISourceFile file = scope as ISourceFile;
			if(file != null && scope.Project != null) {
				ResolveSourceFileChildren(result, file, resolvedElements);
				return;
			}
			IProjectElement project = scope as IProjectElement;
			if(project != null) {
				ResolveProjectElementChildren(result, project, resolvedElements);
				return;
			}
			List<IElement> children = new List<IElement>(scope.AllChildren);
			ResolveElementCollection(result, children, resolvedElements);
		}
		/// <summary>
		/// The filter decides only whether this element itself is resolved. Its children are still
		/// walked, unless SkipChildren stops them.
		/// </summary>
		void Resolve(ScopeResolveResult result, IElement scope, Hashtable resolvedElements, bool useProjectCache) {
			if(_IsAborted || scope == null)
				return;
			if(Filter == null || Filter.Apply(scope))
				ResolveElement(result, scope, resolvedElements);
			if(useProjectCache)
				ResolveLightElementChildren(result, scope, resolvedElements);
			else 
				ResolveLanguageElementChildren(result, scope as LanguageElement, resolvedElements);
		}
		void SyncProjectSymbols() {
			SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
			if(solution != null)
				solution.SyncProjectSymbols();
		}
		void DisableProjectSymbolsSync() {
			SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
			if(solution != null)
				solution.DisableProjectSymbolsSync();
		}
		void EnableProjectSymbolsSync() {
			SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
			if(solution != null)
				solution.EnableProjectSymbolsSync();
		}
		public void StopResolving() {
			_IsAborted = true;
		}
		public ScopeResolveResult Resolve(IElement scope) {
			// Lite elements default to the project-cache walk; any other element is walked through
			// its parsed nodes.
			bool useCache = scope is LiteElement;
			return Resolve(scope, useCache);
		}
		public ScopeResolveResult Resolve(IElement scope, bool useProjectCache) {
			return Resolve(scope, useProjectCache, false);
		}
		public ScopeResolveResult Resolve(IElement scope, bool useProjectCache, bool resolveLocalsOnly) {
			return Resolve(scope, useProjectCache, resolveLocalsOnly, null);
		}
		public ScopeResolveResult Resolve(IElement scope, bool useProjectCache, ISourceTreeResolver externalResolver) {
			return Resolve(scope, useProjectCache, false, externalResolver);
		}
		public ScopeResolveResult Resolve(IElement scope, bool useProjectCache, bool resolveLocalsOnly, ISourceTreeResolver externalResolver) {
			return Resolve(scope, useProjectCache, resolveLocalsOnly, externalResolver, null);
		}
		public ScopeResolveResult Resolve(IElement scope, bool useProjectCache, bool resolveLocalsOnly, ISourceTreeResolver externalResolver, IElementFilter declarationsFilter) {
			ScopeResolveResult result = new ScopeResolveResult(scope);
			_IsAborted = false;
			_ElementsCache = DictionaryFactory.CreateAdaptiveHash();
			_ExternalResovler = externalResolver;
			_ResolveLocalsOnly = resolveLocalsOnly;
			_DeclarationsFilter = declarationsFilter;
			bool useExternalResovlver = _ExternalResovler != null;
			ISourceTreeResolver resolver = Resolver;
			result.SetResolver(resolver);
			if(!useExternalResovlver)
				resolver.BeginResolve();
			// Project symbols are synced once before the walk, sync stays disabled during it, and
			// it is re-enabled in finally.
			if(useProjectCache) {
				SyncProjectSymbols();
				DisableProjectSymbolsSync();
			}
			try {
				// DeepReferencesOnly leaves the scope element itself out: only what lies below it
				// is resolved.
				if(!FlagIsSet(_Flags, ScopeReferencesFlags.DeepReferencesOnly))
					Resolve(result, scope, _ElementsCache, useProjectCache);
				else if(useProjectCache)
					ResolveLightElementChildren(result, scope, _ElementsCache);
				else
					ResolveLanguageElementChildren(result, scope as LanguageElement, _ElementsCache);
			}
			finally {
				if(!useExternalResovlver)
					resolver.EndResolve();
				if(useProjectCache)
					EnableProjectSymbolsSync();
				_ElementsCache = null;
				_ExternalResovler = null;
			}
			// Reports whether StopResolving interrupted the walk.
			result.CalculationWasAborted = _IsAborted;
			return result;
		}
		public IElement GetDeclaration(IElement element) {
			if(element == null)
				return null;
			// Uses the cache of the walk in progress, so results computed during it are reused.
			return GetResolvedElement(element, _ElementsCache);
		}
		public IElement GetLocalDeclaration(IElement element) {
			if(element == null)
				return null;
			IElement declaration;
			if(GetResolvedLocal(element, _ElementsCache, out declaration))
			 return declaration;
			return null;
		}
		public IElement GetFieldDeclaration(IElement element) {
			if(element == null)
				return null;
			IElement declaration;
			if(GetResolvedField(element, _ElementsCache, out declaration))
			 return declaration;
			return null;
		}
		public bool IsLocalDeclaration(IElement element) {
			return GetLocalDeclaration(element) != null;
		}
		public bool IsFieldDeclaration(IElement element) {
			return GetFieldDeclaration(element) != null;
		}
		public bool IsLocalOrFieldDeclaration(IElement element) {
			return IsLocalDeclaration(element) || IsFieldDeclaration(element);
		}
		public IElementFilter Filter {
			get { return _Filter; }
			set { _Filter = value; }
		}
		public ISourceTreeResolver Resolver {
			get {
				if(_ExternalResovler != null)
					return _ExternalResovler;
				if(_Resolver == null)
					_Resolver = CreateResolver();
				return _Resolver;
			}
		}
		public Hashtable ElementsCache { get { return _ElementsCache; } }
		public ScopeReferencesFlags Flags {
			get { return _Flags; }
			set { _Flags = value; }
		}
		public ScopeResolveResult ResolvedResultCache {
			get { return _ResolvedResultCache; }
			// Setting a result cache also replaces the owned resolver with that result's resolver;
			// setting null keeps the current one.
			set {
				_ResolvedResultCache = value;
				if(_ResolvedResultCache != null)
					_Resolver = _ResolvedResultCache.Resolver;
			}
		}
	}
}
