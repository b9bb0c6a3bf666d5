// Stand-in for the Windows Forms control suite that can't be had: an item of a gallery.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Ribbon {
	/// <summary>One item of a gallery.</summary>
	public class GalleryItem {
	}
}
