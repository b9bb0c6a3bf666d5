/*
 * Shows one shared, lazily created context menu at a metrics tile. Each Show overload returns
 * early without a usable view, otherwise rebuilds the menu's items (metric entries from
 * Metric.AddMetrics, a separator, then an Options entry that opens OptShowMetrics) and shows it at
 * the tile.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Diagnostics;

using DevExpress.ZenmeRix.Controls.XtraBars;

namespace CR_ShowMetrics
{
	public class MetricsMenu
	{
		const string STR_Options = "Options...";
		const string STR_MenuBreak = "-";
		static ContextMenu _ContextMenu;
		static void ShowMetricsOptions(object sender, EventArgs ea)
		{
			OptShowMetrics.Show();
		}
		public static void Show(TileMouseEventArgs ea)
		{
			// A view that is not an IGdiTextView gets no menu.
			IGdiTextView textView = ea.MouseArgs.TextView as IGdiTextView;
			if(textView == null)
				return;
			BuildMenu();
			textView.ShowMenu(ContextMenu, ea.Tile);
		}
		public static void Show(MetricsTileVisual tile, TextView view)
		{
			if(view == null)
				return;
			BuildMenu();
			view.ShowMenu(ContextMenu, tile);
		}
		static void BuildMenu()
		{
			// Clearing first keeps repeated opens from stacking duplicate items on the reused
			// menu.
			ContextMenu.MenuItems.Clear();
			Metric.AddMetrics(ContextMenu);
			ContextMenu.MenuItems.Add(new MenuItem(STR_MenuBreak));
			ContextMenu.MenuItems.Add(new MenuItem(STR_Options, ShowMetricsOptions));
		}
		public static ContextMenu ContextMenu
		{
			get
			{
				if(_ContextMenu == null)
					_ContextMenu = new ContextMenu();
				return _ContextMenu;
			}
		}
	}
}
