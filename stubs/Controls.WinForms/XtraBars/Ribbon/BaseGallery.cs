// Stand-in for the Windows Forms control suite that can't be had: a gallery (of a ribbon or of a gallery control).
namespace DevExpress.ZenmeRix.Controls.XtraBars.Ribbon.Gallery {
	/// <summary>A gallery of items.</summary>
	public abstract class BaseGallery {
	}
}
