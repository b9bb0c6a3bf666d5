/*
 * Draws actions straight onto a GDI+ Graphics instead of recording them. When built from a
 * GdiDrawingSurfaceContext, actions draw through that context. Otherwise they draw through the
 * Graphics alone.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions;
using System.Drawing;
using System.Drawing.Drawing2D;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
	internal class GdiGraphicsActionContainer : IDrawingActionContainter {
		Graphics _Graphics;
		GdiDrawingSurfaceContext _Context;
		public GdiGraphicsActionContainer( Graphics graphics ) {
			_Graphics = graphics;
		}
		public GdiGraphicsActionContainer(GdiDrawingSurfaceContext context) {
			_Context = context;
			_Graphics = context.Graphics;
		}

		#region IDrawingActionContainter Members
		public void AddDrawingAction( DrawingAction action ) {
			if (_Context != null)
				action.Draw(_Context);
			else
				action.Draw(_Graphics);
		}
		public void BindProperty( Property p ) { }
		public object BeginContainer( Point location, Size size ) {
			// Graphics.BeginContainer takes the destination rectangle first, so the rectangle at
			// the location is the destination, and drawing at the origin lands at the location.
			// Coordinates are truncated to integers.
			var source = new Rectangle( (int)location.X, (int)location.Y, (int)size.Width, (int)size.Height );
			var destination = new Rectangle( 0, 0, (int)size.Width, (int)size.Height );
			return _Graphics.BeginContainer( source, destination, GraphicsUnit.Pixel );
		}
		public void EndContainer( object obj ) {
			// Anything that is not a GraphicsContainer, such as the null a recording container
			// returns, is ignored.
			GraphicsContainer container = obj as GraphicsContainer;
			if ( container != null )
				_Graphics.EndContainer( container );
		}
		/// <summary>
		/// The Graphics is disposed here, including one taken from a context or passed in by the
		/// caller.
		/// </summary>
		public void Close() {
			if ( _Graphics != null )
				_Graphics.Dispose();
			_Graphics = null;
		}
		#endregion


	}
}
