// Stand-in for the control suite's form of a popup or sub menu (not served by any registry): a
// popup form whose border and content indents its view info gives.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars.Forms {
	public class SubMenuControlForm : ControlForm {
		public SubMenuControlForm(BarManager manager, Control containedControl) : base(manager, containedControl) {
			ViewInfo = CreateViewInfo();
			Size border = ViewInfo.BorderSize;
			Padding = new Padding(border.Width + ViewInfo.GetContentIndent(BarIndent.Left), border.Height + ViewInfo.GetContentIndent(BarIndent.Top),
				border.Width + ViewInfo.GetContentIndent(BarIndent.Right), border.Height + ViewInfo.GetContentIndent(BarIndent.Bottom));
		}
		public ControlFormViewInfo ViewInfo { get; private set; }
		protected virtual ControlFormViewInfo CreateViewInfo() {
			BarAndDockingController controller = Manager != null ? Manager.GetController() : BarAndDockingController.Default;
			return new ControlFormViewInfo(Manager, controller.PaintStyle.DrawParameters, this);
		}
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Size border = ViewInfo.BorderSize;
			if(border.Width <= 0 && border.Height <= 0) return;
			using(Pen pen = new Pen(SystemColors.ControlDark))
				for(int i = 0; i < System.Math.Max(border.Width, border.Height); i++)
					e.Graphics.DrawRectangle(pen, i, i, Width - 1 - 2 * i, Height - 1 - 2 * i);
		}
	}
}
