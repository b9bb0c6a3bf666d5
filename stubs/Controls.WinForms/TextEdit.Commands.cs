// Stand-in for the control suite's text editor (not served): its clipboard and undo commands, handed to the inner text box.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public partial class TextEdit {
		public bool CanUndo { get { return MaskBox.CanUndo; } }
		public void Undo() { MaskBox.Undo(); }
		public void Cut() { MaskBox.Cut(); }
		public void Copy() { MaskBox.Copy(); }
		public void Paste() { MaskBox.Paste(); }
	}
}
