/*
 * Lays out the theme-colors gallery group so that items below the first row sit lower than the
 * base layout would place them. The group height grows to leave room for that shift, and the
 * group's item factory makes sure every item gets the shifting view info.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ColorPick.Popup.Galleries {
	using System.Drawing;

	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon;
	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery;
	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.ViewInfo;

	class ThemeColorsCustomGalleryItemGroupViewInfo : GalleryItemGroupViewInfo {
		public static int ExtendedGroupSpaceBase { get { return 10; } }

		public ThemeColorsCustomGalleryItemGroupViewInfo(BaseGalleryViewInfo galleryInfo, GalleryItemGroup group) : base(galleryInfo, group) { }

		protected override Size CalcRealGroupSize(int itemMaxWidth, int height) {
			Size realGroupSize = base.CalcRealGroupSize(itemMaxWidth, height);
			// Only the height changes. With ExtendedGroupSpaceBase 10 and SecondColorGroupOffset
			// 6, a base height of 100 becomes 116.
			return new Size(realGroupSize.Width, realGroupSize.Height + ExtendedGroupSpace);
		}

		protected override GalleryItemViewInfo CreateItemViewInfo(GalleryItemGroupViewInfo groupInfo, GalleryItem item) {
			return new ThemeColorsCustomGalleryItemViewInfo(groupInfo, item);
		}

		protected virtual int ExtendedGroupSpace { get { return ExtendedGroupSpaceBase + ThemeColorsCustomGalleryItemViewInfo.SecondColorGroupOffset; } }
	}

	class ThemeColorsCustomGalleryItemViewInfo : GalleryItemViewInfo {
		public static int SecondColorGroupOffset { get { return 6; } }

		public ThemeColorsCustomGalleryItemViewInfo(GalleryItemGroupViewInfo group, GalleryItem item) : base(group, item) { }

		protected internal override void UpdateLayout(Point offset) {
			// Point is a struct, so this shifts only the copy passed to the base layout. Items in
			// row 0 keep their offset, and items in later rows move down 6.
			if(ShouldUseSecondColorGroupOffset) offset.Y += SecondColorGroupOffset;
			base.UpdateLayout(offset);
		}

		/// <summary>
		/// Row is zero-based here, so every row after the first counts.
		/// </summary>
		protected bool ShouldUseSecondColorGroupOffset { get { return Row > 0; } }
	}
}
