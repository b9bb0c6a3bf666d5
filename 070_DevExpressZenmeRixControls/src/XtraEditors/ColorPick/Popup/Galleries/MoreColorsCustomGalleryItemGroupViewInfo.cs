/*
 * Makes the more-colors gallery group build its items as a custom view info type. That type
 * reports the same fixed height, CustomGalleriesConstants.SignletonItemGalleryHeight, in place of
 * the base item height calculation.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ColorPick.Popup.Galleries {

	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon;
	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.ViewInfo;

	class MoreColorsCustomGalleryItemGroupViewInfo : GalleryItemGroupViewInfo {

		public MoreColorsCustomGalleryItemGroupViewInfo(BaseGalleryViewInfo galleryInfo, GalleryItemGroup group) : base(galleryInfo, group) { }

		protected override GalleryItemViewInfo CreateItemViewInfo(GalleryItemGroupViewInfo groupInfo, GalleryItem item) {
			return new MoreColorsCustomGalleryItemViewInfo(groupInfo, item);
		}
	}

	class MoreColorsCustomGalleryItemViewInfo : GalleryItemViewInfo {
		public MoreColorsCustomGalleryItemViewInfo(GalleryItemGroupViewInfo groupInfo, GalleryItem item) : base(groupInfo, item) { }
		/// <summary>
		/// Returns the constant no matter what the item shows.
		/// </summary>
		public override int GetItemHeight() { return CustomGalleriesConstants.SignletonItemGalleryHeight; }
	}
}
