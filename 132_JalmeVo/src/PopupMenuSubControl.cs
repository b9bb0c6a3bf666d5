/*
 * Sub-menu form whose view info is a PopupMenuSubControlViewInfo built from its bar manager, the
 * controller's paint-style draw parameters and the form itself.
 */
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace JalmeVo {
	public class PopupMenuSubControl : SubMenuControlForm {
		public PopupMenuSubControl(BarManager manager, Control control)
			: base(manager, control) {
		}
		protected override ControlFormViewInfo CreateViewInfo() {
			return new PopupMenuSubControlViewInfo(Manager, Manager.GetController().PaintStyle.DrawParameters, this);
		}
	}
}
