/*
 * Keeps an ordered list of drawing visuals, one per visual object added, and renders them into a
 * surface that implements IDrawingActionContainter; other surfaces get nothing drawn. Add wraps
 * the object in a new GdiDrawingVisual, calls PreRender on it, gives it a location, stores it and
 * invalidates it. Remove and Clear invalidate and close visuals as they leave the list. Lookups
 * find the first visual whose VisualObject is the given object. Host-wide invalidation requests
 * are forwarded to the listener given at construction.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    using System.Collections;
    using System.Collections.Generic;
    using DevExpress.ZenmeRix.Platform.Drawing;
    using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions;
    class GdiVisualObjectHost : IVisualObjectHost {
        IInvalidationListener _Listener;
        /// <summary>
        /// List order is render order: visuals are drawn in the sequence they were added.
        /// </summary>
        List<GdiDrawingVisual> _Children = new List<GdiDrawingVisual>();

        public GdiVisualObjectHost(IInvalidationListener listener) {
            _Listener = listener;
        }

        GdiDrawingVisual CreateDrawingVisualForObject(IVisualObject obj) {
            var visual = new GdiDrawingVisual(this, obj);
            visual.PreRender();
            
            return visual;
        }

        bool IsInView(GdiDrawingVisual visual, Rect bounds) {
            if(visual == null)
                return false;
            if(visual.IsOutsideViewBounds())
                return false;
            return visual.GetBounds().IntersectsWith(bounds);
        }

        void RenderVisuals(IDrawingSurface surface, IEnumerable<GdiDrawingVisual> visuals) {
            if(visuals == null) return;
            var container = surface as IDrawingActionContainter;
            if(container == null) return;
            foreach(var visual in visuals)
                visual.Render(container);

        }

        /// <summary>
        /// Draws only visuals that pass IsInView; an exception thrown by one visual's Render is
        /// caught and dropped, so the remaining visuals in the list still draw.
        /// </summary>
        void RenderVisuals(IDrawingSurface surface, IEnumerable<GdiDrawingVisual> visuals, Rect bounds) {
            if(visuals == null) return;
            var container = surface as IDrawingActionContainter;
            if(container == null) return;
            foreach(var visual in visuals) {
                if(IsInView(visual, bounds)) {
                    try {
                        visual.Render(container);
                    }
                    catch {
                    }
                }
            }
        }

        /// <summary>
        /// Each visual is invalidated before it is closed; the list itself is left untouched, so
        /// Clear empties it afterwards.
        /// </summary>
        void InvalidateAndCloseVisuals() {
            foreach(var visual in _Children) {
                visual.Invalidate();
                visual.Close();
            }
        }

        public void Add(Point point, IVisualObject obj) {
            var provider = new DefaultLocationProvider(point);
            Add(provider, obj);
        }

        /// <summary>
        /// No duplicate check is made, so adding the same object twice stores two visuals;
        /// FindDrawingVisual and Remove then see only the first of them.
        /// </summary>
        public void Add(ILocationProvider point, IVisualObject obj) {
            var visual = CreateDrawingVisualForObject(obj);
            if(visual == null) return;
            visual.SetLocation(point);
            _Children.Add(visual);
            visual.Invalidate();
        }

        /// <summary>
        /// Returns the index of the first visual wrapping obj, or -1 when the list is empty or has
        /// no match.
        /// </summary>
        public int FindDrawingVisual(IVisualObject obj) {
            if(_Children == null || _Children.Count == 0)
                return -1;
            return _Children.FindIndex(gdiVisual => gdiVisual != null && gdiVisual.VisualObject == obj);
        }
        
        public bool Contains(IVisualObject obj) {
            var index = FindDrawingVisual(obj);
            return index >= 0;
        }

        public void Remove(IVisualObject obj) {
            var index = FindDrawingVisual(obj);
            if(index < 0) return;
            var visual = _Children[index];
            // The visual is invalidated while it is still in the list, then removed, then closed.
            visual.Invalidate();
            _Children.RemoveAt(index);
            visual.Close();
        }

        public void Clear() {
            InvalidateAndCloseVisuals();
            _Children.Clear();
        }

        public IEnumerable<IVisualObject> GetVisualObjects() {
            if(_Children == null || _Children.Count == 0)
                yield break;
            foreach(var visual in _Children)
                yield return visual.VisualObject;
        }

        public void Render(IDrawingSurface surface) {
            var container = surface as IDrawingActionContainter;
            if(container == null) return;
            foreach(var visual in _Children)
                visual.Render(container);
        }

        /// <summary>
        /// Unlike Render(surface), this skips visuals that are null, flagged as outside the view
        /// bounds, or whose bounds do not intersect the given rectangle.
        /// </summary>
        public void Render(IDrawingSurface surface, Rect bounds) {
            RenderVisuals(surface, _Children, bounds);
        }

        public void SetClipRegions(IClipRegionValidator validator) {
            if(validator == null) return;
            if(_Children == null || _Children.Count == 0) return;
            foreach(var visual in _Children)
                visual.SetClipRegions(validator);
        }

        public void Invalidate() {
            if(_Listener != null)
                _Listener.Invalidate();
        }

        public void Invalidate(Rect rect) {
            if(_Listener != null)
                _Listener.Invalidate(rect);
        }

        public int Count {
            get { return _Children == null ? 0 : _Children.Count; }
        }
    }
}
