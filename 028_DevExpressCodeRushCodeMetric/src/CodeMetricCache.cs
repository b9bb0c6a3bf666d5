/*
 * Holds metric adornment models per file path, one DocumentMetrics entry for each file, in a
 * dictionary that is also the lock object for every guarded access. Register and SyncMetrics
 * create an entry on first use, and the Remove overloads drop an entry once it is emptied. The
 * indexer returns null for a null path or a missing entry, so every method tests for null before
 * going on.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.CodeMetric {
    /// <summary>
    /// Metrics grouped per file path. Writes to the dictionary and reads through the indexer
    /// are locked.
    /// </summary>
    public class CodeMetricCache {
        private Dictionary<string, DocumentMetrics> cache;

        /// <summary>
        /// Only the lookup is locked; the returned DocumentMetrics is used afterwards without the
        /// lock.
        /// </summary>
        public DocumentMetrics this[string file] {
            get {
                if (file == null)
                    return null;
                DocumentMetrics docMetrics;
                lock (cache) {
                    if (!cache.TryGetValue(file, out docMetrics))
                        return null;
                }
                return docMetrics;
            }
        }

        public int DocumentsCount {
            get { return cache.Count; }
        }

        public CodeMetricCache() {
            cache = new Dictionary<string, DocumentMetrics>();
        }

        /// <summary>
        /// Adds a model to the file's entry and, if the model isn't bound yet, binds it to the open
        /// text document found for the path. Returns null when DocumentMetrics.Register gives no
        /// model.
        /// </summary>
        public MetricAdornmentModel Register(IServiceContainer services, string file, int pos, int value) {
            DocumentMetrics docMetrics = this[file];
            if (docMetrics == null) {
                lock (cache) {
                    // Checked again under the lock because another thread may have added the entry
                    // after the unlocked read, and Add on an existing key would throw.
                    if (!cache.TryGetValue(file, out docMetrics)) {
                        docMetrics = new DocumentMetrics(file);
                        cache.Add(file, docMetrics);
                    }
                }
            }
            MetricAdornmentModel metric = docMetrics.Register(services, pos, value);
            if (metric == null)
                return null;
            if (!metric.IsBound) {
                ITextDocument doc = services.TextDocuments.FindDocument(file);
                metric.Bind(doc);
            }
            return metric;
        }

        public void Remove(string file) {
            DocumentMetrics docMetrics = this[file];
            if (docMetrics == null)
                return;

            docMetrics.RemoveAll();
            lock (cache) {
                cache.Remove(file);
            }
        }

        public void Remove(string file, MetricAdornmentModel model) {
            DocumentMetrics docMetrics = this[file];
            if (docMetrics == null)
                return;
            docMetrics.RemoveMetric(model);
            // An emptied entry is dropped so DocumentsCount and EnumerateAll no longer count the
            // file.
            if (docMetrics.IsEmpty) {
                lock (cache) {
                    cache.Remove(file);
                }
            }
        }

        public void Remove(string file, TextSpan span, bool useSavedPosition) {
            Remove(file, new TextSpan[] { span }, useSavedPosition);
        }

        public void Remove(string file, IEnumerable<TextSpan> spans, bool useSavedPosition) {
            DocumentMetrics docMetrics = this[file];
            if (docMetrics == null)
                return;
            docMetrics.RemoveAll(spans, useSavedPosition);
            if (docMetrics.IsEmpty) {
                lock (cache) {
                    cache.Remove(file);
                }
            }
        }

        public void Clear() {
            if (cache == null)
                return;
            foreach (MetricAdornmentModel metric in EnumerateAll()) {
                metric.Clear();
            }
            lock (cache) {
                cache.Clear();
            }
        }

        /// <summary>
        /// For each new model, existing models at the same Position are removed before it is
        /// registered, so a position keeps only the latest model. With models at 10 and 40 and a
        /// new one at 10, the old model at 10 goes and the one at 40 stays. The new models are not
        /// bound here.
        /// </summary>
        public void SyncMetrics(string file, MetricAdornmentModel[] newMetrics) {
            DocumentMetrics docMetrics = this[file];
            if (docMetrics == null) {
                lock (cache) {
                    if (!cache.TryGetValue(file, out docMetrics)) {
                        docMetrics = new DocumentMetrics(file);
                        cache.Add(file, docMetrics);
                    }
                }
            }
            foreach (MetricAdornmentModel newMetric in newMetrics) {
                docMetrics.RemoveAll(m => m.Position == newMetric.Position);
                docMetrics.RegisterMetric(newMetric);
            }
        }

        /// <summary>
        /// The lock is taken when enumeration starts and is released only when the enumerator
        /// finishes or is disposed.
        /// </summary>
        public IEnumerable<MetricAdornmentModel> EnumerateAll() {
            lock (cache) {
                foreach (string file in cache.Keys) {
                    var metrics = cache[file].EnumerateAll(null);
                    foreach (MetricAdornmentModel metric in metrics) {
                        yield return metric;
                    }
                }
            }
        }

        public IEnumerable<MetricAdornmentModel> EnumerateAll(string file) {
            return EnumerateAll(file, null);
        }

        /// <summary>
        /// Returns an empty array for a null or empty path or an unknown file; the entry's own
        /// enumeration with checkFunc runs after the lock is released.
        /// </summary>
        public IEnumerable<MetricAdornmentModel> EnumerateAll(string file, System.Predicate<MetricAdornmentModel> checkFunc) {
            if (string.IsNullOrEmpty(file))
                return new MetricAdornmentModel[] { };

            DocumentMetrics docMetrics = null;
            lock (cache) {
                if (!cache.ContainsKey(file))
                    return new MetricAdornmentModel[] { };
                docMetrics = cache[file];
            }
            if (docMetrics == null)
                return null;
            return docMetrics.EnumerateAll(checkFunc);
        }
    }
}
