/*
 * Keeps a process-wide, reference-counted cache of dependency infos, keyed first by type info and
 * then by dependency name, plus a shared string store for interning. InitCaching and StopCaching
 * must be paired: the first call creates the static storage, and the matching last StopCaching
 * clears and drops it. Between them, instances carry the type and dependency name to look up,
 * store all infos for a type at once through PutInfosToCache, and intern strings. Outside such a
 * window every lookup returns null and Intern returns its input unchanged.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.Decompiler {
    class DependencyCache : Dictionary<string, IDependencyInfo> {
        public DependencyCache()
            : base() {
        }
    }
    class ExtractDependencyArgs {
        public static void InitCaching() {
            // For example, two InitCaching calls leave the counter at 2; one StopCaching drops it
            // to 1 and keeps the caches, and the second reaches 0 and clears them.
            if(_InitCachingCounter == 0) {
                _GlobalDependencyCache = new Dictionary<ITypeInfo, DependencyCache>();
                _Strings = new StringStorage();
            }
            _InitCachingCounter++;
        }
        public static void StopCaching() {
            // The guard stops an extra StopCaching from pushing the counter below zero.
            if(_InitCachingCounter > 0)
                _InitCachingCounter--;
            if(_InitCachingCounter == 0) {
                if(_GlobalDependencyCache != null) {
                    _GlobalDependencyCache.Clear();
                    _GlobalDependencyCache = null;
                }
                if(_Strings != null) {
                    _Strings.ClearStrings();
                    _Strings = null;
                }
            }
        }
        public static bool HasGlobalCache {
            get {
                return _GlobalDependencyCache != null;
            }
        }
        public ITypeInfo TypeInfo;
        public string DependencyName;
        public Method CtorElement;
        public DeclarationCache DeclarationCache;
        internal object GetDeclaration(IElement element) {
            LanguageElement languageElement = element as LanguageElement;
            // Both a declaration cache and a LanguageElement are required; otherwise the result is
            // null.
            if(this.DeclarationCache == null || languageElement == null)
                return null;
            return this.DeclarationCache.GetDeclaration(languageElement);
        }
        public DependencyCache GetDependencyCache() {
            if(_GlobalDependencyCache == null)
                return null;
            DependencyCache result;
            if(_GlobalDependencyCache.TryGetValue(this.TypeInfo, out result))
                return result;
            return null;
        }
        public IDependencyInfo GetCachedDependencyInfo() {
            DependencyCache ignore;
            return GetCachedDependencyInfo(out ignore);
        }
        public IDependencyInfo GetCachedDependencyInfo(out DependencyCache dependencyCache) {
            dependencyCache = GetDependencyCache();
            if(dependencyCache == null)
                return null;
            IDependencyInfo result;
            if(dependencyCache != null && dependencyCache.TryGetValue(this.DependencyName, out result))
                return result;
            return null;
        }
        public void PutInfosToCache(IEnumerable<IDependencyInfo> infos) {
            if(_GlobalDependencyCache == null || infos == null)
                return;
            DependencyCache cache = new DependencyCache();
            // Dictionary.Add throws if this TypeInfo already has a cache, so each type can be
            // stored only once.
            _GlobalDependencyCache.Add(this.TypeInfo, cache);
            foreach(IDependencyInfo info in infos) {
                IDependencyInfo cached;
                // The same instance listed twice is skipped; a different info under an existing
                // name throws.
                if(cache.TryGetValue(info.Name, out cached)) {
                    if(cached != info)
                        throw new InvalidOperationException(string.Format("{0} : Dependency info already cached...", info.Name));
                    continue;
                }
                cache.Add(info.Name, info);
            }
        }
        static int _InitCachingCounter;

        static Dictionary<ITypeInfo, DependencyCache> _GlobalDependencyCache;
        static StringStorage _Strings;
        public string Intern(string str) {
            if(_Strings != null)
                str = _Strings.InternString(str);
            return str;
        }
    }
}
