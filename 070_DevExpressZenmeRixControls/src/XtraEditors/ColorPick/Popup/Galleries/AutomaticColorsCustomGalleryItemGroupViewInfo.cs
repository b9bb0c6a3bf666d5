/*
 * Gives the automatic-colors gallery group its own item view infos, each reporting a fixed height
 * from CustomGalleriesConstants. The group overrides the item factory so every item it lays out
 * uses the custom type, which also exposes the GalleryControl hosting its gallery.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ColorPick.Popup.Galleries {
	using System.Windows.Forms;
	
	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon;
	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery;
	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.ViewInfo;

	class AutomaticColorsCustomGalleryItemGroupViewInfo : GalleryItemGroupViewInfo {
		public AutomaticColorsCustomGalleryItemGroupViewInfo(BaseGalleryViewInfo galleryInfo, GalleryItemGroup group) : base(galleryInfo, group) { }

		protected override GalleryItemViewInfo CreateItemViewInfo(GalleryItemGroupViewInfo groupInfo, GalleryItem item) {
			return new AutomaticColorsCustomGalleryItemViewInfo(groupInfo, item);
		}
	}

	class AutomaticColorsCustomGalleryItemViewInfo : GalleryItemViewInfo {
		public AutomaticColorsCustomGalleryItemViewInfo(GalleryItemGroupViewInfo groupInfo, GalleryItem item) : base(groupInfo, item) { }
		public override int GetItemHeight() {
			return CustomGalleriesConstants.SignletonItemGalleryHeight;
		}
		protected internal GalleryControl GalleryControl {
			get {
				// Assumes the gallery is a StandaloneGallery whose owner is a GalleryControl;
				// either direct cast throws InvalidCastException otherwise.
				Control control = ((StandaloneGallery) Gallery).OwnerControl;
				return (GalleryControl) control;
			}
		}
	}
}
