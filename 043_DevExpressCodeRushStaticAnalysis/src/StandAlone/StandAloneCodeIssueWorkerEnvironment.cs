/*
 * Supplies the code issue worker with the solution, cached results and issue providers for a
 * stand-alone run. Providers are fetched once from the loader on first use, and the options from
 * the providers options file are then applied to them. GetEnabledProviders filters that fixed list
 * by Enabled on every call. Suppression is not supported: nothing is ever suppressed and no
 * suppression scope is returned.
 */
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    public class StandAloneCodeIssueWorkerEnvironment : CodeIssueWorkerEnvironment {
        SolutionElement _Solution;
        CodeIssuesCache _Cache;
        ProviderOptions _ProviderOptions;
        ICodeIssueProvidersLoader _ProvidersLoader;
        List<CodeIssueProvider> _Providers;
        CodeIssueProvider _DuplicateCodeIssueProvider;
        public StandAloneCodeIssueWorkerEnvironment(ICodeIssueUIOptions options, SolutionElement solution, CodeIssuesCache cache, string providersOptionsFile, ICodeIssueProvidersLoader providersLoader)
            : base(options) {
            _Solution = solution;
            _Cache = cache;
            // The options file is read once, here in the constructor, so later changes to that
            // file do not reach this environment.
            _ProviderOptions = ProviderOptions.Load(providersOptionsFile);
            _ProvidersLoader = providersLoader;
        }
        /// <summary>
        /// Built only once: a null loader or a null result leaves an empty list, and the options
        /// are still applied. Providers that the loader could supply later are never picked up.
        /// </summary>
        List<CodeIssueProvider> Providers {
            get {
                if (_Providers == null) {
                    _Providers = new List<CodeIssueProvider>();
                    if (_ProvidersLoader != null) {
                        IEnumerable<CodeIssueProvider> loadedProviders = _ProvidersLoader.GetCodeIssueProviders();
                        if (loadedProviders != null) {
                            _Providers.AddRange(loadedProviders);
                        }
                    }
                    if (ProviderOptions != null) {
                        ProviderOptions.Apply(_Providers);
                    }
                }
                return _Providers;
            }
        }
        public override bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope) {
            return false;
        }
        /// <summary>
        /// Returns false when there is no cache, instead of failing.
        /// </summary>
        public override bool HasCachedCodeIssues(SourceFile fileNode) {
            return _Cache != null && _Cache.HasCachedCodeIssues(fileNode);
        }
        /// <summary>
        /// Returns a new array on each call, keeping the loader's order, so it reflects the current
        /// Enabled flags.
        /// </summary>
        public override CodeIssueProvider[] GetEnabledProviders() {
            List<CodeIssueProvider> providers = new List<CodeIssueProvider>();
            foreach (CodeIssueProvider provider in Providers) {
                if (provider.Enabled)
                    providers.Add(provider);
            }
            return providers.ToArray();
        }
        public override SolutionElement GetSolutionInfo() {
            return _Solution;
        }
        public override ISuppressionScope GetSuppressionScope(IElement element) {
            return null;
        }
        public override IEnumerable<CodeIssue> GetCachedCodeIssues(SourceFile fileNode) {
            return _Cache.GetCachedCodeIssues(fileNode);
        }
        public ProviderOptions ProviderOptions { get { return _ProviderOptions; } }
        /// <summary>
        /// Matches the exact name "DuplicateCode" and stores the provider once it is found. If no
        /// provider has that name, null is returned and the search is repeated on the next access.
        /// </summary>
        public CodeIssueProvider DuplicateCodeIssueProvider {
            get {
                if (_DuplicateCodeIssueProvider != null)
                    return _DuplicateCodeIssueProvider;
                foreach (CodeIssueProvider p in Providers) {
                    if (p.ProviderName == "DuplicateCode") {
                        _DuplicateCodeIssueProvider = p;
                        break;
                    }
                }
                return _DuplicateCodeIssueProvider;
            }
        }
    }
}
