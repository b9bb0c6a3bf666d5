/*
 * Orders language elements by a code metric, highest value first, for sorting APIs that take a
 * non-generic IComparer. Compare places nulls before any element, rejects arguments that are not
 * LanguageElement, and gets each value from GetMetricValue. GetMetricValue reads through the
 * optional CodeMetricsCache when one is set and asks the provider directly otherwise. The cache
 * can be replaced through Cache between sorts.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ComplexityMetrics
{
    internal class CodeMetricComparer : IComparer
    {
        const string STR_WrongElementException = "This code metric comparer expects LanguageElement descendant.";

        private ICodeMetricProvider _Provider;
        private CodeMetricsCache _MetricsCache;

        public CodeMetricComparer(ICodeMetricProvider provider, CodeMetricsCache cache)
        {
            _Provider = provider;
            _MetricsCache = cache;
        }
        /// <summary>
        /// With a null cache, every comparison recomputes the metric through the provider.
        /// </summary>
        int GetMetricValue(LanguageElement element)
        {
            if(_MetricsCache != null)
                return _MetricsCache.GetValue(Provider, element);
            return Provider.GetValue(element);
        }
        #region IComparer Members

        public int Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;
            if (y == null)
                return 1;

            if (!(x is LanguageElement))
                throw new ArgumentException(STR_WrongElementException, "x");
            if (!(y is LanguageElement))
                throw new ArgumentException(STR_WrongElementException, "y");

            int x_value = GetMetricValue(x as LanguageElement);
            int y_value = GetMetricValue(y as LanguageElement);

            // The order is descending: values 7 and 3 give -1, so the element with 7 sorts first.
            if (x_value > y_value)
                return -1;
            if (x_value < y_value)
                return 1;

            return 0;
        }

        public ICodeMetricProvider Provider
        {
            get { return _Provider; }
        }
        public CodeMetricsCache Cache
        {
            get { return _MetricsCache; }
            set { _MetricsCache = value; }
        }
        #endregion
    }
}
