/*
 * Maps path strings to opened metadata scopes. Add throws on a duplicate path and the indexer
 * throws on a missing one, so Contains is the guard for both.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.Decompiler {
    public class DecompilerCache {
        Dictionary<string, IMetaDataScope> _Cache;
        public DecompilerCache() {
            this._Cache = new Dictionary<string, IMetaDataScope>();
        }
        public void Add(string path, IMetaDataScope scope) {
            this._Cache.Add(path, scope);
        }
        public bool Contains(string path) {
            return this._Cache.ContainsKey(path);
        }
        public void Clear() {
            // Closes every non-null scope before the map is emptied, then forces a garbage
            // collection.
            foreach(string key in this._Cache.Keys) {
                IMetaDataScope scope = this._Cache[key];
                if(scope != null) {
                    scope.Close(true);
                    scope = null;
                }
            }
            this._Cache.Clear();
            GC.Collect();
        }
        public IMetaDataScope this[string path] {
            get {
                return this._Cache[path];
            }
        }
    }
}
