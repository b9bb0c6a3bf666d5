/*
 * Resolves assembly names and references to loaded metadata scopes, caching each scope by assembly
 * full name so repeat requests skip the disk. A lookup checks the cache first, then searches the
 * file system through Resolver, then asks an optional registered selector. It then loads the file
 * through ScopeManager with this instance as the resolver, caches the scope and raises
 * AssemblyResolved. Reference-based resolution also raises BeforeLoadingScope and
 * AfterLoadingScope around the load, sharing one argument object. Callers reach the shared
 * instance through Instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DevExpress.ZenmeRix.AssemblyResolver;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.Decompiler {
    public class AssemblyResolver : IAssemblyResolver {
        /// <summary>
        /// Backing field for the lazily created shared instance; the constructor is private, so
        /// Instance is the only way to obtain one.
        /// </summary>
        static AssemblyResolver _Instance;

        /// <summary>
        /// Keys are the FullName of each scope's own assembly, set in AddScope, so a lookup only
        /// hits when the caller's string matches that name exactly.
        /// </summary>
        Dictionary<string, IMetaDataScope> _ScopesCache;
        bool _ResolveReferenceAssembly;
        IAssemblyFileSelector _Selector;

        /// <summary>
        /// Used for reference-based loads and for the one-argument LoadScopeFromFile.
        /// </summary>
        const ScopeOptions DefaultLoadOptions = (ScopeOptions)1710;

        private AssemblyResolver() {
            _ScopesCache = new Dictionary<string, IMetaDataScope>();
        }

        public event BeforeLoadingScopeEventHandler BeforeLoadingScope;
        public event AfterLoadingScopeEventHandler AfterLoadingScope;
        public event AssemblyResolvedEventHandler AssemblyResolved;

        /// <summary>
        /// Returns null both for an unknown name and for an entry whose scope is null, so callers
        /// cannot tell the two apart.
        /// </summary>
        IAssemblyInfo GetFromCache(string fullName) {
            if (!_ScopesCache.ContainsKey(fullName))
                return null;
            var cachedScope = _ScopesCache[fullName];
            if (cachedScope == null)
                return null;
            return cachedScope.Assembly;
        }

        string GetName(string fullName) {
            return new AssemblyName(fullName).Name;
        }

        /// <summary>
        /// Yields the folder holding the item's scope file, or null when info is not a scope item
        /// or has no scope.
        /// </summary>
        string GetScopeLocation(IMetaDataInfo info) {
            var metaInfo = info as IMetaDataScopeItem;
            if (metaInfo == null)
                return null;
            var scope = metaInfo.Scope;
            if (scope == null)
                return null;
            return Path.GetDirectoryName(scope.Location);
        }

        #region IAssemblyResolver members

        public IAssemblyInfo ResolvePartial(string partialName, IResolvingContext context) {
            return ResolvePartial(partialName, context, ScopeOptions.Partial);
        }
        public IAssemblyInfo ResolvePartial(string partialName, IResolvingContext context, DevExpress.ZenmeRix.MetaData.ScopeOptions options) {

            // Partial is always ORed in, so callers cannot clear it; unlike Resolve, the resulting
            // scope is not added to the cache.
            var scope = ScopeManager.FromPartialName(partialName, context, options | ScopeOptions.Partial);
            if (scope == null)
                return null;
            if (AssemblyResolved != null)
                AssemblyResolved(new AssemblyResolvedEventArgs(scope));
            return scope.Assembly;
        }
        public IAssemblyInfo Resolve(string fullName, IResolvingContext context) {
            return Resolve(fullName, context, ScopeOptions.Partial);
        }
        public IAssemblyInfo Resolve(string fullName, IResolvingContext context, DevExpress.ZenmeRix.MetaData.ScopeOptions options) {
            
            // The cache is checked by exact full name before any disk access.
            var cachedAssemblyScope = GetFromCache(fullName);
            if (cachedAssemblyScope != null)
                return cachedAssemblyScope;

            var path = Resolver.FindAssemblyViaFileSystem(fullName, context);
            // Nothing was found on disk and the cached value is null here, so null is returned;
            // this overload does not fall back to the registered selector.
            if (string.IsNullOrEmpty(path))
                return cachedAssemblyScope;

            var scope = ScopeManager.FromFile(path, options | ScopeOptions.Partial, this);
            if (scope == null)
                return null;
            AddScope(scope);
            if (AssemblyResolved != null)
                AssemblyResolved(new AssemblyResolvedEventArgs(scope));
            return scope.Assembly;
        }
        public IAssemblyInfo Resolve(IAssemblyReferenceInfo reference, ScopeOptions options) {
            if (reference == null)
                return null;

            var fullName = reference.FullName;

            var cachedAssemblyScope = GetFromCache(fullName);
            if (cachedAssemblyScope != null)
                return cachedAssemblyScope;

            // Unlike the name-based overload, this path lookup can fall back to the registered
            // selector.
            var path = ResolveAssemblyPath(reference);
            if (string.IsNullOrEmpty(path))
                return null;

            // The same args object goes to BeforeLoadingScope and AfterLoadingScope, and its
            // InteropObject is copied into AssemblyResolved, so handlers can pass state across one
            // load.
            var scopeArgs = new LoadingResolvedScopeEventArgs() { Path = path };
            // Because of the finally block, AfterLoadingScope fires even when loading returns null
            // or throws, but not when the earlier path lookup fails.
            try {
                if (BeforeLoadingScope != null)
                    BeforeLoadingScope(scopeArgs);

                var scope = ScopeManager.FromFile(path, DefaultLoadOptions, this);
                if (scope == null)
                    return null;
                AddScope(scope);

                if (AssemblyResolved != null)
                    AssemblyResolved(new AssemblyResolvedEventArgs(scope) { InteropObject = scopeArgs.InteropObject });

                return scope.Assembly;
            }
            finally {
                if (AfterLoadingScope != null)
                    AfterLoadingScope(scopeArgs);
            }
        }
        public IAssemblyInfo ResolvePartial(IAssemblyReferenceInfo reference, ScopeOptions options) {
            return Resolve(reference, options);
        }
        #endregion

        public string ResolveAssemblyPath(IAssemblyReferenceInfo assemblyReference) {
            if (assemblyReference == null)
                return null;
            // Builds a resolving context from the reference itself for the search.
            return ResolveAssemblyPath(assemblyReference.FullName, new DevExpress.ZenmeRix.MetaData.ResolvingContext(assemblyReference));
        }

        public string ResolveAssemblyPath(string fullName, IResolvingContext context) {
            // The file-system search runs first and the selector, given the context's initial
            // folder, only runs when it finds nothing; string.Empty means neither produced a path.
            var path = Resolver.FindAssemblyViaFileSystem(fullName, context);
            if (!string.IsNullOrEmpty(path))
                return path;
            if (_Selector != null)
                return _Selector.SelectAssembly(fullName, context == null ? null : context.InitialFolder);
            return string.Empty;
        }

        public bool AssemblyIsLoaded(string fullName) {
            return _ScopesCache.ContainsKey(fullName);
        }

        public void CloseScope(string fullName) {
            if (!_ScopesCache.ContainsKey(fullName))
                return;
            var scope = _ScopesCache[fullName];
            if (scope != null) {
                // The scope is closed before its entry is removed, so a later Resolve reloads from
                // disk.
                scope.Close(true);
                scope = null;
            }
            _ScopesCache.Remove(fullName);
        }
        public void AddScope(IMetaDataScope scope) {
            if (scope == null)
                return;
            var assembly = scope.Assembly;
            if (assembly == null)
                return;
            var fullName = assembly.FullName;
            if (string.IsNullOrEmpty(fullName))
                return;
            // An existing entry is replaced without closing the scope it held.
            if (_ScopesCache.ContainsKey(fullName))
                _ScopesCache[fullName] = scope;
            else
                _ScopesCache.Add(fullName, scope);
        }
        public string GetLoadedAssemblyPath(string assemblyFullName) {
            IMetaDataScope scope;
            if (!_ScopesCache.TryGetValue(assemblyFullName, out scope))
                return null;
            if (scope == null)
                return null;
            return scope.Location;
        }
        public IMetaDataScope LoadScopeFromFile(string path) {
            return LoadScopeFromFile(path, DefaultLoadOptions);
        }
        public IMetaDataScope LoadScopeFromFile(string path, ScopeOptions loadOptions) {
            var scope = ScopeManager.FromFile(path, loadOptions, this);
            if (scope == null)
                return scope;

            var assembly = scope.Assembly;
            // When enabled and the loaded assembly carries ReferenceAssemblyAttribute, the scope
            // is replaced by the GAC copy with the same full name; the first scope is neither
            // closed nor cached.
            if (ResolveReferenceAssembly && ((IAttributeSupporter)assembly).IsDefined("System.Runtime.CompilerServices.ReferenceAssemblyAttribute", false)) {
                scope = ScopeManager.FromFile(Resolver.FindAssemblyInGac(assembly.FullName), loadOptions, this);
            }
            return scope;
        }
        public void RegisterAssemblyFileSelector(IAssemblyFileSelector assemblyFileSelector) {
            // Only one selector is kept; registering again overwrites the previous one.
            _Selector = assemblyFileSelector;
        }
        public void UnregisterAssemblyFileSelector() {
            _Selector = null;
        }

        public bool ResolveReferenceAssembly {
            get { return _ResolveReferenceAssembly; }
            set { _ResolveReferenceAssembly = value; }
        }
        
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static AssemblyResolver Instance {
            get {
                if (_Instance == null)
                    _Instance = new AssemblyResolver();
                return _Instance;
            }
        }
    }
}
