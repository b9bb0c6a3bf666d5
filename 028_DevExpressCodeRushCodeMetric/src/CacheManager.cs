using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using CS = Microsoft.CodeAnalysis.CSharp.Syntax;
using VB = Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>
	/// Makes the metrics of a document's members (methods, constructors, operators, properties and events with
	/// bodies) by the active metric, and keeps the cache in step with them.
	/// </summary>
	public class CacheManager {
		readonly IServiceContainer services;
		readonly CodeMetricCache cache;

		public CacheManager(IServiceContainer services, CodeMetricCache cache) {
			this.services = services;
			this.cache = cache;
		}

		public static bool IsMetricTarget(SyntaxNode node) {
			return node is CS.BaseMethodDeclarationSyntax || node is CS.BasePropertyDeclarationSyntax
				|| node is VB.MethodBlockBaseSyntax || node is VB.PropertyBlockSyntax || node is VB.EventBlockSyntax;
		}

		/// <summary>The member that a position lies in: the innermost one, as accessors lie in their property.</summary>
		static SyntaxNode FindMember(SyntaxNode root, int position) {
			return root.FindToken(position).Parent?.AncestorsAndSelf().FirstOrDefault(IsMetricTarget);
		}

		/// <summary>
		/// One metric, bound to the document, for each member that begins in one of the spans; none when the
		/// document has no Roslyn document.
		/// </summary>
		public async Task<MetricAdornmentModel[]> CreateMetricsForSpans(ITextDocument document, IEnumerable<TextSpan> spans) {
			Document codeDocument = document?.GetCodeAnalysisDocument();
			if (codeDocument == null)
				return new MetricAdornmentModel[0];
			SyntaxNode root = await codeDocument.GetSyntaxRootAsync().ConfigureAwait(false);
			TextSpan[] all = spans.ToArray();
			var result = new List<MetricAdornmentModel>();
			foreach (SyntaxNode member in root.DescendantNodes().Where(IsMetricTarget)) {
				int start = member.SpanStart;
				if (!all.Any(s => s.Start <= start && start <= s.End))
					continue;
				var metric = new MetricAdornmentModel(services, start, services.MetricServices.Calculate(member));
				metric.Bind(document);
				result.Add(metric);
			}
			return result.ToArray();
		}

		/// <summary>The spans' metrics in the cache become the new ones, unless the run was cancelled.</summary>
		public void SyncCache(ITextDocument document, IEnumerable<TextSpan> spans, MetricAdornmentModel[] newMetrics, CancellationToken cancellationToken) {
			if (cancellationToken.IsCancellationRequested)
				return;
			cache.Remove(document.FilePath, spans, false);
			cache.SyncMetrics(document.FilePath, newMetrics);
		}

		/// <summary>Gives each cached metric the value of its member by the active metric (after the user chose another).</summary>
		public async Task RecalculateCache() {
			foreach (IGrouping<ITextDocument, MetricAdornmentModel> metrics in cache.EnumerateAll().ToArray().Where(m => m.IsBound).GroupBy(m => m.Document)) {
				Document codeDocument = metrics.Key.GetCodeAnalysisDocument();
				if (codeDocument == null)
					continue;
				SyntaxNode root = await codeDocument.GetSyntaxRootAsync().ConfigureAwait(false);
				foreach (MetricAdornmentModel metric in metrics) {
					SyntaxNode member = FindMember(root, metric.Position);
					if (member != null)
						metric.Value = services.MetricServices.Calculate(member);
				}
			}
		}
	}
}
