/*
 * Adapts a text-view adornment to a visual object. Render computes the geometry, converts it with
 * ToLocation and hands it to the two-argument Render, which subclasses override to draw. GetSize
 * uses the unconverted geometry. IsOutsideViewBounds reports whether the element's lines fall
 * wholly above or wholly below the view's visible lines. Removing the visual raises VisualRemoved.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
	public abstract class VisualObjectAdornment : TextViewAdornment, IVisualObject {
		public VisualObjectAdornment(IElementFrame frame)
			: base(string.Empty, frame) {
		}

		public VisualObjectAdornment(string feature, IElementFrame frame)
			: base(feature, frame) {
		}

		/// <summary>
		/// The binding is accepted either directly as a view frame or through a tile frame's base
		/// frame. Anything else yields null.
		/// </summary>
		private IViewElementFrame GetViewElementFrameBinding() {
			IViewElementFrame viewElementFrame = Binding as IViewElementFrame;
			if (viewElementFrame != null)
				return viewElementFrame;

			TileElementFrame tileElementFrame = Binding as TileElementFrame;
			if (tileElementFrame != null)
				return tileElementFrame.GetBaseFrame() as IViewElementFrame;

			return null;
		}

		public virtual void Render(IDrawingSurface context) {
			ElementFrameGeometry geometry = CalculateGeometry();
			geometry = geometry.ToLocation();
			Render(context, geometry);
		}

		public virtual void Render(IDrawingSurface context, ElementFrameGeometry geometry) {
		}

		public virtual Size GetSize() {
			ElementFrameGeometry geometry = CalculateGeometry();
			return geometry.Size;
		}

		public virtual void SetClipRegions(IClipRegionValidator validator) {
		}

		public virtual bool IsOutsideViewBounds() {
			IViewElementFrame viewElementFrame = GetViewElementFrameBinding();
			// Without a view frame, a view or a non-empty range, the element counts as inside the
			// bounds.
			if (viewElementFrame == null)
				return false;

			TextView view = viewElementFrame.TextView;
			if (view == null || viewElementFrame.Range.IsEmpty)
				return false;

			int viewTopLine = view.TopLine;
			int viewBottomLine = view.BottomLine;

			SourceRange range = viewElementFrame.Range.LogicalRange;
			// The bottom variable holds the start line and the top variable holds the end line.
			// Each test checks both lines, so this naming does not change the result.
			int elementBottomLine = range.Start.Line;
			int elementTopLine = range.End.Line;

			if (elementBottomLine < viewTopLine && elementTopLine < viewTopLine)
				return true;
			else if (elementTopLine > viewBottomLine && elementBottomLine > viewBottomLine)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Tells whoever shows the visual (IMouseSensitive.VisualRemoved) that it is gone.
		/// </summary>
		public override void OnRemoveVisual() {
			base.OnRemoveVisual();
			// The handler is copied to a local so that an unsubscribe after the null check cannot
			// leave a null to invoke.
			EventHandler handler = VisualRemoved;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		public event EventHandler VisualRemoved;

		public virtual bool IsHitTestVisible {
			get {
				return true;
			}
		}
	}
}
