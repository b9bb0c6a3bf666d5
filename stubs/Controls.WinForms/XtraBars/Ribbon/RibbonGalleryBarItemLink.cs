// Stand-in for the Windows Forms control suite that can't be had: the link of a gallery shown in a ribbon.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Ribbon {
	/// <summary>The link through which a ribbon shows a gallery.</summary>
	public class RibbonGalleryBarItemLink {
	}
}
