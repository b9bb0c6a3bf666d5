// Stand-in for the control suite's colour editor (DevExpress.ZenmeRix.Controls.XtraEditors): only the
// members the parts call, over the Windows Forms colour dialog.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// An editor of a colour: a swatch of it with its name; a click opens the colour dialog unless
	/// the editor is read only. A change raises the properties' ColorChanged with the editor as sender.
	/// </summary>
	public class ColorPickEdit : BaseEdit {
		public ColorPickEdit() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetEditValue(Color.Empty);
			Size = new Size(100, 20);
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemColorPickEdit(); }
		public new RepositoryItemColorPickEdit Properties { get { return (RepositoryItemColorPickEdit)base.Properties; } }
		public Color Color {
			get { return EditValue is Color ? (Color)EditValue : Color.Empty; }
			set { EditValue = value; }
		}
		protected override void OnEditValueChanged() {
			base.OnEditValueChanged();
			Properties.RaiseColorChanged(this);
		}
		protected override void OnClick(EventArgs e) {
			base.OnClick(e);
			if(ReadOnly) return;
			using(ColorDialog dialog = new ColorDialog()) {
				dialog.Color = Color;
				if(dialog.ShowDialog(this) == DialogResult.OK) Color = dialog.Color;
			}
		}
		protected override void OnPaint(PaintEventArgs e) {
			e.Graphics.Clear(BackColor);
			Rectangle swatch = new Rectangle(2, 2, Math.Max(0, Height - 5), Math.Max(0, Height - 5));
			using(Brush b = new SolidBrush(Color)) e.Graphics.FillRectangle(b, swatch);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
			Rectangle text = new Rectangle(swatch.Right + 4, 0, Math.Max(0, Width - swatch.Right - 4), Height);
			TextRenderer.DrawText(e.Graphics, Color.IsEmpty ? string.Empty : Color.Name, Font, text, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}
}
