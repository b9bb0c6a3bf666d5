/*
 * Paints the small corner square between the editor's horizontal and vertical scrollbars. Each
 * render draws the visual objects into a fresh 17 by 17 memory bitmap cleared with the indicator
 * margin background, then MakePostpainting copies that bitmap onto the edit pane window at the
 * corner that GetLayerBounds computes. Nothing is copied while the pane, either scrollbar or the
 * target rectangle is empty.
 */
#pragma warning disable 1591

using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	class GdiRightBottomCornerLayer : DevExpress.ZenmeRix.Gdi.Margins.GdiMarginLayer {
		private Bitmap _MemoryBitmap;
		private Graphics _Graphics;

		public GdiRightBottomCornerLayer(TextView textView)
			: base(textView) {
		}
		protected override GdiDrawingSurfaceContext CreateDrawingContext(EditorPaintEventArgs e) {
			// Only the latest bitmap and its Graphics stay alive; the previous pair is disposed
			// before new ones are made.
			if (_Graphics != null)
				_Graphics.Dispose();
			if (_MemoryBitmap != null)
				_MemoryBitmap.Dispose();
			_MemoryBitmap = new Bitmap(17, 17);
			_Graphics = Graphics.FromImage(_MemoryBitmap);
			Color backColor = CodeRush.VSSettings.IndicatorMargin.BackgroundColor;
			_Graphics.Clear(backColor);

			return new GdiDrawingSurfaceContext(_Graphics, null);
		}
		protected override void MakePostpainting(System.Drawing.Graphics graphics, IVisualObjectHost visualObjectHost) {
			if (VsEditPane.IsEmpty) {
				return;
			}
			RecalculateChildWindowsIfNeeded();
			if (HorizontalScrollbar.IsEmpty || VerticalScrollbar.IsEmpty) {
				return;
			}

			Rectangle drawRect = GetLayerBounds();
			if (drawRect.IsEmpty) {
				return;
			}

			// The graphics passed in are not used; the bitmap goes straight onto a Graphics made
			// from the edit pane window handle.
			using (Graphics vsGraphics = Graphics.FromHwnd(VsEditPane))
				vsGraphics.DrawImage(_MemoryBitmap, drawRect, 0, 0, 17, 17, GraphicsUnit.Pixel);
		}

		#region GetPaintingBounds
		protected override Rect GetPaintingBounds(EditorPaintEventArgs e) {
			return new Rect(0, 0, 18, 18);
		}
		#endregion

		protected override Rectangle GetLayerBounds() {
			// The corner keeps the scrollbar's distance from the window edges: pane window right
			// 1000 and scrollbar right 983 give 17, so client right 990 yields x 973.
			int rightOffset = VsEditPane.WindowRect.Right - HorizontalScrollbar.WindowRect.Right;
			int bottomOffset = VsEditPane.WindowRect.Bottom - HorizontalScrollbar.WindowRect.Top;
			Point drawPoint = new Point(VsEditPane.ClientRect.Right - rightOffset, VsEditPane.ClientRect.Bottom - bottomOffset);
			return new Rectangle(drawPoint, new Size(17, 17));
		}
		public override string Name { get { return "CR_RightBottomCorner"; } }
	}
}
