using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ShowMetrics
{
	/// <summary>The metric the members show (Settings.MetricToShow), out of the core's metric providers.</summary>
	public static class Metric
	{
		/// <summary>A metric the core can name: a provider registered under a name (the menu, the colours and the page list these).</summary>
		public static bool CanApply(ICodeMetricProvider metric)
		{
			return metric != null && !string.IsNullOrEmpty(metric.Name);
		}
		/// <summary>The value of the shown metric for the member, as the core measures it (0 where no provider has that name).</summary>
		public static int GetValue(LanguageElement element, SourceRange range)
		{
			return CodeRush.Source.GetCodeMetricValue(Settings.MetricToShow, element);
		}
		/// <summary>Adds an item per metric that members can show, the shown one checked.</summary>
		public static void AddMetrics(ContextMenu menu)
		{
			foreach (ICodeMetricProvider metric in CodeRush.Source.GetAllCodeMetricProviders())
				if (CanApply(metric))
					menu.MenuItems.Add(new MetricMenuItem(metric));
		}
	}
}
