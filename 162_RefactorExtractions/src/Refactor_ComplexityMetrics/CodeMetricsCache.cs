/*
 * Memoizes metric values in two levels of Hashtable. The outer table maps each provider to an
 * inner table, and the inner table maps elements to their computed int. The outer table is created
 * on first access through Cache, and Clear discards it so the next lookup starts empty.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ComplexityMetrics
{
    public class CodeMetricsCache
    {
        Hashtable _Cache;
        public CodeMetricsCache()
        {
        }

        Hashtable Cache
        {
            get
            {
                if (_Cache == null)
                    _Cache = new Hashtable();
                return _Cache;
            }
        }
        /// <summary>
        /// Calls the provider only on the first request for an element; later requests return the
        /// stored value, even if the element has changed since.
        /// </summary>
        int GetValue(Hashtable metrics, ICodeMetricProvider metric, LanguageElement element)
        {
            if (metrics.ContainsKey(element))
                return (int)metrics[element];
            int count = metric.GetValue(element);
            metrics.Add(element, count);
            return count;
        }
        public int GetValue(ICodeMetricProvider metric, LanguageElement element)
        {
            if (metric == null)
                throw new ArgumentNullException("metric");
            if (element == null)
                throw new ArgumentNullException("element");
            Hashtable metrics = null;
            if (Cache.ContainsKey(metric))
                metrics = Cache[metric] as Hashtable;
            if (metrics == null)
            {
                metrics = new Hashtable();
                Cache.Add(metric, metrics);
            }
            return GetValue(metrics, metric, element);
        }
        public void Clear()
        {
            if (_Cache == null)
                return;
            _Cache.Clear();
            _Cache = null;
        }
    }
}
