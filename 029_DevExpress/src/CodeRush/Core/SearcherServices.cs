/*
 * Looks up plug-in extensions registered under the "Searchers" name, splits them into renaming and
 * navigation sets, and narrows those to the ones that report themselves available in the current
 * editor context. InitializeService registers the instance with ParserServices and FinalizeService
 * unregisters it, so the parser can reach it only between those two calls. The public provider
 * lists are rebuilt from CodeRush.PlugInExtensions on each access rather than cached.
 * GetAvailableSearchers is the one filter that both the first-match and the all-matches lookups go
 * through. A progress visualizer is produced on demand by a delegate that callers assign.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Core
{
    using DevExpress.CodeRush.Common.Processing;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    /// <summary>
    /// Provide access to the SearcherProviders installed in CodeRush for Visual Studio.
    /// </summary>
    public class SearcherServices : Service, ISearcherService
    {
        public const string ExtensionName = "Searchers";

        internal SearcherServices() { }

        protected override internal void InitializeService(InitializeCause cause)
        {
            ParserServices.RegisterSearcherService(this);
        }

        protected override internal void FinalizeService(FinalizeCause cause)
        {
            ParserServices.UnregisterSearcherService();
        }

        /// <summary>
        /// Returns the first non-null provider whose ProviderName matches name with a
        /// case-sensitive comparison, since ignoreCase is false. A null or empty array, or no
        /// match, gives null.
        /// </summary>
        private SearcherProvider FindSearcher(SearcherProvider[] providers, string name)
        {
            if (providers == null || providers.Length == 0)
                return null;
            foreach (SearcherProvider provider in providers)
            {
                if (provider == null)
                    continue;
                if (String.Compare(provider.ProviderName, name, false) != 0)
                    continue;
                return provider;
            }
            return null;
        }

        /// <summary>
        /// Keeps searchers in array order when they pass the language check and report Available
        /// for the given flags and target. With breakOnFirst it stops after the first hit, so the
        /// list holds at most one item. Null or empty input returns an empty list rather than null.
        /// </summary>
        private List<SearcherProvider> GetAvailableSearchers(SearcherProvider[] searchers, bool onlyProjectDeclaration, bool usePartialSelection, bool needUpdateContext, SearchTarget target, bool breakOnFirst)
        {
            List<SearcherProvider> result = new List<SearcherProvider>();
            if (searchers == null || searchers.Length == 0)
                return result;

            // Reparses changed text before refreshing the smart-tag context, so the context
            // element reflects the current source. Of the public lookups, only
            // GetAllAvailableNavigationSearchers passes true.
            if (needUpdateContext)
            {
                CodeRush.Source.ParseIfTextChanged();
                CodeRush.SmartTags.UpdateContext();
            }
            SmartTagContext smartTagContext = CodeRush.SmartTags.Context;
            // With no smart-tag context the language ID is empty, which turns off the language
            // filter below, so each searcher is judged only by Available.
            String languageID = (smartTagContext != null) ? CodeRush.Language.GetLanguageID(CodeRush.SmartTags.Context.Element) : String.Empty;
            
            foreach (SearcherProvider searcher in searchers)
            {
                if (searcher == null)
                    continue;
                // check language (do not proccess another language)
                if (!String.IsNullOrEmpty(languageID) && !searcher.IsLanguageSupported(languageID))
                    continue;

                // is available?
                if (!searcher.Available(onlyProjectDeclaration, usePartialSelection, target))
                    continue;
                result.Add(searcher);
                if (breakOnFirst)
                    break;
            }
            return result;
        }

        private SearcherProvider GetFirstAvailableSearcher(SearcherProvider[] searchers, bool onlyProjectDeclaration, bool usePartialSelection, bool needUpdateContext, SearchTarget target)
        {
            List<SearcherProvider> result = GetAvailableSearchers(searchers, onlyProjectDeclaration, usePartialSelection, needUpdateContext, target, true);
            // Returns null when no searcher qualifies, so callers must check the result.
            if (result == null || result.Count == 0)
                return null;
            return result[0];
        }

        private bool IsRenamingSearcher(SearcherProvider searcher)
        {
            return ((searcher != null) && (searcher.UseForRenaming));
        }
        
        private bool IsNavigationSearcher(SearcherProvider searcher)
        {
            return ((searcher != null) && (searcher.UseForNavigation));
        } 

        /// <summary>
        /// Casts each extension with 'as', so entries that are not a SearcherProvider reach the
        /// filter as null; both filters used here reject null, which keeps such entries out. A
        /// missing extension list gives an empty array.
        /// </summary>
        private SearcherProvider[] GetProviders(System.Predicate<SearcherProvider> filter)
        {
            PlugInExtension[] allSearchers = CodeRush.PlugInExtensions[ExtensionName];
            List<SearcherProvider> providers = new List<SearcherProvider>();
            if (allSearchers == null)
                return providers.ToArray();
            foreach (PlugInExtension extension in allSearchers)
            {
                SearcherProvider provider = extension as SearcherProvider;
                if (filter(provider))
                    providers.Add(provider);
            }
            return providers.ToArray();
        }

        protected override internal string Name
        {
            get { return ExtensionName; }
        }

        /// <summary>
        /// Get the Searcher whose name matches the value supplied.
        /// </summary>
        /// <param name="name">A string representing the identifying name of a SearcherProvider</param>
        public SearcherProvider Get(string name)
        {
            // Searches the full, unfiltered Providers list, so a name can match a provider that is
            // neither a renaming nor a navigation searcher.
            return FindSearcher(Providers, name);
        }

        /// <summary>
        /// Find a Searcher that supports Renaming that is currently available.
        /// </summary>
        public SearcherProvider GetFirstAvailableRenamingSearcher()
        {
            // Renaming lookups pass true for onlyProjectDeclaration and usePartialSelection, skip
            // the context refresh, and search the word target.
            return GetFirstAvailableSearcher(RenamingProviders, true, true, false, SearchTarget.Word);
        }

        public IEnumerable<SearcherProvider> GetAllAvailableRenamingSearchers()
        {
            return GetAvailableSearchers(RenamingProviders, true, true, false, SearchTarget.Word, false);
        }
        
        /// <summary>
        /// Find a Searcher that supports Navigation that is currently available.
        /// </summary>
        public SearcherProvider GetFirstAvailableNavigationSearcher()
        {
            // Navigation passes false for both flags and uses the selected-word target. Unlike
            // GetAllAvailableNavigationSearchers, it does not refresh the context first.
            return GetFirstAvailableSearcher(NavigationProviders, false, false, false, SearchTarget.SearchEngineSelectedWord);
        }

        public IEnumerable<SearcherProvider> GetAllAvailableNavigationSearchers()
        {
            return GetAvailableSearchers(NavigationProviders, false, false, true, SearchTarget.SearchEngineSelectedWord, false);
        }

        public IProgressVisualizer GetProgressVisualizer()
        {
            // Stays null until a delegate is assigned through ProgressVisualizerGetter.
            if (_ProgressVisualizerGetter == null)
                return null;
            return _ProgressVisualizerGetter();
        }

        /// <summary>
        /// An array of all currently installed Searcher Providers.
        /// </summary>
        public SearcherProvider[] Providers
        {
            get
            {
                // Copies every extension under ExtensionName without filtering. Array.CopyTo into
                // a SearcherProvider array needs each element to be a SearcherProvider.
                PlugInExtension[] extensions = CodeRush.PlugInExtensions[ExtensionName];
                SearcherProvider[] providers = new SearcherProvider[extensions.Length];
                extensions.CopyTo(providers, 0);
                return providers;
            }
        }

        public SearcherProvider[] RenamingProviders
        {
            get { return GetProviders(IsRenamingSearcher); }
        }

        public SearcherProvider[] NavigationProviders
        {
            get { return GetProviders(IsNavigationSearcher); }
        }

        private bool _UseCascadeSearcher;
        /// <summary>
        /// Specifies if the cascade searcher should be used
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseCascadeSearcher
        {
            get { return _UseCascadeSearcher; }
            set { _UseCascadeSearcher = value; }
        }

        private GetProgressVisualizerHandler _ProgressVisualizerGetter;
        public GetProgressVisualizerHandler ProgressVisualizerGetter
        {
            get { return _ProgressVisualizerGetter; }
            set { _ProgressVisualizerGetter = value; }
        }
    }
}
