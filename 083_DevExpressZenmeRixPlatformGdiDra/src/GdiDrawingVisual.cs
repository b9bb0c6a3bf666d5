/*
 * Records the drawing actions a visual object produces and replays them onto a target container.
 * PreRender clears the list and renders the object into a GdiDrawingSurface over this instance, so
 * each action arrives through AddDrawingAction. Render re-records only when the object's size
 * differs from the last rendered size. It then draws the optional background bitmap and the
 * recorded actions inside a container placed at the current location. The location provider from
 * SetLocation is read by Render and the background and removal checks. Close drops the host,
 * object and actions and disposes the background bitmap.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions;
using System;
using System.Collections.Generic;
using System.Drawing;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
	internal class GdiDrawingVisual : IDrawingActionContainter {
		ILocationProvider _Location;
		GdiVisualObjectHost _Host;
		IVisualObject _Obj;
		List<DrawingAction> _Actions;
		/// <summary>
		/// Size and bounds captured at the last PreRender or Render: the size decides whether
		/// actions are recorded again, and the bounds join the next invalidated area.
		/// </summary>
		Size _RenderedSize = Size.Zero;
		Rect _RenderedBounds = Rect.Zero;
		/// <summary>
		/// Cached background rectangle where Rect.Empty means not computed yet, so an empty result
		/// is computed again on every call.
		/// </summary>
		Rect _ImageRect = Rect.Empty;
		/// <summary>
		/// Background bitmap fetched from the object once, reused afterwards and disposed by Close.
		/// </summary>
		Bitmap _BackgroundImage = null;
		public GdiDrawingVisual( GdiVisualObjectHost host,  IVisualObject obj ) {
			_Host = host;
			_Obj = obj;
			_Actions = new List<DrawingAction>();
		}
		void IDrawingActionContainter.AddDrawingAction( DrawingAction action ) {
			_Actions.Add( action );
		}
		#region IDrawingActionContainter Members
		void IDrawingActionContainter.BindProperty( Property p ) {
			// Each bound property gets its own provider tied to this visual, so setting the
			// property's value invalidates this visual.
			var provider = new GdiPropertyValueProvider( this );
			p.RegisterValueProvider( provider );
		}
		#endregion
		object IDrawingActionContainter.BeginContainer( Point location, Size size ) { return null; }
		void IDrawingActionContainter.EndContainer( object obj ) { }
		void IDrawingActionContainter.Close() { }
		/// <summary>
		/// Only a change in width or height forces re-recording; a move keeps the actions, since
		/// Render replays them inside a container placed at the location.
		/// </summary>
		bool NeedToRepaint( Size size ) {
			if ( size.Width != _RenderedSize.Width || size.Height != _RenderedSize.Height )
				return true;
			return false;
		}
		internal void PreRender() {
			// Cleared first so actions from a previous render are not replayed twice.
			_Actions.Clear();
			using ( IDrawingSurface surface = new GdiDrawingSurface( this ) ) {
				_Obj.Render( surface );
			}
			// Stored after rendering so the next Render compares the new size against it.
			_RenderedSize = _Obj.GetSize();
			_RenderedBounds = this.GetBounds();
		}
		internal bool IsOutsideViewBounds() {
			if ( _Obj == null ) return false;
			return _Obj.IsOutsideViewBounds();
		}
		void RenderBackground( IDrawingActionContainter container ) {
			IBackgroundRenderedObject backgroundObject = _Obj as IBackgroundRenderedObject;
			if ( backgroundObject == null )
				return;
			Rect rect = this.GetBackgroundImageRect();
			if (rect.IsEmpty)
				return;
			if ( _BackgroundImage == null ) {
				Image background = backgroundObject.GetImageFromRect( rect );
				_BackgroundImage = GdiUtils.ToGdiImage( background ) as Bitmap;
			}
			else {
				// The cached bitmap is drawn from its own origin into the background rectangle, at
				// that rectangle's width and height.
				DrawingAction action = new DrawImageAction( _BackgroundImage, (System.Drawing.RectangleF)GdiUtils.ToGdiRectangleF( rect ), new System.Drawing.RectangleF( 0, 0, (float)rect.Width, (float)rect.Height ) );
				container.AddDrawingAction( action );
			}
		}
		bool WasRemoved() {
			Point location = _Location.GetLocation();
			// A zero size or a location at the origin counts as removed.
			if(  _Obj.GetSize().IsZero || location.IsZero)
				return true;
			return false;
		}
		Rect GetBackgroundImageRect() {
			if ( _ImageRect == Rect.Empty )
				_ImageRect = this.GetBackgroundImageRectBase();
			return _ImageRect;
		}
		Rect GetBackgroundImageRectBase() {
			if ( WasRemoved() )
				return Rect.Empty;
			Point rectLocation = _Location.GetLocation();
			Size rectSize = _Obj.GetSize();
			if ( rectSize.IsZero || rectLocation.IsZero )
				return Rect.Empty;
			Rect rect = new Rect( rectLocation, rectSize );
			Rect boundingRect = this.GetBounds();
			// Inflated by the rounded-up width and height of the combined action bounds, so the
			// background area covers drawing that reaches past the object's own size.
			rect.Inflate( Math.Ceiling( boundingRect.Width ), Math.Ceiling( boundingRect.Height ) );
			IBackgroundRenderedObject backgroundObject = _Obj as IBackgroundRenderedObject;
			if ( backgroundObject != null ) {
				int clientWidth = backgroundObject.ClientWidth;
				int clientHeight = backgroundObject.ClientHeight;
				// Clipped to the client area: if Right exceeds a ClientWidth of 80 and X is 5,
				// Width becomes 75.
				if ( rect.Right > clientWidth )
					rect.Width = clientWidth - rect.X;
				if ( rect.Bottom > clientHeight )
					rect.Height = clientHeight - rect.Y;
				// A rectangle that starts at or beyond the client edge is left with no area and
				// reported as empty.
				if ( rect.Width <= 0 || rect.Height <= 0 )
					return Rect.Empty;
			}
			return rect;
		}
		internal void Render( IDrawingActionContainter container ){
			Size size = _Obj.GetSize();
			if ( this.NeedToRepaint( size ) )
				this.PreRender();
			Point location = _Location.GetLocation();
			// Background goes first so the recorded actions paint over it.
			RenderBackground( container );
			// The container maps drawing at the origin to the object's location, and finally makes
			// EndContainer run even if an action throws.
			object obj = container.BeginContainer( location, size );
			try {
				foreach ( DrawingAction action in _Actions )
					container.AddDrawingAction( action );
			}
			finally {
				container.EndContainer( obj );
			}
			// Stored so the next Invalidate also repaints the area the object covered now.
			_RenderedBounds = GetBounds();
		}
		Rect Ceiling( Rect rect ) {
			if ( rect.IsEmpty )
				return rect;
			double loc_x = rect.Location.X;
			double loc_y = rect.Location.Y;
			if ( loc_x < 0 )
				loc_x = -Math.Ceiling( -loc_x );
			else
				loc_x = Math.Ceiling( loc_x );
			if ( loc_y < 0 )
				loc_y = -Math.Ceiling( -loc_y );
			else
				loc_y = Math.Ceiling( loc_y );
			return new Rect( loc_x, loc_y, Math.Ceiling( rect.Width ), Math.Ceiling( rect.Height ) );
		}
		/// <summary>
		/// Starts from the object's rectangle at its location and merges each non-empty action
		/// rectangle shifted by that location. For an IVisualObjectSize object, the first action
		/// rectangle replaces the object rectangle rather than merging with it, so the object's own
		/// size does not widen the bounds. After Close, or before SetLocation, it returns empty.
		/// </summary>
		public Rect GetBounds() {
			if ( _Obj == null || _Location == null )
				return Rect.Empty;
			Point location = _Location.GetLocation();
			Size size = _Obj.GetSize();
			Rect rect = new Rect( location, size );
			bool useObjectSize = _Obj is IVisualObjectSize;
			if ( _Actions != null ) {
				foreach ( DrawingAction action in _Actions ) {
					Rect actionRect = action.GetBounds( size );
					if ( !actionRect.IsEmpty ) {
						actionRect = actionRect.Offset( location );
						if ( useObjectSize ) {
							rect = actionRect;
							useObjectSize = false;
						}
						else {                           
							rect = rect.Combine( actionRect );
						}
					}
				}
			}
			return rect;
		}
		/// <summary>
		/// After Close, GetBounds returns empty and Invalidate returns at once because the host is
		/// null.
		/// </summary>
		public void Close() {
			_Location = null;
			_Host = null;
			_Obj = null;
			if ( _Actions != null )
				_Actions.Clear();
			_Actions = null;
			if ( _BackgroundImage != null )
				_BackgroundImage.Dispose();
			_BackgroundImage = null;
		}
		/// <summary>
		/// When the object draws its own background and is still placed, it is rendered again
		/// straight onto its Graphics, and true tells the caller no host invalidation is needed. A
		/// removed object instead adds its last background rectangle to the caller's bounds through
		/// the ref parameter.
		/// </summary>
		bool InvalidateBackgroundRenderedObject(ref Rect bounds) {
			IBackgroundRenderedObject backgroundObject = _Obj as IBackgroundRenderedObject;
			if ( backgroundObject != null && !WasRemoved() ) {
				Graphics graphics = backgroundObject.Graphics as Graphics;
				if ( graphics != null ) {
					Region region = graphics.Clip;
					try {
						// Clipping is lifted so the whole render shows; finally restores the saved
						// region with Replace and disposes it.
						graphics.ResetClip();
						var g = new GdiGraphicsActionContainer( graphics );
						Render( g );
						return true;
					}
					finally {
						if ( region != null ) {
							graphics.SetClip( region, System.Drawing.Drawing2D.CombineMode.Replace );
							region.Dispose();
						}
					}
				}
			}
			if ( backgroundObject != null && WasRemoved() &&  !_ImageRect.IsEmpty ) {
					bounds = bounds.Combine( _ImageRect );
			}
			
			return false;
		}
		/// <summary>
		/// Repaints the union of the last rendered bounds and the current bounds, so both the old
		/// and the new place are refreshed. Empty bounds, or any exception, invalidate the whole
		/// host instead.
		/// </summary>
		public void Invalidate() {
			if ( _Host == null )
				return;
			Rect oldBounds = _RenderedBounds;
			Rect newBounds = GetBounds();
			try {
				if ( !oldBounds.IsEmpty )
					newBounds = newBounds.Combine( oldBounds );
				if ( !newBounds.IsEmpty ) {
					// A background object that was painted directly needs no host invalidation.
					if ( InvalidateBackgroundRenderedObject(ref newBounds) )
						return;
					_Host.Invalidate( newBounds );
				}
				else
					_Host.Invalidate();
			}
			catch {
				_Host.Invalidate();
			}
		}
		public void SetLocation( ILocationProvider location ) {
			_Location = location;
		}
		public IVisualObject VisualObject { get { return _Obj; } }
		internal void SetClipRegions(IClipRegionValidator validator) {
			if ( _Obj == null )
				return;
			_Obj.SetClipRegions(validator);
		}
	}
}
