using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core
{
	public static partial class EditingExtensions
	{
		/// <summary>Wraps the element, with its documentation and region, in the header and footer lines (a region's #region and #endregion), in its document.</summary>
		public static void AddHeaderFooter(this LanguageElement element, string header, string footer, bool selectText)
		{
			TextDocument document = element == null ? null : SearcherHelper.GetTextDocument(element.FileNode);
			if (document != null)
				document.AddHeaderFooter(element, new string[] { header }, new string[] { footer }, selectText);
		}
		/// <summary>Shows the context menu at the point of the view's client area, where the view can show one.</summary>
		public static void ShowMenu(this TextView view, ContextMenu menu, int clientX, int clientY)
		{
			IGdiTextView gdiView = view as IGdiTextView;
			if (gdiView != null)
				gdiView.ShowMenu(menu, clientX, clientY);
		}

		/// <summary>Wraps the element, with its documentation and region, in the header lines above and the footer lines below it (a region's #region and #endregion, with blank lines inside), in its document.</summary>
		public static void AddHeaderFooter(this LanguageElement element, string[] header, string[] footer, bool selectText)
		{
			TextDocument document = element == null ? null : SearcherHelper.GetTextDocument(element.FileNode);
			if (document != null)
				document.AddHeaderFooter(element, header, footer, selectText);
		}
		/// <summary>Collapses the region in its document's active view when it is expanded there, and expands it when collapsed (the view's outlining of the region's range).</summary>
		public static void ToggleCollapsedState(this RegionDirective region)
		{
			TextDocument document = region == null ? null : SearcherHelper.GetTextDocument(region.FileNode);
			if (document == null)
				return;
			CollapsibleRegion collapsible = document.GetCollapsibleRegion(region, document.ActiveView);
			if (collapsible == null)
				return;
			if (collapsible.Collapsed)
				collapsible.Expand();
			else
				collapsible.Collapse();
		}

		/// <summary>Shows the context menu under the tile's bottom left corner, in the view's client area, where the view can show one.</summary>
		public static void ShowMenu(this TextView view, ContextMenu menu, TileVisual tile)
		{
			if (view == null || tile == null)
				return;
			Rect bounds = tile.Bounds;
			view.ShowMenu(menu, (int)bounds.Left, (int)bounds.Bottom);
		}
	}
}
