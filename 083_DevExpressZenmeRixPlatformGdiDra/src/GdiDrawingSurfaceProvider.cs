/*
 * Builds a GDI drawing surface from a context, choosing by the exact static type argument. A
 * GdiDrawingVisual gets a surface that records actions. A Graphics or GdiDrawingSurfaceContext is
 * wrapped in a container that draws at once.
 */
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
	internal class GdiDrawingSurfaceProvider : IDrawingSurfaceProvider {
		public IDrawingSurface CreateDrawingSurface<T>(T context) {
			if ( typeof( T ) == typeof( GdiDrawingVisual ) )
				return new GdiDrawingSurface( context as GdiDrawingVisual );
			else if ( typeof( T ) == typeof( System.Drawing.Graphics ) ) {
				var container = new GdiGraphicsActionContainer( context as System.Drawing.Graphics );
				return new GdiDrawingSurface( container );
			}
			else if(typeof(T) == typeof(GdiDrawingSurfaceContext)){
				var container = new GdiGraphicsActionContainer(context as GdiDrawingSurfaceContext);
				return new GdiDrawingSurface(container);
			}
			// Any other type argument yields null, including a subclass of a listed type, because
			// typeof(T) is compared exactly.
			return null;
		}
	}
}
