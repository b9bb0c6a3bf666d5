/*
 * Formats a CoverageState as covered/total with the percentage rounded to two places. For example,
 * 3 of 8 with coverage 0.375 gives 3/8 (37.5%), and the number follows the current culture.
 * ConvertBack returns null.
 */
using CR_ContinuousTesting.UI.ViewModel;
using System;
using System.Windows.Data;

namespace CR_ContinuousTesting.UI.Converters {
    public class NodeCoverageConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var state = (CoverageState)value;
            double coverage = Math.Round(state.Coverage * 100, 2);
            return String.Format("{0}/{1} ({2}%)", state.Covered, state.Total, coverage);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
