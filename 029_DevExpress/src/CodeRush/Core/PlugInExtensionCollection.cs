/*
 * Holds the PlugInExtension items of one category, rejecting null and already present items on
 * insert, pointing each item's ParentCollection at the collection that holds it and counting how
 * many items are still proxies. Find by name swaps matching proxies for their real extensions,
 * drops those whose load was requested but produced nothing, and caches the matching
 * sub-collection per name. Add and Remove keep that cache in step. ConvertProxiesToReferences
 * resolves every remaining proxy in one pass between BeginLoad and EndLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    #region PlugInExtensionCollection
    public class PlugInExtensionCollection : CollectionBase
    {
        private string _Category;
        /// <summary>
        /// Number of held items whose IsProxy is true, kept current by the insert, set and remove
        /// hooks so ConvertProxiesToReferences can return at once when it is zero.
        /// </summary>
        private int _ProxiesToConvert;
        /// <summary>
        /// Maps an extension name to the sub-collection Find built for it; a null value marks the
        /// entry as stale, so the next Find rebuilds it.
        /// </summary>
        private Dictionary<string, PlugInExtensionCollection> extensionCache = new Dictionary<string, PlugInExtensionCollection>();
        #region Constructor
        public PlugInExtensionCollection(string category) : base()
        {
            if (category == null)
                throw new ArgumentNullException("category");
            _Category = category;
        }
        #endregion
        #region CollectionBase overrides
        #region OnInsert
        protected override void OnInsert(int index, object value)
        {
            // Only inserts are checked here; replacing an item through the list goes to
            // OnSetComplete without a duplicate check.
            if (List.Contains(value))
                throw new ArgumentException("Attempted to add the same PlugInExtension to a " + "PlugInExtensionCollection twice.");
        }
        #endregion
        #region OnInsertComplete
        protected override void OnInsertComplete(int index, object value)
        {
            PlugInExtension PlugIn = (PlugInExtension)value;
            PlugIn.ParentCollection = this;
            if (PlugIn.IsProxy())
                _ProxiesToConvert++;
        }
        #endregion
        #region OnSetComplete
        /// <summary>
        /// Replacing an item moves the proxy count both ways: swapping a proxy for its real
        /// extension in Find lowers it by one.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue,
          object newValue)
        {
            PlugInExtension OldPlugIn = (PlugInExtension)oldValue;
            PlugInExtension NewPlugIn = (PlugInExtension)newValue;
            OldPlugIn.ParentCollection = null;
            if (OldPlugIn.IsProxy())
                _ProxiesToConvert--;
            NewPlugIn.ParentCollection = this;
            if (NewPlugIn.IsProxy())
                _ProxiesToConvert++;
        }
        #endregion
        #region OnRemoveComplete
        protected override void OnRemoveComplete(int index, object value)
        {
            PlugInExtension PlugIn = (PlugInExtension)value;
            PlugIn.ParentCollection = null;
            if (PlugIn.IsProxy())
                _ProxiesToConvert--;
        }
        #endregion
        #region OnValidate
        protected override void OnValidate(object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
        }
        #endregion
        #endregion //  CollectionBase overrides
        #region Properties
        internal string Category
        {
            get { return _Category; }
        }
        #endregion
        #region Methods
        public void Add(PlugInExtension value)
        {
            AddInternal(value);
            RefreshCache(value);
        }
        /// <summary>
        /// Goes through List, so OnValidate, OnInsert and OnInsertComplete run: null or duplicate
        /// items throw, and the item's ParentCollection becomes this collection, even when this is
        /// a result collection built by Find or ByLanguage.
        /// </summary>
        public void AddInternal(PlugInExtension value)
        {
            List.Add(value);
        }
        /// <summary>
        /// Only names already cached are touched: a new proxy marks the entry stale, and a real
        /// extension is appended unless it is already there.
        /// </summary>
        private void RefreshCache(PlugInExtension value)
        {
            if (extensionCache == null || value == null)
                return;
            string name = value.Name;
            if (string.IsNullOrEmpty(name))
                return;
            lock (extensionCache)
                if (extensionCache.ContainsKey(name))
                {
                    if (value.IsProxy())
                        extensionCache[name] = null;
                    else
                    {
                        PlugInExtensionCollection coll = extensionCache[name];
                        if (coll == null)
                            coll = new PlugInExtensionCollection(name);
                        if (!coll.Contains(value))
                            coll.AddInternal(value);
                    }
                }
        }
        internal bool Contains(string name)
        {
            foreach (PlugInExtension ext in this)
            {
                // Compares the _Name field directly, the same way FindFirst and Find do.
                if (ext._Name == name)
                    return true;
            }
            return false;
        }
        public bool Contains(PlugInExtension value)
        {
            return List.Contains(value);
        }
        public void CopyTo(PlugInExtension[] array, int index)
        {
            List.CopyTo(array, index);
        }
        public void CopyTo(PlugInExtension[] array)
        {
            List.CopyTo(array, 0);
        }
        public int IndexOf(PlugInExtension value)
        {
            return List.IndexOf(value);
        }
        public void Insert(int index, PlugInExtension value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// Removes the first item with the same name, which need not be value itself, and drops the
        /// whole cache entry for that name; nothing happens when no name matches.
        /// </summary>
        public void Remove(PlugInExtension value)
        {
            PlugInExtension ext = FindFirst(value.Name);
            if (ext != null)
            {
                List.Remove(ext);
                if (extensionCache != null)
                    lock (extensionCache)
                        extensionCache.Remove(value.Name);
            }
        }
        public PlugInExtension[] ToArray()
        {
            PlugInExtension[] arr = new PlugInExtension[Count];
            CopyTo(arr);
            return arr;
        }
        #region Private Helpers
        /// <summary>
        /// Results with no items are never cached, so a name with no match is scanned again on
        /// every Find.
        /// </summary>
        private void AddToCache(string name, PlugInExtensionCollection coll)
        {
            if (string.IsNullOrEmpty(name) || coll == null || coll.Count == 0)
                return;
            if (extensionCache == null)
                extensionCache = new Dictionary<string, PlugInExtensionCollection>();
            PlugInExtensionCollection c = null;
            lock (extensionCache)
            {
                if (extensionCache.ContainsKey(name))
                    c = extensionCache[name];
                if (c == null)
                {
                    c = new PlugInExtensionCollection(name);
                    extensionCache[name] = c;
                }
            }
            for (int i = 0; i < coll.Count; i++)
            {
                PlugInExtension pe = coll[i];
                if (pe != null)
                    c.AddInternal(pe);
            }
        }

        /// <summary>
        /// A stale entry stored as null comes back as null here, which makes Find rebuild it.
        /// </summary>
        private PlugInExtensionCollection GetFormPluginExtensionsFromCache(string name)
        {
            if (string.IsNullOrEmpty(name) || extensionCache == null)
                return null;
            PlugInExtensionCollection c;
            lock (extensionCache)
                extensionCache.TryGetValue(name, out c);
            return c;
        }
        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PlugInExtensionCollection Find(string name)
        {
            PlugInExtensionCollection result = GetFormPluginExtensionsFromCache(name);
            if (result != null)
                return result;

            result = new PlugInExtensionCollection(name);
            // Walking from the end keeps RemoveAt from shifting items not yet visited, and it also
            // fills the result in reverse list order: items A0, B, A1 searched for A give A1, A0.
            for (int i = Count - 1; i >= 0; i--)
            {
                PlugInExtension ext = this[i];
                if (ext._Name == name)
                {
                    if (ext.IsProxy())
					{
						bool WasLoadRequested;
                        PlugInExtension real = ext.GetRealExtension(out WasLoadRequested);
                        if (real == null)
                        {
                            // A proxy whose load was requested but yielded no real extension is
                            // removed for good; one never asked to load stays in place and is only
                            // left out of this result.
                            if (WasLoadRequested)
                                RemoveAt(i);
                            continue;
                        }
						// This assignment runs OnSetComplete, which moves ParentCollection and
						// lowers the proxy count.
						List[i] = real;
                    }
                    // Reads this[i] again so the real extension, not the proxy, goes into the
                    // result.
                    result.AddInternal(this[i]);
                }
            }

            AddToCache(name, result);
            return result;
        }
        /// <summary>
        /// Returns the last item, scanning from the end, whose property value matches; if that item
        /// is a proxy that cannot be resolved, null is returned at once and earlier items are not
        /// checked.
        /// </summary>
        public PlugInExtension Find(PropertyValue prop, bool matchPartialValue)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                PlugInExtension ext = this[i];
                if (ext.HasPropertyValue(prop, matchPartialValue))
                {
                    if (ext.IsProxy())
                    {
                        bool WasLoadRequested;
                        PlugInExtension real = ext.GetRealExtension(out WasLoadRequested);
                        if (real == null && WasLoadRequested)
                            RemoveAt(i);
                        else if (real != null)
                            List[i] = real;
                        return real;
                    }
                    else
                        return this[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Scans front to back and returns a matching proxy as it is, without resolving it.
        /// </summary>
        internal PlugInExtension FindFirst(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                PlugInExtension ext = this[i];
                if (ext._Name == name)
                    return ext;
            }
            return null;
        }
        public DecoupledStorage GetStorage()
        {
            return new DecoupledStorage("Extensions", _Category);
        }
        /// <summary>
        /// Items that do not implement IMultiLanguageExtension are always kept; the result has an
        /// empty category and is not cached.
        /// </summary>
        public PlugInExtensionCollection ByLanguage(string languageID)
        {
            PlugInExtensionCollection result = new PlugInExtensionCollection(String.Empty);
            foreach (PlugInExtension extension in this)
            {
                bool includeExtension = true;
                if (extension is IMultiLanguageExtension)
                    includeExtension = ((IMultiLanguageExtension)extension).IsLanguageSupported(languageID);
                if (includeExtension)
                    result.AddInternal(extension);
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Runs back to front for the same reason as Find, so removals do not skip items.
        /// </summary>
        internal void ConvertProxiesToReferences()
        {
            if (_ProxiesToConvert == 0)
                return;
			CodeRush.PlugInExtensions.BeginLoad();
			try
			{
				for (int i = Count - 1; i >= 0; i--)
				{
					PlugInExtension ext = this[i];
					if (ext.IsProxy())
					{
						bool WasLoadRequested;
						PlugInExtension real = ext.GetRealExtension(out WasLoadRequested);
						if (real != null)
							List[i] = real;
						else
						{
							// Failures are written to the disk log, flushed at once, and also
							// reported as an error, whether or not the proxy was removed.
							if (WasLoadRequested)
								RemoveAt(i);
							Diagnostics.DiskLogManager.SendLine("ExtensionProxy", "Can't convert proxy '{0}' to real extension", ext.Name);
							Diagnostics.DiskLogManager.Flush("ExtensionProxy");

							Diagnostics.LogBase<Diagnostics.Core.Log>.SendError("Can't convert proxy '{0}' to real extension", ext.Name);

						}
					}
				}
            }
			finally
			{
				// In finally so every BeginLoad is matched by EndLoad even when resolving a proxy
				// throws.
				CodeRush.PlugInExtensions.EndLoad();
			}
        }
        /// <summary>
        /// Builds a fresh array in list order on each read, from the _Name field of each item,
        /// proxies included.
        /// </summary>
        public string[] Names
        {
            get
            {
                int count = Count;
                string[] result = new string[count];
                for (int i = 0; i < count; i++)
                    result[i] = this[i]._Name;
                return result;
            }
        }
        #region Indexer
        /// <summary>
        /// Read-only; writes go through List so the set hooks keep the proxy count and parent links
        /// right.
        /// </summary>
        public PlugInExtension this[int index]
        {
            get
            {
                return ((PlugInExtension)(List[index]));
            }
        }
        #endregion
    }
    #endregion PlugInExtensionCollection
}
