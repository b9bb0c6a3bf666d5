using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace CR_ShowMetrics
{
	/// <summary>
	/// The show-metrics settings as the option page (OptShowMetrics) stores them under Preferences: on or off, the metric
	/// shown, each metric's opacity; the metrics' colours are the colour settings of the Metrics group.
	/// </summary>
	public static class Settings
	{
		const string STR_Preferences = "Preferences";
		const string STR_Enabled = "Enabled";
		const string STR_Metric = "Metric";
		const string STR_Opacity = "Opacity";
		const string STR_Group = "Metrics";
		public const bool DefaultEnable = false;
		public const bool DefaultClickableMetrics = true;
		public const bool DefaultOnRight = false;
		public const int DefaultOpacity = 255;
		public const string DefaultMetric = "CyclomaticComplexity";
		static bool _Enabled = DefaultEnable;
		static string _MetricToShow = DefaultMetric;
		static readonly Dictionary<string, int> _Opacity = new Dictionary<string, int>();

		public static Color DefaultColor { get { return Color.Gray; } }
		/// <summary>The editor's font, which the tiles and the page's sample are written in.</summary>
		public static Font Font { get { return CodeRush.VSSettings.Font ?? SystemFonts.DefaultFont; } }

		/// <summary>Whether the members show the metric; setting it stores it.</summary>
		public static bool Enabled
		{
			get { return _Enabled; }
			set
			{
				_Enabled = value;
				using (DecoupledStorage storage = OptShowMetrics.Storage)
					storage.WriteBoolean(STR_Preferences, STR_Enabled, value);
			}
		}
		/// <summary>The name of the metric provider shown; setting it stores it.</summary>
		public static string MetricToShow
		{
			get { return _MetricToShow; }
			set
			{
				_MetricToShow = value;
				using (DecoupledStorage storage = OptShowMetrics.Storage)
					storage.WriteString(STR_Preferences, STR_Metric, value);
			}
		}
		/// <summary>The opacity (5-255) the metric's value is written with.</summary>
		public static int GetOpacity(string metricName)
		{
			int opacity;
			return metricName != null && _Opacity.TryGetValue(metricName, out opacity) ? opacity : DefaultOpacity;
		}
		public static void Load()
		{
			using (DecoupledStorage storage = OptShowMetrics.Storage)
			{
				_Enabled = storage.ReadBoolean(STR_Preferences, STR_Enabled, DefaultEnable);
				_MetricToShow = storage.ReadString(STR_Preferences, STR_Metric, DefaultMetric);
				_Opacity.Clear();
				foreach (ICodeMetricProvider metric in CodeRush.Source.GetAllCodeMetricProviders())
					if (metric != null)
						_Opacity[metric.Name] = storage.ReadInt32(STR_Preferences, STR_Opacity + "." + metric.Name, DefaultOpacity);
			}
		}
		/// <summary>The colour setting of the metric (the plug-in registers one per metric in the Metrics group), or null.</summary>
		public static ColorSetting GetColorSetting(string metricName)
		{
			return CodeRush.Color.GetColorSetting(STR_Group, metricName);
		}
		/// <summary>Every metric's colour defaults to DefaultColor.</summary>
		public static void CollectUserDefaults(CollectDefaultColorSettingsEventArgs ea)
		{
			foreach (ICodeMetricProvider metric in CodeRush.Source.GetAllCodeMetricProviders())
				if (metric != null && Metric.CanApply(metric))
					ea.SetDefaultColor(metric.Name, DefaultColor);
		}
	}
}
