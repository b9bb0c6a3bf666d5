using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// The panel that stands inside a code view and takes its mouse (and wheel) input; the clipboard
	/// history maps a click on one to the code view that holds it. 050's TextViewer draws and
	/// scrolls in one control, so no code view of the build holds one.
	/// </summary>
	public class WheelPanel : Panel {
	}
}
