// Stand-in for the Windows Forms control suite that can't be had: the painter of a button editor's buttons, on System.Drawing.
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
	/// <summary>Draws the buttons a view info has laid out.</summary>
	public class ButtonEditPainter {
		public void Draw(ButtonEditViewInfo viewInfo, GraphicsCache cache) {
			foreach (EditorButtonObjectCollection buttons in new[] { viewInfo.LeftButtons, viewInfo.RightButtons })
				foreach (EditorButtonObjectInfoArgs info in buttons) {
					info.Cache = cache;
					DrawButton(viewInfo, info);
				}
		}
		protected virtual void DrawButton(ButtonEditViewInfo viewInfo, EditorButtonObjectInfoArgs info) {
			ControlPaint.DrawButton(info.Graphics, info.Bounds, info.Button.Enabled ? ButtonState.Normal : ButtonState.Inactive);
			info.Appearance.DrawString(info.Cache, info.Button.DisplayText, info.Bounds);
		}
	}
}
