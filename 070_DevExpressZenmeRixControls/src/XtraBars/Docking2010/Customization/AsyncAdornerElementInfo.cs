/*
 * Bundles a painter, an opaque painter and info args; each is set only by a constructor and read
 * back through getter-only properties.
 */
namespace DevExpress.ZenmeRix.Controls.XtraBars.Docking2010.Customization {
	public sealed class AsyncAdornerElementInfo {
		private AdornerPainter painterCore;
		private AdornerOpaquePainter opaquePainterCore;
		private AsyncAdornerElementInfoArgs infoArgsCore;
		public AsyncAdornerElementInfo(AdornerPainter painter, AdornerOpaquePainter opaquePainter,
			AsyncAdornerElementInfoArgs info) {
			this.painterCore = painter;
			this.opaquePainterCore = opaquePainter;
			this.infoArgsCore = info;
		}
		/// <summary>
		/// Chains with a null painter, so Painter returns null for objects built here.
		/// </summary>
		public AsyncAdornerElementInfo(AdornerOpaquePainter opaquePainter,
			AsyncAdornerElementInfoArgs info)
			: this(null, opaquePainter, info) {
		}
		/// <summary>
		/// Chains with a null opaque painter, so OpaquePainter returns null for objects built here.
		/// </summary>
		public AsyncAdornerElementInfo(AdornerPainter painter, AsyncAdornerElementInfoArgs info) : this(painter, null, info) {
		}
		#region Properties
		public AdornerPainter Painter {
			get { return painterCore; }
		}
		public AdornerOpaquePainter OpaquePainter {
			get { return opaquePainterCore; }
		}
		public AsyncAdornerElementInfoArgs InfoArgs {
			get { return infoArgsCore; }
		}
		#endregion
	}
}
