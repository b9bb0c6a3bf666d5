/*
 * A menu item for one code metric provider: it shows the provider's display name, starts checked
 * when that provider's name equals Settings.MetricToShow, and on click stores the name there and
 * posts a refresh of all adornments.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace CR_ShowMetrics
{
	public class MetricMenuItem : MenuItem
	{
		public MetricMenuItem(ICodeMetricProvider metric) : base(metric.DisplayName, MetricSelected)
		{
			_MetricProviderName = metric.Name;
			Checked = Settings.MetricToShow == _MetricProviderName;
		}
		static void MetricSelected(object sender, EventArgs ea)
		{
			if(!(sender is MetricMenuItem))
				return;
			string metricProviderName = ((MetricMenuItem)sender).MetricProviderName;
			// A case-insensitive match with the current setting ends the handler, so picking the
			// metric already shown triggers no refresh.
			if(String.Equals(Settings.MetricToShow, metricProviderName, StringComparison.OrdinalIgnoreCase))
				return;
			Settings.MetricToShow = metricProviderName;
			// Without a current synchronization context the setting still changes but no refresh
			// is posted.
			SynchronizationContext context = SynchronizationContext.Current;
			if(context != null)
				context.Post(state => CodeRush.Adornments.RefreshAll(), null);
		}
		string _MetricProviderName;
		public string MetricProviderName{ get{return _MetricProviderName;}}
	}
}
