// Stand-in for the Windows Forms control suite that can't be had: the drawing arguments of an adorner element drawn apart from the UI thread.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Docking2010.Customization {
	/// <summary>What an adorner painter draws an element from, when the element is drawn asynchronously.</summary>
	public abstract class AsyncAdornerElementInfoArgs {
	}
}
