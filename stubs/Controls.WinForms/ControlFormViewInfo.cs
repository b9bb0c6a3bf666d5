// Stand-in for the control suite's view info of a popup form (not served by any registry): the
// width of its border and the room between the border and the links, as the bar draw
// parameters give them.
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class ControlFormViewInfo {
		public ControlFormViewInfo(BarManager manager, BarDrawParameters drawParameters, ControlForm form) {
			Manager = manager;
			DrawParameters = drawParameters ?? new BarDrawParameters();
			Form = form;
		}
		public BarManager Manager { get; private set; }
		public BarDrawParameters DrawParameters { get; private set; }
		public ControlForm Form { get; private set; }
		public Size BorderSize { get { return CalcBorderSize(); } }
		public int GetContentIndent(BarIndent indent) { return CalcContentIndent(indent); }
		protected virtual Size CalcBorderSize() { return DrawParameters.PopupBorderSize; }
		protected virtual int CalcContentIndent(BarIndent indent) { return DrawParameters.PopupContentIndent; }
	}
}
