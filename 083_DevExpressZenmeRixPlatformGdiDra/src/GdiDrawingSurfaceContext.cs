/*
 * Bundles the GDI+ Graphics to draw on with an optional overlay text provider. Both are fixed at
 * construction and exposed read-only.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    public class GdiDrawingSurfaceContext {
        Graphics _Graphics;
        IOverlayTextProvider _IOverlayTextProvider;

        /// <summary>
        /// A context with no overlay text provider, for surfaces that draw no overlay text.
        /// </summary>
        public GdiDrawingSurfaceContext(Graphics graphics)
            : this(graphics, null) {
        }

        /// <summary>
        /// Neither argument is checked, so a null Graphics is stored as is.
        /// </summary>
        public GdiDrawingSurfaceContext(Graphics graphics, IOverlayTextProvider overlayTextProvider) {
            this._Graphics = graphics;
            this._IOverlayTextProvider = overlayTextProvider;
        }

        public Graphics Graphics {
            get {
                return _Graphics;
            }
        }

        public IOverlayTextProvider OverlayTextProvider {
            get {
                return _IOverlayTextProvider;
            }
        }
    }
}
