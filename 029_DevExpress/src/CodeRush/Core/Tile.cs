/*
 * Represents a rectangular hot area in an editor text view that carries an arbitrary object and
 * passes its mouse and cursor events on to an owning event hub. The tile can also ask its view to
 * repaint it. The hub receives an event only when its matching Handles flag is set. Equality and
 * hashing use the bounds alone.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
	public class Tile {
		private System.Drawing.Rectangle _Bounds;
		private object _Object;
		private CoreEventHub _Owner;
		private TextView _TextView;


		#region Constructors
		public Tile(CoreEventHub owner, Rectangle bounds, object obj) {
			_Bounds = bounds;
			_Object = obj;
			_Owner = owner;
		}
		#endregion

		#region Methods

		#region Public
		public void Invalidate() {
			// The as-cast yields null when no view has been attached through SetTextView or the
			// view is not a GDI view, and then nothing is repainted.
			IGdiTextView gdiView = _TextView as IGdiTextView;
			if (gdiView != null)
				gdiView.Invalidate(_Bounds);
		}
		#endregion 
		#region Internal
		/// <summary>
		/// Each On method checks the owner's flag so hubs without a listener skip the call; with a
		/// null owner the event is dropped.
		/// </summary>
		internal void OnSetCursor(EditorSetCursorEventArgs ea) {
			if (_Owner != null && _Owner.HandlesTileSetCursor)
				_Owner.OnTileSetCursor(this, ea);
		}
		internal void OnMouseDown(EditorMouseEventArgs ea) {
			if (_Owner != null && _Owner.HandlesTileMouseDown)
				_Owner.OnTileMouseDown(this, ea);
		}
		internal void OnDoubleClick(EditorMouseEventArgs ea) {
			if (_Owner != null && _Owner.HandlesTileDoubleClick)
				_Owner.OnTileDoubleClick(this, ea);
		}
		internal void OnMouseEnter() {
			if (_Owner != null && _Owner.HandlesTileMouseEnter)
				_Owner.OnTileMouseEnter(this);
		}
		internal void OnMouseLeave() {
			if (_Owner != null && _Owner.HandlesTileMouseLeave)
				_Owner.OnTileMouseLeave(this);
		}
		internal void SetTextView(TextView textView) {
			_TextView = textView;
		}
		#endregion 

		#endregion

		#region Members
		public Rectangle Bounds {
			get { return _Bounds; }
			set { _Bounds = value; }
		}
		public object Object {
			get { return _Object; }
			set { _Object = value; }
		}
		public CoreEventHub Owner {
			get { return _Owner; }
			set { _Owner = value; }
		}
		public TextView TextView {
			get { return _TextView; }
		}

		#endregion

		#region Operators
		public override int GetHashCode() {
			return _Bounds.GetHashCode();
		}

		public static implicit operator Rectangle(Tile tile) {
			return tile._Bounds;
		}

		/// <summary>
		/// Tiles compare by bounds: two tiles at (0,0,10,10) holding different objects are equal.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null) return false;
			return obj is Tile && Equals((Tile) obj);
		}

		public bool Equals(Tile tile) {
			if ((object)tile == null) return false;

			if (tile.Bounds == Bounds)
				return true;

			if ((object)tile == (object)this)
				return true;

			return false;
		}

		/// <summary>
		/// Casting to object keeps the null checks from calling this operator again; two null tiles
		/// are equal, and a null tile never equals a non-null one.
		/// </summary>
		public static Boolean operator ==(Tile tile1, Tile tile2) {
			if ((object)tile1 == null) return (object)tile2 == null;
			return tile1.Equals(tile2);
		}

		public static Boolean operator !=(Tile tile1, Tile tile2) {
			return !(tile1 == tile2);
		}
		#endregion
	}
}
