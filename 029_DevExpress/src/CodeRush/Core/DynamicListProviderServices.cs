using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The dynamic lists templates match their "?List?" wildcards against, as the core reaches them
    /// through CodeRush.DynamicLists: asked of the dynamic list providers plug-ins register, by
    /// provider, list name and language.
    /// </summary>
    public sealed class DynamicListProviderServices : Service
    {
        public const string ExtensionName = "DynamicList";

        internal DynamicListProviderServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.DynamicList; }
        }

        IEnumerable<DynamicListProviderBase> Providers
        {
            get
            {
                PlugInExtension[] extensions = CodeRush.PlugInExtensions[ExtensionName];
                if (extensions == null)
                    yield break;
                foreach (PlugInExtension extension in extensions)
                {
                    DynamicListProviderBase provider = extension as DynamicListProviderBase;
                    if (provider != null && provider.SupportsDynamicLists)
                        yield return provider;
                }
            }
        }

        static void AddNamedLists(DynamicListCollection result, DynamicListProviderBase provider, string listName, string languageID)
        {
            try
            {
                if (!provider.IsLanguageSupported(languageID))
                    return;
                DynamicListCollection lists = provider.OnGetNamedLists(listName, languageID);
                if (lists != null)
                    result.AddRange(lists);
            }
            catch (Exception ex)
            {
                LogBase<Log>.SendException(string.Format("Dynamic list provider '{0}' failed to return the lists named '{1}'.", provider.ProviderName, listName), ex);
            }
        }

        /// <summary>
        /// The lists named listName that the provider named providerName has for the language;
        /// an empty collection when it has none.
        /// </summary>
        public DynamicListCollection Get(string providerName, string listName, string languageID)
        {
            DynamicListCollection result = new DynamicListCollection();
            foreach (DynamicListProviderBase provider in Providers)
                if (provider.ProviderName == providerName)
                    AddNamedLists(result, provider, listName, languageID);
            return result;
        }

        /// <summary>
        /// The lists named listName that any provider has for the active language.
        /// </summary>
        public DynamicListCollection Get(string listName)
        {
            DynamicListCollection result = new DynamicListCollection();
            string languageID = CodeRush.Language.Active;
            foreach (DynamicListProviderBase provider in Providers)
                AddNamedLists(result, provider, listName, languageID);
            return result;
        }

        /// <summary>
        /// The lists of the provider named providerName for the language, grouped by template
        /// variable; null when that provider doesn't answer.
        /// </summary>
        public LanguageDynamicLists GetLanguageDynamicLists(string providerName, string languageID)
        {
            foreach (DynamicListProviderBase provider in Providers)
                if (provider.ProviderName == providerName && provider.IsLanguageSupported(languageID))
                {
                    LanguageDynamicLists lists = provider.OnGetLanguageDynamicLists(languageID);
                    if (lists != null)
                        return lists;
                }
            return null;
        }
    }
}
