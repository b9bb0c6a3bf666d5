// Stand-in for the Windows Forms control suite that can't be had: the drawing arguments of an adorner element.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Docking2010.Customization {
	/// <summary>What an adorner painter draws an element from.</summary>
	public abstract class AdornerElementInfoArgs {
	}
}
