using System.Windows.Forms;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core
{
	public static partial class EditingExtensions
	{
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
