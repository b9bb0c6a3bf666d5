// Stand-in for the control suite's colour editor settings (DevExpress.ZenmeRix.Controls.XtraEditors.Repository):
// only the members the parts call.
using System;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>The settings of a colour editor; a cell's editor made from them raises their ColorChanged.</summary>
	public class RepositoryItemColorPickEdit : RepositoryItem {
		public event EventHandler ColorChanged;
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemColorPickEdit source = item as RepositoryItemColorPickEdit;
			if(source != null) ColorChanged += source.ColorChanged;
		}
		internal void RaiseColorChanged(object sender) {
			if(ColorChanged != null) ColorChanged(sender, EventArgs.Empty);
		}
		public override string GetDisplayText(object editValue) {
			return editValue is System.Drawing.Color ? ((System.Drawing.Color)editValue).Name : base.GetDisplayText(editValue);
		}
		protected override BaseEdit CreateEditorCore() { return new ColorPickEdit(); }
	}
}
