// Stand-in for the Windows Forms control suite that can't be had: what a painter draws one editor button with.
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
	/// <summary>One button of a button editor: the button, its bounds and the editor's background.</summary>
	public partial class EditorButtonObjectInfoArgs {
		public EditorButtonObjectInfoArgs(EditorButton button, AppearanceObject backAppearance) {
			Button = button;
			BackAppearance = backAppearance;
		}
		public EditorButton Button { get; private set; }
		public AppearanceObject Appearance { get { return Button.Appearance; } }
		public AppearanceObject BackAppearance { get; private set; }
		public GraphicsCache Cache { get; set; }
		public Graphics Graphics { get { return Cache == null ? null : Cache.Graphics; } }
		public Rectangle Bounds { get; set; }
	}
}
