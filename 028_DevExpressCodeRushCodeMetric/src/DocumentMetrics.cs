using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>The metrics of one file, at most one at a position; each one removed is cleared (its icon goes).</summary>
	public class DocumentMetrics {
		readonly List<MetricAdornmentModel> metrics = new List<MetricAdornmentModel>();

		public DocumentMetrics(string file) {
			File = file;
		}

		public string File { get; }
		public bool IsEmpty {
			get { lock (metrics) return metrics.Count == 0; }
		}

		/// <summary>
		/// A metric at the position, unbound. Refused (null) when the same value is already kept there; a
		/// different value there is replaced.
		/// </summary>
		public MetricAdornmentModel Register(IServiceContainer services, int pos, int value) {
			lock (metrics) {
				MetricAdornmentModel existing = metrics.FirstOrDefault(m => m.Position == pos);
				if (existing != null && existing.Value == value)
					return null;
			}
			RemoveAll(m => m.Position == pos);
			var metric = new MetricAdornmentModel(services, pos, value);
			RegisterMetric(metric);
			return metric;
		}

		public void RegisterMetric(MetricAdornmentModel metric) {
			lock (metrics) metrics.Add(metric);
		}

		public void RemoveMetric(MetricAdornmentModel metric) {
			lock (metrics) {
				if (!metrics.Remove(metric))
					return;
			}
			metric.Clear();
		}

		public void RemoveAll() {
			RemoveAll((Predicate<MetricAdornmentModel>)null);
		}

		public void RemoveAll(Predicate<MetricAdornmentModel> match) {
			MetricAdornmentModel[] removed;
			lock (metrics) {
				removed = metrics.Where(m => match == null || match(m)).ToArray();
				metrics.RemoveAll(m => removed.Contains(m));
			}
			foreach (MetricAdornmentModel metric in removed)
				metric.Clear();
		}

		/// <summary>Removes the metrics whose position (as saved before an edit, or as it is now) lies in one of the spans, ends included.</summary>
		public void RemoveAll(IEnumerable<TextSpan> spans, bool useSavedPosition) {
			TextSpan[] all = spans.ToArray();
			RemoveAll(m => {
				int pos = useSavedPosition ? m.SavedPosition : m.Position;
				return all.Any(s => s.Start <= pos && pos <= s.End);
			});
		}

		/// <summary>A copy of the metrics that pass the check (all of them when it is null).</summary>
		public IEnumerable<MetricAdornmentModel> EnumerateAll(Predicate<MetricAdornmentModel> checkFunc) {
			lock (metrics) return metrics.Where(m => checkFunc == null || checkFunc(m)).ToArray();
		}
	}
}
