/*
 * Holds named integer metrics in a hashtable. AddMetric silently ignores null or empty names,
 * negative values and names already present, so the first value added for a name is kept.
 */
using System;
using System.Collections;

namespace Refactor_ComplexityMetrics
{
    public class MetricNode
    {
        Hashtable _Metrics;
        public MetricNode()
        {
            _Metrics = new Hashtable();
        }
        public void AddMetric(string name, int value)
        {
            if (name == null || name == string.Empty || value < 0 || _Metrics.Contains(name))
                return;
            _Metrics.Add(name, value);
        }
        public Hashtable Metrics
        {
            get { return _Metrics; }
        }
    }
}
