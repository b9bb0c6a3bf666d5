namespace DevExpress.CodeRush.Core {
	using System.Windows.Forms;

	/// <summary>
	/// The Windows Forms surface of a CodeRush tool window pane (DxToolWindow.Window): the
	/// plug-in's control is added to it and docked to fill it.
	/// </summary>
	public class ToolWindowShim : UserControl {
	}
}
