/*
 * Bundles a normal painter, an opaque painter and their info args into one read-only record, and
 * the two shorter constructors delegate to the three-argument one.
 */
namespace DevExpress.ZenmeRix.Controls.XtraBars.Docking2010.Customization {
    public sealed class AdornerElementInfo {
        AdornerPainter painterCore;
        AdornerOpaquePainter opaquePainterCore;
        AdornerElementInfoArgs infoArgsCore;
        /// <summary>
        /// Stores the arguments as given without null checks, and no member reassigns the fields
        /// afterward.
        /// </summary>
        public AdornerElementInfo(AdornerPainter painter, AdornerOpaquePainter opaquePainter, AdornerElementInfoArgs info) {
            this.painterCore = painter;
            this.opaquePainterCore = opaquePainter;
            this.infoArgsCore = info;
        }
        /// <summary>
        /// Painter stays null, so only OpaquePainter and InfoArgs are set.
        /// </summary>
        public AdornerElementInfo(AdornerOpaquePainter opaquePainter, AdornerElementInfoArgs info): this(null, opaquePainter, info) {
        }
        /// <summary>
        /// OpaquePainter stays null here.
        /// </summary>
        public AdornerElementInfo(AdornerPainter painter, AdornerElementInfoArgs info): this(painter, null, info) {
        }
        public AdornerPainter Painter {
            get { return painterCore; }
        }
        public AdornerOpaquePainter OpaquePainter {
            get { return opaquePainterCore; }
        }
        public AdornerElementInfoArgs InfoArgs { get { return infoArgsCore; } }
    }
}
