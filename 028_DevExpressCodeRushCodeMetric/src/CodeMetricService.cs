/*
 * Exposes the imported code metric providers under the service name and tracks which metric is
 * active. On initialization the active metric comes from the saved options, otherwise from the
 * first provider marked default, otherwise from the first provider. SetActiveMetric saves the
 * choice to the options and raises MetricSelected. Calculate looks up the provider for a metric
 * name and the node's language and returns its value.
 */
using Microsoft.CodeAnalysis;
using System.Collections.Generic;
using DevExpress.CodeRush.Foundation;
using System.Linq;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.CodeMetric.Options;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeAnalysis.Diagnostics;

namespace DevExpress.CodeRush.CodeMetric {
    [Export(typeof(IService)), Export(typeof(ICodeMetricService))]
    public class CodeMetricService : DefaultProviderServices<ICodeMetricProvider>, ICodeMetricService {
        public const string ServiceName = "CodeMetric";

        [ImportMany]
        public List<ICodeMetricProvider> MetricProviders { get; set; }
        [Import]
        internal CodeMetricOptionsProvider OptionsProvider { get; set; }

        public override string Name {
            get { return ServiceName; }
        }

        public string ActiveMetric { get; private set; }

        private ICodeMetricProvider FindDefaultMetric() {
            // Returns null when no providers were imported.
            return MetricProviders?.Where(m => m.IsDefault).FirstOrDefault() ?? MetricProviders?.FirstOrDefault();
        }

        public event System.EventHandler<CodeMetricSelectedEventArgs> MetricSelected;
        protected void OnMetricSelected(string name) {
            MetricSelected?.Invoke(this, new CodeMetricSelectedEventArgs(name));
        }

        public override void InitializeService() {
            base.InitializeService();
            string newActiveMetric = OptionsProvider?.Options?.ActiveMetric ?? FindDefaultMetric()?.Name;
            SetActiveMetric(newActiveMetric);
        }

        public override void FinalizeService() {
            base.FinalizeService();
        }

        public int Calculate(SyntaxNode syntaxNode) {
            return Calculate(syntaxNode, ActiveMetric);
        }

        /// <summary>
        /// A null or empty metric name gives 0 without looking up a provider; otherwise the result
        /// depends on GetProvider returning a provider for the name and language.
        /// </summary>
        public int Calculate(SyntaxNode syntaxNode, string metricName) {
            if (string.IsNullOrEmpty(metricName))
                return 0;

            string language = syntaxNode.Language;
            ICodeMetricProvider provider = GetProvider(metricName, language);
            return provider.GetValue(syntaxNode);
        }

        /// <summary>
        /// MetricSelected is raised even when the name is unchanged or null.
        /// </summary>
        public void SetActiveMetric(string name) {
            ActiveMetric = name;
            if (OptionsProvider != null) {
                OptionsProvider.Options.ActiveMetric = ActiveMetric;
                OptionsProvider.Save();
            }
            OnMetricSelected(name);
        }

        public override IEnumerable<ICodeMetricProvider> GetImportedProviders() {
            return MetricProviders;
        }
    }
}
