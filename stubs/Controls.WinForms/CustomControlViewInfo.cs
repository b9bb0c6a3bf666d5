// Stand-in for the control suite's view info of a bar control (not served by any registry): each
// link the control shows with its bounds, and the separator above it when it begins a group.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class CustomControlViewInfo {
		readonly List<BarLinkViewInfo> links = new List<BarLinkViewInfo>();
		public CustomControlViewInfo(CustomControl control) {
			ToolStripSeparator separator = null;
			foreach(ToolStripItem item in control.Items) {
				if(item is ToolStripSeparator) {
					separator = (ToolStripSeparator)item;
					continue;
				}
				BarItemLink link = item.Tag as BarItemLink;
				if(link == null) continue;
				BarLinkViewInfo info = new BarLinkViewInfo(link, item.Bounds);
				if(separator != null) info.Rects.ExtRectangles.Add(new RectInfo(RectInfoType.Separator, separator.Bounds));
				separator = null;
				links.Add(info);
			}
		}
		protected IList<BarLinkViewInfo> Links { get { return links; } }
		/// <summary>The view info of a link the control shows; null for another link.</summary>
		public BarLinkViewInfo GetLinkViewInfo(BarItemLink link, LinkViewInfoRange range) {
			return links.Find(info => info.Link == link);
		}
	}
}
