// Stand-in for the Windows Forms control suite that can't be had: the painter of an adorner's opaque layer.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Docking2010.Customization {
	/// <summary>Draws the opaque layer of an adorner element.</summary>
	public abstract class AdornerOpaquePainter {
	}
}
