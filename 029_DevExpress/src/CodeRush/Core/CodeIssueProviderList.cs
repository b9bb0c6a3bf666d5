/*
 * Keeps a registry of code issue providers and finds them by name. Before CodeRush is initialized,
 * Add stores providers in a lazily created singleton collection; after that, Add does nothing and
 * lookups read the host's plug-in extensions under the same extension name. Each query copies the
 * current source into a new typed array and scans it.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    public sealed class CodeIssueProviderList
    {
        private const string ExtensionName = "CodeIssue";
        static CodeIssueProviderList _Instance;
        PlugInExtensionCollection _Collection;
        /// <summary>
        /// Null providers are skipped, as are any whose Name is already in the collection, so
        /// repeated adds keep one entry.
        /// </summary>
        void AddIfNeeded(CodeIssueProvider provider)
        {
            if (provider == null)
                return;
            if (Collection.Contains(provider.Name))
                return;
            Collection.Add(provider);
        }
        static CodeIssueProvider FindCodeIssue(CodeIssueProvider[] providers, string name)
        {
            if (providers == null)
                return null;
            for (int i = 0, l = providers.Length; i < l; i++)
            {
                CodeIssueProvider provider = providers[i];
                // Passing false makes the match case-sensitive, so "Foo" does not find "foo"; the
                // first match wins.
                if (string.Compare(provider.ProviderName, name, false) == 0)
                    return provider;
            }
            return null;
        }
        static CodeIssueProvider[] GetProviders()
        {
            // The source is chosen on every call, so results switch once CodeRush.Initialized
            // becomes true.
            PlugInExtension[] providers = InnerCollectionUsed ? 
                Instance.Collection.ToArray() : 
                CodeRush.PlugInExtensions[ExtensionName];
            CodeIssueProvider[] result = new CodeIssueProvider[providers.Length];
            // Array.CopyTo casts each element and throws if one is not a CodeIssueProvider.
            providers.CopyTo(result, 0);
            return result;
        }
        static CodeIssueProviderList Instance
        {
            get { 
                if (_Instance == null) 
                    _Instance = new CodeIssueProviderList(); 
                return _Instance;
            }
        }
        static bool InnerCollectionUsed
        {
            get { return !CodeRush.Initialized; }
        }

        PlugInExtensionCollection Collection
        {
            get { 
                if (_Collection == null) 
                    _Collection = new PlugInExtensionCollection(ExtensionName); 
                return _Collection;
            }
        }

        public static void Add(CodeIssueProvider provider)
        {
            if(InnerCollectionUsed)
                Instance.AddIfNeeded(provider);
        }
        public static CodeIssueProvider Get(string name) { return FindCodeIssue(GetProviders(), name); }
        /// <summary>
        /// Each read returns a fresh array, so changing it leaves the registry untouched.
        /// </summary>
        public static CodeIssueProvider[] Providers { get { return GetProviders(); } }
    }
}
