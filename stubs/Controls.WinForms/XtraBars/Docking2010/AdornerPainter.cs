// Stand-in for the Windows Forms control suite that can't be had: the painter of an adorner element.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Docking2010.Customization {
	/// <summary>Draws an adorner element over a docking view.</summary>
	public abstract class AdornerPainter {
	}
}
