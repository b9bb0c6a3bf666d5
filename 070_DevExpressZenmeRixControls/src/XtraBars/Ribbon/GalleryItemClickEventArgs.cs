/*
 * Gallery item click event arguments, adding no members beyond the base item event arguments.
 */
namespace DevExpress.ZenmeRix.Controls.XtraBars.Ribbon {
    using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery;

    public class GalleryItemClickEventArgs : GalleryItemEventArgs
    {
        /// <summary>
        /// Forwards the link, gallery and item unchanged to the base constructor.
        /// </summary>
        public GalleryItemClickEventArgs(RibbonGalleryBarItemLink inRibbonGalleryLink, BaseGallery gallery, GalleryItem item) : base(inRibbonGalleryLink, gallery, item)
        {
        }
    }
}
