// Stand-in for the Windows Forms control suite that can't be had: the painter that measures an editor button.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	/// <summary>Measures an object a painter draws.</summary>
	public class ObjectPainter {
		/// <summary>The smallest bounds that show the button's text, with a border around it.</summary>
		public virtual Rectangle CalcObjectMinBounds(EditorButtonObjectInfoArgs button) {
			Size text = TextRenderer.MeasureText(button.Button.DisplayText, button.Appearance.Font);
			return new Rectangle(0, 0, text.Width + 6, text.Height + 4);
		}
	}
}
