/*
 * Hosts visual objects inside a WPF Panel: each added object is wrapped in a WpfDrawingVisualImpl,
 * rendered once into a new DrawingVisual through a WpfDrawingSurface, positioned with
 * Canvas.Left/Top and sized from the object, then appended both to the panel's children and to a
 * private list. The list and the children are addressed by the same index. The Render methods
 * re-draw the hosted objects onto a caller's surface, optionally only those whose placed rectangle
 * meets given bounds.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows.Media;
using System.Windows.Controls;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	class WpfVisualObjectHost: IVisualObjectHost {
		Panel _Container;
		List<WpfDrawingVisualImpl> _Visuals;
		public WpfVisualObjectHost(Panel container) {
			_Container = container;
			_Visuals = new List<WpfDrawingVisualImpl>();
		}

		void Render(IDrawingSurface surface, IVisualObject obj) {
			obj.Render(surface);
		}
		/// <summary>
		/// Drawing happens while the surface is open; the surface is disposed before the finished
		/// DrawingVisual is attached to the visual.
		/// </summary>
		DrawingVisual RenderVisualObj(WpfDrawingVisualImpl visualImpl, IVisualObject obj) {
			DrawingVisual drawingVisual = new DrawingVisual();
			using(WpfDrawingSurface surface = new WpfDrawingSurface(visualImpl, drawingVisual)) {
				this.Render(surface, obj);
			}
			visualImpl.AddDrawingVisual(drawingVisual);
			return drawingVisual;
		}
		WpfDrawingVisualImpl CreateVisual(IVisualObject obj) {
			WpfDrawingVisualImpl visual = new WpfDrawingVisualImpl(obj);
			this.RenderVisualObj(visual, obj);
			return visual;
		}

		void SetLocationAndSize(WpfDrawingVisualImpl visual, IVisualObject obj, ILocationProvider location) {
			Point point = location.GetLocation();
			// Canvas attached properties only take effect when the container lays out as a Canvas;
			// other panels ignore this position.
			Canvas.SetLeft(visual, point.X);
			Canvas.SetTop(visual, point.Y);
			Size size = obj.GetSize();
			visual.Width = size.Width;
			visual.Height = size.Height;
		}
		/// <summary>
		/// The rectangle comes from the Canvas position and size set in SetLocationAndSize, not
		/// from the visual's laid-out bounds.
		/// </summary>
		bool IsInView(WpfDrawingVisualImpl visual, Rect bounds) {
			if(visual == null) return false;
			double left = Canvas.GetLeft(visual);
			double top = Canvas.GetTop(visual);
			Rect visualRect = new Rect(left, top, visual.Width, visual.Height);
			return visualRect.IntersectsWith(bounds);
		}
		void RenderVisuals(IDrawingSurface surface, IEnumerable<WpfDrawingVisualImpl> visuals) {
			if(visuals == null) return;
			foreach(WpfDrawingVisualImpl visual in visuals)
				this.Render(surface, visual.VisualObject);
		}
		void RenderVisuals(IDrawingSurface surface, IEnumerable<WpfDrawingVisualImpl> visuals, Rect bounds) {
			if(visuals == null) return;
			foreach(WpfDrawingVisualImpl visual in visuals) {
				if(IsInView(visual, bounds)) this.Render(surface, visual.VisualObject);
			}
		}
		#region IVisualObjectHost Members

		public void Add(Point point, IVisualObject obj) {
			DefaultLocationProvider provider = new DefaultLocationProvider(point);
			this.Add(provider, obj);
		}
		/// <summary>
		/// Nothing stops the same object being added twice; lookups then find the first entry.
		/// </summary>
		public void Add(ILocationProvider location, IVisualObject obj) {
			WpfDrawingVisualImpl visual = this.CreateVisual(obj);
			this.SetLocationAndSize(visual, obj, location);
			_Container.Children.Add(visual);
			_Visuals.Add(visual);
		}

		public int FindDrawingVisual(IVisualObject obj) {
			if(_Visuals == null || _Visuals.Count == 0) return -1;
			Predicate<WpfDrawingVisualImpl> pred = delegate(WpfDrawingVisualImpl visual) {
				// On interface-typed operands == compares references.
				return visual != null && visual.VisualObject == obj;
			};
			return _Visuals.FindIndex(pred);
		}
		public bool Contains(IVisualObject obj) {
			int pos = this.FindDrawingVisual(obj);
			return pos >= 0;
		}
		public void Remove(IVisualObject obj) {
			int pos = this.FindDrawingVisual(obj);
			if(pos < 0) return;
			// The list index is reused for the panel's children, so the panel must hold only
			// visuals added here, in the same order.
			_Container.Children.RemoveAt(pos);
			_Visuals.RemoveAt(pos);
		}
		public void Clear() {
			_Container.Children.Clear();
			_Visuals.Clear();
		}

		public IEnumerable<IVisualObject> GetVisualObjects() {
			// Enumeration is lazy; adding or removing objects while it runs makes the list
			// enumerator throw.
			if(_Visuals == null || _Visuals.Count == 0) yield break;
			foreach(WpfDrawingVisualImpl visual in _Visuals)
				yield return visual.VisualObject;
		}
		public void Render(IDrawingSurface surface) {
			RenderVisuals(surface, _Visuals);
		}
		public void Render(IDrawingSurface surface, Rect bounds) {
			RenderVisuals(surface, _Visuals, bounds);
		}
		public int Count { get { return _Visuals == null ? 0 : _Visuals.Count; } }
		public void SetClipRegions(IClipRegionValidator validator) {
		}
		#endregion
	}
}
