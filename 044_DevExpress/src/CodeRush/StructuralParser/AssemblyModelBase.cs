/*
 * Keeps an in-memory model of a referenced assembly: its root elements, a hash from full name to
 * type or namespace element built from them, and caches for extension methods and name lookups.
 * Subclasses load the data through Load and LoadIfNeeded and build elements through the abstract
 * BuildNewElement. BuildRootElementsHash walks the tree and registers metadata types with a
 * TypeMembersManager so their members load on demand. Lookups run FindElementByFullName, then
 * FindInCache, then RootElementsHash. Most entry points stamp the access time, ReleaseUnusedData
 * clears an idle model and marks it released, and the next UpdateAccessInfo calls LoadIfNeeded.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Common;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
using System.ComponentModel;
using DevExpress.CodeRush.Common.Collections;
namespace DevExpress.CodeRush.StructuralParser
{
	public abstract class AssemblyModelBase : SourceFile, IAssemblyModel, IRemovableDataHolder, IAccessTimeInfoCollector
	{
		/// <summary>
		/// Guards FindInCache, which changes the non-thread-safe _SearchCache, and is kept apart
		/// from lock(this), which hash building, Clear and RootElements use.
		/// </summary>
		object _NullElementsLock = new object();
		AssemblyReference _Assembly;

        /// <summary>
        /// Maps an element's FullName to the first type or namespace element added under that name.
        /// </summary>
        HybridObjectStorage _RootElementsHash;
		IElementCollection _RootElements;
        ExtensionMethodsCache _ExtensionsCache;
		protected abstract string GetCachePath();
		/// <summary>
		/// Left at ScopeOptions.Default, LoadCache calls the parameterless LoadIfNeeded; any other
		/// value is passed to the overload that takes options.
		/// </summary>
		ScopeOptions _OptionsForCacheLoad;
		MetaDataCacheManager _CacheManager;
		TypeMembersManager _MembersManager;
        Dictionary<string, IElement> _SearchCache;
        /// <summary>
        /// Static, so the setting is shared by every model; while it is false each FindInCache call
        /// empties the instance cache, so nothing stored earlier is served.
        /// </summary>
        public static bool UseSearchCache = false;
        /// <summary>
        /// UTC ticks of the latest access, compared in CanReleaseData.
        /// </summary>
        long _LastAccessTime;

		public AssemblyModelBase(AssemblyReference assembly)
			: base()
		{
			_Assembly = assembly;
			_RootElementsHash = new HybridObjectStorage();
			_ExtensionsCache = new ExtensionMethodsCache();
            _SearchCache = new Dictionary<string, IElement>();
		}

        /// <summary>
        /// Reparents only non-null children that implement IElementModifier and whose Parent is not
        /// already this model.
        /// </summary>
        protected void AddElementsToNodes(IElementCollection rootElements)
        {
            if(rootElements == null)
                return;
            for( int i= 0; i < rootElements.Count; i++ )
            {
                IElement child = rootElements[i];
                if( child != null && child.Parent != this && child is IElementModifier)
                    (child as IElementModifier).SetParent(this );
            }
        }

        /// <summary>
        /// The first element stored under a name keeps the slot: adding a second element with
        /// FullName "A.B" leaves the hash unchanged. Elements that are neither types nor namespaces
        /// are ignored.
        /// </summary>
        protected void AddElementToRootHash(IElement element)
        {
			lock(this)
			{
				if(element == null)
					return;
				if(!ElementFilters.IsTypeOrNamespace(element))
					return;

				string name = element.FullName;
				object foundObject = RootElementsHash[name];
				if(foundObject != null)
					return;
				RootElementsHash.Add(name, element);
			}
        }

        IElement TryFindCaseInsensitive(string fullName)
        {
			object foundObject = RootElementsHash.Get(fullName, true);
			IElement element = foundObject as IElement;
			return element;
        }

        IElement TryFindCaseSensitive(string fullName)
        {
			object foundObject = RootElementsHash.Get(fullName, false);
			IElement element = foundObject as IElement;
			return element;
        }

        /// <summary>
        /// The memo key is fullName alone, and misses are stored as null, so a later call with the
        /// same string but the other caseSensitive value gets the stored result. Callers hold
        /// _NullElementsLock, which keeps TryGetValue and Add from racing and so prevents a
        /// duplicate-key Add.
        /// </summary>
        protected IElement FindInCache(string fullName, bool caseSensitive)
        {
            if (!UseSearchCache)
                _SearchCache.Clear();
            if (UseSearchCache)
            {
                IElement ret = null;
                if (_SearchCache.TryGetValue(fullName, out ret))
                    return ret;
            }

            IElement element = null;
            if (caseSensitive)
                element = TryFindCaseSensitive(fullName);
            else
                element = TryFindCaseInsensitive(fullName);

            if (UseSearchCache)
                _SearchCache.Add(fullName, element);
            return element;
        }

        void CollectElements(IEnumerable elements, bool useRecursion)
        {
            if(elements == null)
                return;
            foreach(object obj in elements)
            {
                IElement element = obj as IElement;
                CollectElement(element, useRecursion);
            }
        }

        /// <summary>
        /// Descent stops at any element that is not a type or namespace, so its children are never
        /// visited. A metadata type keeps LoadMembersOnDemand true while its children are walked
        /// and is reset to false afterwards, but only when useRecursion is true; otherwise the
        /// method returns first and the flag stays true.
        /// </summary>
        private void CollectElement(IElement element, bool useRecursion)
        {
            if(element == null)
                return;
            if(!ElementFilters.IsTypeOrNamespace(element))
                return;
            LiteMetaDataTypeElement metaTypeElement = element as LiteMetaDataTypeElement;
			if (metaTypeElement != null)
			{
				metaTypeElement.LoadMembersOnDemand = true;

				MembersManager.Add(metaTypeElement, MembersAccessPriority.StartPriority());
				metaTypeElement.RegisterManager(MembersManager);
			}
			AddElementToRootHash(element);
			if(!useRecursion)
                return;
            CollectElements(element.AllChildren, useRecursion);
			if (metaTypeElement != null)
				metaTypeElement.LoadMembersOnDemand = false;
        }

        /// <summary>
        /// Reads RootElements as currently filled, so a subclass must populate it before calling
        /// this for the hash to hold anything.
        /// </summary>
        protected void BuildRootElementsHash()
        {
            foreach(IElement element in RootElements)
            {
                CollectElement(element, true);
            }
		}

		protected IElementCollection FindExtensionMethods(IElement element, string name, bool isCaseSensitive)
		{
			return FindExtensionMethods(new SourceTreeResolver(), element, name, isCaseSensitive);
		}

		/// <summary>
		/// Namespaces and types use separate ExtensionMethodsCache overloads; any other element, or
		/// null, yields null.
		/// </summary>
		protected IElementCollection FindExtensionMethods(ISourceTreeResolver resolver, IElement element, string name, bool isCaseSensitive)
        {
			if (element == null)
				return null;
			INamespaceElement namespaceElement = element as INamespaceElement;
			if (namespaceElement != null)
				return _ExtensionsCache.Get(resolver, namespaceElement, name, isCaseSensitive);
			ITypeElement typeElement = element as ITypeElement;
			if (typeElement != null)
				return _ExtensionsCache.Get(resolver, typeElement, name, isCaseSensitive);
			return null;
        }

        /// <summary>
        /// With cache true the new element goes into the shared RootElements, whose entries are
        /// then parented to this model. Otherwise it is built into a throwaway collection, so
        /// nothing is kept.
        /// </summary>
        protected virtual IElement BuildNewElement(string fullName, bool cache, bool caseSensitive)
        {
            if(fullName == null)
                return null;
            IElement findElement = null;
            if(cache)
            {
                findElement = BuildNewElement(RootElements, fullName, caseSensitive);
                AddElementsToNodes(RootElements);
            }
            else
            {
                IElementCollection rootElements = new IElementCollection();
                findElement = BuildNewElement(rootElements, fullName, caseSensitive);
                if(findElement == null)
                    return null;
            }
            return findElement;
        }

		/// <summary>
		/// A profiling task is opened only when parsing is profiled, and the finally block ends it
		/// even if loading throws.
		/// </summary>
		public override void LoadCache()
		{
			IProfilingTask task = null;
			IProfilingService service = ParserServices.ProfilingService;
			if (service.NeedProfileParsing)
				task = service.StartTask(string.Format("Loading assembly {0}", Assembly.Name));
			try
			{
				if (_OptionsForCacheLoad == ScopeOptions.Default)
					LoadIfNeeded();
				else
					LoadIfNeeded(_OptionsForCacheLoad);
			}
			finally
			{
				if (task != null)
					service.EndTask(task);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void SetScopeOptions(ScopeOptions options)
		{
			_OptionsForCacheLoad = options;
		}

		#region IFrameworkModel Members

		/// <summary>
		/// Only elements with no Project are completed. With full set, Children are completed
		/// depth-first through the same method. The base CompleteElementIfNeeded only stamps the
		/// access time.
		/// </summary>
		public virtual void CompleteElement(IElement element, bool full)
		{
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			if (element == null)
				return;
			if (element.Project != null)
				return;
			CompleteElementIfNeeded(element);
			if (full)
			{
				IElementCollection collector = element.Children;
				if (collector == null)
					return;
				int count = collector.Count;
				for (int i = 0; i < count; i++)
				{
					IElement child = collector[i];
					CompleteElement(child, true);
				}
			}
		}

		public virtual void CompleteElementIfNeeded(IElement element, string fullName)
		{
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
		}

		public virtual void CompleteElementIfNeeded(IElement element)
		{
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
		}

		/// <summary>
		/// Defaults cache to true.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			return FindElementByFullName(fullName, true, caseSensitive);
		}

		/// <summary>
		/// Defaults complete to true.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
		{
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			return FindElementByFullName(fullName, cache, caseSensitive, true);
		}

        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
        {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			if (fullName == null || fullName.Length == 0)
                return null;
            // Lookups fail on an unloaded model rather than loading it. A released model is
            // reloaded by UpdateAccessInfo above; a reload running on another thread holds the
            // model's lock, so it is waited for before the check is made again.
            if (!IsLoaded)
                lock (this)
                    if (!IsLoaded)
                        return null;
            // Normalizes the name with ReplaceAccessOperators before it is used as a hash key.
            fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
            lock (_NullElementsLock)
            {
                IElement findElement = null;
                findElement = FindInCache(fullName, caseSensitive);
                return findElement;
            }
        }

		public IElementCollection FindExtensionMethods(string fullName, string name, bool isCaseSensitive)
		{
			ISourceTreeResolver resolver = new SourceTreeResolver();
			return FindExtensionMethods(resolver, fullName, name, isCaseSensitive);
		}

		/// <summary>
		/// A null fullName gathers results from every root element except namespaces. It yields
		/// null when there are no root elements and an empty collection when none match. Otherwise
		/// the name is resolved first, and an unknown name yields null.
		/// </summary>
		public IElementCollection FindExtensionMethods(ISourceTreeResolver resolver, string fullName, string name, bool isCaseSensitive)
		{
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			if (fullName == null)
			{
				if(RootElements == null || RootElements.Count == 0)
					return null;
				IElementCollection allMethods = new IElementCollection();
				foreach (IElement child in RootElements)
				{
					if (child is INamespaceElement)
						continue;
					IElementCollection methods = FindExtensionMethods(resolver, child, name, isCaseSensitive);
					if (methods != null && methods.Count > 0)
						allMethods.AddRange(methods);
				}
				return allMethods;
			}
			IElement element = FindElementByFullName(fullName, isCaseSensitive);
			if (element == null)
				return null;
			return FindExtensionMethods(resolver, element, name, isCaseSensitive);
		}

		#endregion

		/// <summary>
		/// Members are removed from the manager before the hash is emptied, because
		/// RemoveTypesFromMemberManager enumerates the hash. _RootElements becomes null, and the
		/// RootElements getter recreates it empty.
		/// </summary>
		public virtual void Clear()
        {
			lock (this)
			{
				RemoveTypesFromMemberManager();

				if (_RootElements != null)
				{
					_RootElements.Clear();
					_RootElements = null;
				}
				_RootElementsHash.Clear();
				_ExtensionsCache.Clear();
				_SearchCache.Clear();
			}
		}

		/// <summary>
		/// Reading the field rather than RootElementsHash avoids UpdateAccessInfo, which calls
		/// LoadIfNeeded on a released model.
		/// </summary>
		void RemoveTypesFromMemberManager()
		{
			if (_RootElementsHash == null)
				return;
			var manager = MembersManager;
			var elements = _RootElementsHash.GetValues();
			foreach (object obj in elements)
			{
				ICachedMemberType type = obj as ICachedMemberType;
				if (type != null)
					manager.RemoveType(type);
			}
		}

		#region Properties

		HybridObjectStorage RootElementsHash
		{
			get
			{
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return _RootElementsHash;
			}
		}

		/// <summary>
		/// Created lazily from the subclass's GetCachePath; the first MembersManager access also
		/// creates it, since the members manager is built on it.
		/// </summary>
		internal MetaDataCacheManager CacheManager
		{
			get
			{
				if (_CacheManager == null)
					_CacheManager = new MetaDataCacheManager(GetCachePath());
				return _CacheManager;
			}
		}

		internal TypeMembersManager MembersManager
		{
			get
			{
				if (_MembersManager == null)
					_MembersManager = new TypeMembersManager(CacheManager);
				return _MembersManager;
			}
		}

		public AssemblyReference Assembly
		{
			get
			{
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return _Assembly;
			}
		}

		IAssemblyReference IAssemblyModel.Assembly
		{
			get { return Assembly; }
		}

		/// <summary>
		/// Never returns null, and the lock makes concurrent first callers share a single
		/// collection.
		/// </summary>
		public IElementCollection RootElements
		{
			get
			{
				lock (this)
				{
					UpdateAccessInfo(DateTime.UtcNow.Ticks);
					if (_RootElements == null)
						_RootElements = new IElementCollection();
					return _RootElements;
				}
			}
		}

		public override string[] FriendAssemblyNames
		{
			get
			{
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return null;
			}
		}

		public virtual XmlNamespaces XmlNamespaces
		{
			get
			{
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return null;
			}
		}

		public virtual XmlPrefixes XmlPrefixes
		{
			get
			{
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return null;
			}
		}
		#endregion

		protected abstract bool CompleteElement(IElement element, string fullName);
		protected abstract IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive);
		public abstract void LoadIfNeeded();
		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract void LoadIfNeeded(ScopeOptions options);
		public abstract void Load();
		protected abstract bool IsLoaded { get; set; }
		protected internal abstract bool IsReleased { get; set; }

		#region IRemovableDataHolder Members

		/// <summary>
		/// Releases cached metadata only when the cache manager agrees that it has been idle long
		/// enough at the current time.
		/// </summary>
		public void RemoveUnusedData()
		{
			if (_CacheManager == null)
				return;			
			if (_CacheManager.CanReleaseData(DateTime.UtcNow.Ticks, null))
				_CacheManager.ReleaseUnusedData(null);
		}

		#endregion

		#region IAccessTimeInfoCollector Members

		/// <summary>
		/// The timestamp is set before any reload, so a model reloaded here does not look idle.
		/// </summary>
		public void UpdateAccessInfo(long time)
		{
			_LastAccessTime = time;
			if (IsReleased)
				LoadIfNeeded();
			
		}

		/// <summary>
		/// Released or unloaded models report false. Math.Abs counts a time earlier than the last
		/// access by its distance. With the last access at 1000, a time of 5000 and an interval of
		/// 3000, the gap of 4000 returns true.
		/// </summary>
		public bool CanReleaseData(long time, object data)
		{
			if (IsReleased || !IsLoaded)
				return false;
			long duration = Math.Abs(time - _LastAccessTime);
			return duration >= AccessTimeInfoHelper.ReleaseInterval;
		}

		/// <summary>
		/// The finally block sets the flags even if Clear throws, so the model still reports
		/// released and the next UpdateAccessInfo calls LoadIfNeeded.
		/// </summary>
		public void ReleaseUnusedData(object data)
		{
			if (IsReleased)
				return;
			try
			{
				Clear();
			}
			finally
			{
				IsLoaded = false;
				IsReleased = true;
			}
		}

		#endregion
	}
}
