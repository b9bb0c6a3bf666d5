// Stand-in for the Windows Forms control suite that can't be had: the buttons of a button editor's view info.
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>The buttons on one side of a button editor, as laid out.</summary>
	public class EditorButtonObjectCollection : List<EditorButtonObjectInfoArgs> {
	}
}
