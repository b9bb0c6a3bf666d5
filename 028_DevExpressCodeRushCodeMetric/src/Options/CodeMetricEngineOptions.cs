using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.CodeMetric.Options {
	/// <summary>Whether the metric icons are shown, and the metric they show (none chosen: the default provider's).</summary>
	[OptionsContainer("Editor", "Code Metrics")]
	public class CodeMetricEngineOptions : OptionsContainer {
		[Option(Description = "Show code metrics"), OptionDefaultValue(true)]
		public bool Enabled { get; set; }
		[Option(Description = "Active metric")]
		public string ActiveMetric { get; set; }
	}
}
