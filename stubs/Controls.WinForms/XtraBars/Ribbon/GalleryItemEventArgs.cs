// Stand-in for the Windows Forms control suite that can't be had: the arguments of a gallery item's events.
using System;
using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery;

namespace DevExpress.ZenmeRix.Controls.XtraBars.Ribbon {
	/// <summary>The item an event is about, its gallery, and the ribbon link when the gallery is in a ribbon.</summary>
	public class GalleryItemEventArgs : EventArgs {
		public GalleryItemEventArgs(RibbonGalleryBarItemLink inRibbonGalleryLink, BaseGallery gallery, GalleryItem item) {
			InRibbonGalleryLink = inRibbonGalleryLink;
			Gallery = gallery;
			Item = item;
		}
		public RibbonGalleryBarItemLink InRibbonGalleryLink { get; private set; }
		public BaseGallery Gallery { get; private set; }
		public GalleryItem Item { get; private set; }
	}
}
