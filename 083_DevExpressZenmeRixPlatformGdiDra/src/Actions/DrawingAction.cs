/*
 * Base class for the drawing steps here. Subclasses implement Draw(Graphics), may report bounds,
 * and can temporarily switch the smoothing mode and restore it.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing;
using System.Drawing.Drawing2D;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;


namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal abstract class DrawingAction {
		/// <summary>
		/// One saved slot per action, so a second change before restoring overwrites the original
		/// mode.
		/// </summary>
		SmoothingMode _SavedMode;
		public abstract void Draw(Graphics g);
		protected void AntiAlias(Graphics g) {
			ChangeSmoothingMode(g, SmoothingMode.AntiAlias);
		}
		protected void ChangeSmoothingMode(Graphics g, SmoothingMode mode) {
			_SavedMode = g.SmoothingMode;
			if(_SavedMode == mode) return;
			g.SmoothingMode = mode;
		}
		protected void RestoreSmoothingMode(Graphics g) {
			if(_SavedMode == g.SmoothingMode) return;
			g.SmoothingMode = _SavedMode;
		}
		public virtual Rect GetBounds(Size size) {
			return Rect.Empty;
		}
		/// <summary>
		/// This overload forwards to the Graphics one. A subclass that needs more than the
		/// Graphics, such as the text overlay, overrides it instead.
		/// </summary>
		public virtual void Draw(GdiDrawingSurfaceContext context) {
			this.Draw(context.Graphics);
		}
	}
}
