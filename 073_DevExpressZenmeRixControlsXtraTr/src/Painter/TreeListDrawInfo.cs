/*
 * Bundles the graphics cache and bounds, passed to the GraphicsInfoArgs base, with the tree list
 * view info for painting.
 */
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Painter {
	using System.Drawing;
	using System.Drawing.Imaging;
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.Utils.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

	public class TreeListDrawInfo : GraphicsInfoArgs {
		TreeListViewInfo viewInfo;
		public TreeListDrawInfo(GraphicsCache graphicsCache, TreeListViewInfo viewInfo, Rectangle bounds) : base(graphicsCache, bounds) { 
			this.viewInfo = viewInfo;
		}
		/// <summary>
		/// Returns the view info given to the constructor; nothing in this class reassigns it.
		/// </summary>
		public virtual TreeListViewInfo ViewInfo { get { return viewInfo; } }
	}
}
