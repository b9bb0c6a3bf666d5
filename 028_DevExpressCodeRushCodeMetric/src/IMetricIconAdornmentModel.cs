using System.Windows;

namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>What a metric's icon shows (its value) and does when clicked.</summary>
	public interface IMetricIconAdornmentModel {
		int Value { get; }
		void OnClick(FrameworkElement sender);
	}
}
