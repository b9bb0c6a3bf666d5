/*
 * Keeps text indexes of options pages keyed by page name, builds them on demand and persists them
 * through a CacheFileSystem. RequestPageIndex returns a cached index while its signature is valid;
 * otherwise it asks the page provider for the page and rebuilds the index. Save writes the list of
 * names to a "General" entry and each index to an entry of its own. Load reads the names back and
 * opens the entries under the same naming, replacing whatever the cache held.
 */
using System;
using DevExpress.CodeRush.Core;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace ValbeTix {
    internal class IndexedOptionsPageCache {
        private Dictionary<string, OptionsPageTextIndex> _Cache;

        public IndexedOptionsPageCache() {
            _Cache = new Dictionary<string, OptionsPageTextIndex>();
        }

        /// <summary>
        /// Entry name for a page's index: the page name, an underscore and the page's position in
        /// the sorted key list. For example, "Editor" at position 2 becomes "Editor_2".
        /// </summary>
        private string AddPageIndex(string pageName, int i) {
            return pageName + "_" + i;
        }

        /// <summary>
        /// Cuts the name at the last occurrence of "_" plus i. A null or empty name, or one without
        /// that suffix, is returned unchanged.
        /// </summary>
        private string RemovePageIndex(string pageName, int i) {
            if (string.IsNullOrEmpty(pageName))
                return pageName;
            int index = pageName.LastIndexOf("_" + i);
            if (index < 0)
                return pageName;
            return pageName.Substring(0, index);
        }

        public void Save(CacheFileSystem cacheFileSystem) {
            if (cacheFileSystem == null)
                return;
            List<string> keys = new List<string>();
            using (MemoryStream mi = new MemoryStream()) {
                using (BinaryWriter bw = new BinaryWriter(mi)) {
                    // The count comes first so Load knows how many strings follow. BinaryWriter
                    // prefixes each string with its length.
                    bw.Write(_Cache.Count);
                    foreach (var kvp in _Cache) {
                        string key = kvp.Key;
                        bw.Write(key);
                        keys.Add(key);
                    }
                    bw.Flush();
                    // Rewinds the stream so the cache file system reads it from the start rather
                    // than from the end of what was just written.
                    mi.Position = 0;
                    cacheFileSystem.Write("General", mi);
                }
            }

            // Sorting gives each page a position that does not depend on dictionary order. Load
            // sorts the same names, so with keys "B" and "A" both sides use the entries "A_0" and
            // "B_1".
            keys.Sort();
            for (int i = 0; i < keys.Count; i++) {
                string pageName = keys[i];
                OptionsPageTextIndex textIndex = _Cache[pageName];
                using (MemoryStream mi = new MemoryStream()) {
                    using (BinaryWriter bw = new BinaryWriter(mi)) {
                        textIndex.Write(bw);
                        bw.Flush();
                        mi.Position = 0;
                        cacheFileSystem.Write(AddPageIndex(pageName, i), mi);
                    }
                }
            }
        }
        public void Load(CacheFileSystem cacheFileSystem) {
            if (cacheFileSystem == null)
                return;
            // Clearing first makes a load fully replace the in-memory cache. If there is no
            // General entry, no names are read and the cache stays empty.
            _Cache.Clear();

            List<string> keys = new List<string>();
            using (Stream stream = cacheFileSystem.Read("General")) {
                if (stream != null) {
                    using (BinaryReader br = new BinaryReader(stream)) {
                        int count = br.ReadInt32();
                        for (int i = 0; i < count; i++) {
                            string pageName = br.ReadString();
                            keys.Add(pageName);
                        }
                    }
                }
            }

            // This must sort exactly as Save does, so that each name gets the same numeric suffix
            // it was written under.
            keys.Sort();
            for (int i = 0; i < keys.Count; i++) {
                string pageName = keys[i];
                using (Stream stream = cacheFileSystem.Read(AddPageIndex(pageName, i))) {
                    using (BinaryReader br = new BinaryReader(stream)) {
                        var textIndex = OptionsPageTextIndex.ReadFrom(pageName, br);
                        _Cache.Add(pageName, textIndex);
                    }
                }
            }
        }

        /// <summary>
        /// A cached index whose signature no longer validates is rebuilt from the provider's page
        /// and overwrites the cache entry. With no provider, null is returned even when a stale
        /// entry exists. If the provider yields no page, the stale entry (or null on a miss) is
        /// returned and the cache is left unchanged.
        /// </summary>
        public OptionsPageTextIndex RequestPageIndex(string pageName, IOptionsPageProvider provider) {
            OptionsPageTextIndex textIndex = null;
            if (_Cache.TryGetValue(pageName, out textIndex)) {
                if (textIndex.HasValidSignature())
                    return textIndex;
            }
            if (provider == null)
                return null;
            OptionsPage page = provider.Get(pageName);
            if (page != null) {
                textIndex = OptionsPageTextIndex.CalcIndex(page, pageName);
                _Cache[pageName] = textIndex;
            }
            return textIndex;
        }
    }
}
