/*
 * Caches the results of type and symbol resolution in separate tables keyed by element, by full
 * metadata name, by type element or by file source range. Each Add, Get and Contains method locks
 * the one table it touches, and most return early on a null key. Most Add methods overwrite an
 * existing entry, but module members and lambda return types keep the first one stored. Lambda
 * activations are kept as lists per source range and chosen by parameter types through
 * LambdaExpressionInfo.IsEqualParameters. Clear swaps every table for a new empty one.
 */
using DevExpress.ZenmeRix.Collections;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	internal class ResolvingCache : IResolvingCache {
#pragma warning disable 169
		#region Private Variables
		/// <summary>
		/// _SourceType holds elements resolved with resolveMethodGroup false and
		/// _SourceTypeWithMethodGroups those resolved with it true, so one element can have a
		/// different cached result in each.
		/// </summary>
		private AdaptiveHashtable _SourceType;
		private AdaptiveHashtable _SourceTypeWithMethodGroups;
		private AdaptiveHashtable _MetaData;
		private Hashtable _ElementType;
		private Hashtable _Modules;
		private Hashtable _ModuleMembers;
		private Hashtable _MethodGroups;
		private Hashtable _TypeRef;
		private Hashtable _SiblingHelpers;
		/// <summary>
		/// Maps a type element to a name-keyed dictionary of dependency info, which
		/// AddResolvedDependencyMembers replaces as a whole.
		/// </summary>
		private IDictionary<ITypeElement, Dictionary<string, IDependencyInfo>> _DependencyInfo;
		/// <summary>
		/// Each source range maps to every activation recorded for the lambda there, one per call
		/// to AddActivatedLambda, in the order they were added.
		/// </summary>
		private IDictionary<FileSourceRange, List<LambdaExpressionInfo>> _LambdaActivationCache;
		private IDictionary<FileSourceRange, IElement> _LambdaReturnTypeCache;

		#endregion
#pragma warning restore 169
		#region Constructors

		public ResolvingCache() {
			_SourceType = DictionaryFactory.CreateAdaptiveHash() as AdaptiveHashtable;
			_SourceTypeWithMethodGroups = DictionaryFactory.CreateAdaptiveHash() as AdaptiveHashtable;
			_MetaData = DictionaryFactory.CreateAdaptiveHash() as AdaptiveHashtable;
			_ElementType = DictionaryFactory.CreateAdaptiveHash();
			_Modules = DictionaryFactory.CreateAdaptiveHash();
			_ModuleMembers = DictionaryFactory.CreateAdaptiveHash();
			_MethodGroups = DictionaryFactory.CreateAdaptiveHash();
			_TypeRef = DictionaryFactory.CreateAdaptiveHash();
			_SiblingHelpers = DictionaryFactory.CreateAdaptiveHash();
			_LambdaActivationCache = DictionaryFactory.CreateAdaptive<FileSourceRange, List<LambdaExpressionInfo>>();
			_LambdaReturnTypeCache = DictionaryFactory.CreateAdaptive<FileSourceRange, IElement>();
			_DependencyInfo = DictionaryFactory.CreateAdaptive<ITypeElement, Dictionary<string, IDependencyInfo>>();
		}

		#endregion

		#region IResolvingCache Members
		/// <summary>
		/// Picks one of the two resolved-element tables, and true selects the table that includes
		/// method groups.
		/// </summary>
		private AdaptiveHashtable GetResolvedElementCache(bool resolveMethodGroup) => resolveMethodGroup ? _SourceTypeWithMethodGroups : _SourceType;
		/// <summary>
		/// A null element is ignored, while a null type is stored. GetElementType then returns null
		/// for that element just as for one never added, so ContainsElementType is what tells the
		/// two apart.
		/// </summary>
		public void AddElementType(IElement element, IElement type) {
			if(element == null)
				return;
			lock(_ElementType) {
				if(_ElementType.Contains(element))
					_ElementType[element] = type;
				else
					_ElementType.Add(element, type);
			}
		}
		public IElement GetElementType(IElement element) {
			if(element == null)
				return null;
			lock(_ElementType)
				return _ElementType[element] as IElement;
		}
		public bool ContainsElementType(IElement element) {
			if(element == null)
				return false;
			lock(_ElementType) {
				if(_ElementType == null)
					return false;
				return _ElementType.Contains(element);
			}
		}
		/// <summary>
		/// The overloads without resolveMethodGroup pass true, so they read and write
		/// _SourceTypeWithMethodGroups.
		/// </summary>
		public void AddResolvedElement(IElement element, IElement type) {
			AddResolvedElement(element, type, true);
		}
		public void AddResolvedElement(IElement element, IElement type, bool resolveMethodGroup) {
			if(element == null)
				return;
			var resolvedElementCache = GetResolvedElementCache(resolveMethodGroup);
			lock(resolvedElementCache) {
				if(resolvedElementCache.Contains(element))
					resolvedElementCache[element] = type;
				else
					resolvedElementCache.Add(element, type);
			}
		}
		public IElement GetResolvedElement(IElement element) {
			return GetResolvedElement(element, true);
		}
		public IElement GetResolvedElement(IElement element, bool resolveMethodGroup) {
			if(element == null)
				return null;
			var resolvedElementCache = GetResolvedElementCache(resolveMethodGroup);
			lock(resolvedElementCache) {
				if(resolvedElementCache == null)
					return null;
				return resolvedElementCache[element] as IElement;
			}
		}
		public bool ContainsResolvedElement(IElement element) {
			return ContainsResolvedElement(element, true);
		}
		public bool ContainsResolvedElement(IElement element, bool resolveMethodGroup) {
			if(element == null)
				return false;
			var resolvedElementCache = GetResolvedElementCache(resolveMethodGroup);
			lock(resolvedElementCache) {
				if(resolvedElementCache == null)
					return false;
				return resolvedElementCache.Contains(element);
			}
		}
		/// <summary>
		/// Returns true whenever an entry exists, even if its value is null or not an IElement, and
		/// resolvedElement is then null.
		/// </summary>
		public bool TryGetResolvedElement(IElement element, bool resolveMethodGroup, out IElement resolvedElement) {
			resolvedElement = null;
			if(element == null)
				return false;
			var resolvedElementCache = GetResolvedElementCache(resolveMethodGroup);
			lock(resolvedElementCache) {
				if(resolvedElementCache == null)
					return false;
				object result;
				if(resolvedElementCache.TryGetValue(element, out result)) {
					resolvedElement = result as IElement;
					return true;
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Metadata entries are keyed by full name, so a null or empty name is never stored and
		/// never found.
		/// </summary>
		public bool TryGetMetaDataElement(string fullName, out IElement resolvedElement) {
			resolvedElement = null;
			if(string.IsNullOrEmpty(fullName))
				return false;
			lock(_MetaData) {
				object result;
				if(_MetaData.TryGetValue(fullName, out result)) {
					resolvedElement = result as IElement;
					return true;
				}
				else
					return false;
			}
		}
		public void AddElementModules(IElement element, IElementCollection modules) {
			if(element == null)
				return;
			lock(_Modules) {
				if(_Modules.Contains(element))
					_Modules[element] = modules;
				else
					_Modules.Add(element, modules);
			}
		}
		public IElementCollection GetElementModules(IElement element) {
			if(element == null)
				return null;
			lock(_Modules)
				return _Modules[element] as IElementCollection;
		}
		public bool ContainsElementModules(IElement element) {
			if(element == null)
				return false;
			if(_Modules == null)
				return false;
			lock(_Modules)
				return _Modules.Contains(element);
		}
		/// <summary>
		/// Keeps one HybridObjectStorage per element, created on its first add, that maps a member
		/// name to its collection. A name already present leaves the first collection in place and
		/// drops the new one. The check passes true as the storage flag, which is the same value a
		/// lookup with caseSensitive false passes.
		/// </summary>
		public void AddModuleMembers(IElement element, string name, IElementCollection elements) {
			lock(_ModuleMembers) {
				var storage = _ModuleMembers[element] as HybridObjectStorage;
				if(storage == null) {
					storage = new HybridObjectStorage();
					_ModuleMembers.Add(element, storage);
				}
				if(storage.Contains(name, true))
					return;
				storage.Add(name, elements);
			}
		}
		/// <summary>
		/// The storage flag is the negation of caseSensitive, and an element with no storage yields
		/// null.
		/// </summary>
		public IElementCollection GetModuleMembers(IElement element, string name, bool caseSensitive) {
			lock(_ModuleMembers) {
				var storage = _ModuleMembers[element] as HybridObjectStorage;
				if(storage == null)
					return null;
				return storage.Get(name, !caseSensitive) as IElementCollection;
			}
		}
		public bool ContainsModuleMembers(IElement element, string name, bool caseSensitive) {
			lock(_ModuleMembers) {
				var storage = _ModuleMembers[element] as HybridObjectStorage;
				if(storage == null)
					return false;
				return storage.Contains(name, !caseSensitive);
			}
		}
		/// <summary>
		/// Method groups have their own table, apart from the two resolved-element tables, and a
		/// later add for the same element overwrites the earlier one.
		/// </summary>
		public void AddResolvedMethodGroup(IElement element, IElement type) {
			if(element == null)
				return;
			lock(_MethodGroups) {
				if(_MethodGroups.Contains(element))
					_MethodGroups[element] = type;
				else
					_MethodGroups.Add(element, type);
			}
		}
		public IElement GetResolvedMethodGroup(IElement element) {
			if(element == null)
				return null;
			lock(_MethodGroups)
				return _MethodGroups[element] as IElement;
		}
		public bool ContainsResolvedMethodGroup(IElement element) {
			if(element == null)
				return false;
			lock(_MethodGroups) {
				if(_MethodGroups == null)
					return false;
				return _MethodGroups.Contains(element);
			}
		}
		public void AddMetaDataElement(string fullName, IElement element) {
			if(string.IsNullOrEmpty(fullName))
				return;
			lock(_MetaData) {
				if(_MetaData.Contains(fullName))
					_MetaData[fullName] = element;
				else
					_MetaData.Add(fullName, element);
			}
		}
		public IElement GetMetaDataElement(string fullName) {
			if(string.IsNullOrEmpty(fullName))
				return null;
			lock(_MetaData)
				return _MetaData[fullName] as IElement;
		}
		public bool ContainsMetaDataElement(string fullName) {
			if(string.IsNullOrEmpty(fullName))
				return false;
			lock(_MetaData)
				return _MetaData.Contains(fullName);
		}
		/// <summary>
		/// Maps a type element to one type reference expression, and a later add replaces the
		/// earlier one.
		/// </summary>
		public void AddTypeRef(IElement type, ITypeReferenceExpression reference) {
			if(type == null)
				return;
			lock(_TypeRef) {
				if(_TypeRef.Contains(type))
					_TypeRef[type] = reference;
				else
					_TypeRef.Add(type, reference);
			}
		}
		public ITypeReferenceExpression GetTypeRef(IElement type) {
			if(type == null)
				return null;
			lock(_TypeRef)
				return _TypeRef[type] as ITypeReferenceExpression;
		}
		public bool ContainsTypeRef(IElement type) {
			if(type == null)
				return false;
			lock(_TypeRef) {
				return _TypeRef.ContainsKey(type);
			}
		}
		/// <summary>
		/// Sibling helpers are shared by all elements under the same parent member and are stored
		/// under that parent, not under the element asked for. The element's own key is tried
		/// first, then its parent member's, and a helper is created only when neither exists. An
		/// element with no parent member gets a helper built and keyed on itself. For example, two
		/// statements in one method both receive the single helper created for that method on the
		/// first call.
		/// </summary>
		public SiblingHelper GetSiblingHelper(IElement element) {
			if(element == null)
				return null;
			lock(_SiblingHelpers) {
				if(_SiblingHelpers.Contains(element))
					return (SiblingHelper)_SiblingHelpers[element];
				var parentMember = SiblingHelper.GetParentMember(element);
				if(parentMember == null)
					parentMember = element;
				else if(_SiblingHelpers.Contains(parentMember))
					return (SiblingHelper)_SiblingHelpers[parentMember];
				var result = new SiblingHelper(parentMember);
				_SiblingHelpers.Add(parentMember, result);
				return result;
			}
		}
		/// <summary>
		/// Drops every cached helper, not only the one for element, which is used only to skip the
		/// call when it is null.
		/// </summary>
		public void ClearSiblingHelperCache(IElement element) {
			if(element == null || _SiblingHelpers == null)
				return;
			lock(_SiblingHelpers)
				_SiblingHelpers.Clear();
		}
		#endregion

		#region Lambda cache
		/// <summary>
		/// Scans the list in insertion order and returns the first activation whose parameter types
		/// match, or null when none does.
		/// </summary>
		LambdaExpressionInfo GetActivatedLambdaFromCache(List<LambdaExpressionInfo> activationList, ISourceTreeResolver resolver, IAnonymousMethodExpression sourceLambda, ITypeReferenceExpressionCollection parameterTypes) {
			if(activationList == null || sourceLambda == null)
				return null;
			for(var i = 0; i < activationList.Count; i++) {
				var lambda = activationList[i];
				if(lambda != null && lambda.IsEqualParameters(resolver, sourceLambda, parameterTypes))
					return lambda;
			}
			return null;
		}
		/// <summary>
		/// Always returns a new LambdaExpressionInfo, but caches it only when the source lambda has
		/// a non-empty name range, keyed by its first file with that range. A second activation
		/// with the same parameter types is appended rather than replacing the first, so lookups
		/// keep returning the earlier one.
		/// </summary>
		public LambdaExpressionInfo AddActivatedLambda(IAnonymousMethodExpression sourceLambda, IAnonymousMethodExpression activatedLambda, ITypeReferenceExpressionCollection activationParameters) {
			if(sourceLambda == null)
				return null;
			lock(_LambdaActivationCache) {
				var lambdaInfo = new LambdaExpressionInfo(sourceLambda, activatedLambda, activationParameters);
				if(!sourceLambda.FirstNameRange.IsEmpty) {
					List<LambdaExpressionInfo> list;
					var fileSourceRange = new FileSourceRange(sourceLambda.FirstFile as SourceFile, sourceLambda.FirstNameRange);
					if(!_LambdaActivationCache.TryGetValue(fileSourceRange, out list)) {
						list = new List<LambdaExpressionInfo>();
						_LambdaActivationCache.Add(fileSourceRange, list);
					}
					list.Add(lambdaInfo);
				}
				return lambdaInfo;
			}
		}
		/// <summary>
		/// Builds the same file-and-range key as AddActivatedLambda and returns null when no list
		/// is stored for it or the list is empty.
		/// </summary>
		public LambdaExpressionInfo GetActivatedLambda(ISourceTreeResolver resolver, IAnonymousMethodExpression sourceLambda, ITypeReferenceExpressionCollection parameterTypes) {
			if(sourceLambda == null)
				return null;
			lock(_LambdaActivationCache) {
				List<LambdaExpressionInfo> list;
				var fileSourceRange = new FileSourceRange(sourceLambda.FirstFile as SourceFile, sourceLambda.FirstNameRange);
				if(!_LambdaActivationCache.TryGetValue(fileSourceRange, out list))
					return null;
				if(list == null || list.Count == 0)
					return null;
				return GetActivatedLambdaFromCache(list, resolver, sourceLambda, parameterTypes);
			}
		}
		/// <summary>
		/// Entries are keyed by the expression's first file and name range. A missing file, an
		/// empty file name or an empty name range returns null without a lookup, and a cached null
		/// return type gives the same null as an absent entry.
		/// </summary>
		public IElement GetLambdaReturnType(IElement expression) {
			if(expression == null || expression.FirstFile == null)
				return null;
			var fileName = expression.FirstFile.Name;
			var nameRange = expression.FirstNameRange;
			if(string.IsNullOrEmpty(fileName) || nameRange.IsEmpty)
				return null;
			var fileSourceRange = new FileSourceRange(expression.FirstFile as SourceFile, nameRange);
			IElement result = null;
			// This cache is guarded by locking the table, like the other tables.
			lock(_LambdaReturnTypeCache) {
				if(!_LambdaReturnTypeCache.TryGetValue(fileSourceRange, out result))
					return null;
			}
			return result;
		}
		/// <summary>
		/// Return types that are type parameters are not cached. Only the first return type stored
		/// for a source range is kept, and later calls for that range are ignored. A null return
		/// type is still stored.
		/// </summary>
		public void AddLambdaReturnType(IElement expression, IElement returnType) {
			if(expression == null || expression.FirstFile == null)
				return;
			var returnTypeAsTypeElement = returnType as ITypeElement;
			if(returnTypeAsTypeElement != null && returnTypeAsTypeElement.IsTypeParameter)
				return;
			var fileName = expression.FirstFile.Name;
			var nameRange = expression.FirstNameRange;
			if(string.IsNullOrEmpty(fileName) || nameRange.IsEmpty)
				return;
			var fileSourceRange = new FileSourceRange(expression.FirstFile as SourceFile, nameRange);
			lock(_LambdaReturnTypeCache) {
				if(!_LambdaReturnTypeCache.ContainsKey(fileSourceRange))
					_LambdaReturnTypeCache.Add(fileSourceRange, returnType);
			}
		}
		#endregion
		#region dependency info cache
		/// <summary>
		/// Replaces the whole dictionary for context, and a null context or dictionary is ignored.
		/// </summary>
		public void AddResolvedDependencyMembers(ITypeElement context, Dictionary<string, IDependencyInfo> resolvedMembers) {
			if(_DependencyInfo == null || context == null || resolvedMembers == null)
				return;
			lock(_DependencyInfo)
				_DependencyInfo[context] = resolvedMembers;
		}
		public Dictionary<string, IDependencyInfo> GetResolvedDependencyMembers(ITypeElement context) {
			if(_DependencyInfo == null || context == null)
				return null;
			lock(_DependencyInfo) {
				Dictionary<string, IDependencyInfo> result;
				if(_DependencyInfo.TryGetValue(context, out result))
					return result;
				else
					return null;
			}
		}
		#endregion
		#region cache cleaning
		/// <summary>
		/// Replaces every table with a new empty one rather than emptying the old ones. The lock
		/// taken is on the cache object itself, not on the tables that the other methods lock.
		/// </summary>
		public void Clear() {
			lock(this) {
				_ElementType = DictionaryFactory.CreateAdaptiveHash();
				_SourceType = DictionaryFactory.CreateAdaptiveHash() as AdaptiveHashtable;
				_SourceTypeWithMethodGroups = DictionaryFactory.CreateAdaptiveHash() as AdaptiveHashtable;
				_Modules = DictionaryFactory.CreateAdaptiveHash();
				_ModuleMembers = DictionaryFactory.CreateAdaptiveHash();
				_MethodGroups = DictionaryFactory.CreateAdaptiveHash();
				_MetaData = DictionaryFactory.CreateAdaptiveHash() as AdaptiveHashtable;
				_TypeRef = DictionaryFactory.CreateAdaptiveHash();
				_SiblingHelpers = DictionaryFactory.CreateAdaptiveHash();
				_LambdaActivationCache = DictionaryFactory.CreateAdaptive<FileSourceRange, List<LambdaExpressionInfo>>();
				_LambdaReturnTypeCache = DictionaryFactory.CreateAdaptive<FileSourceRange, IElement>();
				_DependencyInfo = DictionaryFactory.CreateAdaptive<ITypeElement, Dictionary<string, IDependencyInfo>>();
			}
		}
		#endregion
	}
}
