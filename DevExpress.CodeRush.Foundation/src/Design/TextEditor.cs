using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DevExpress.CodeRush.Foundation.Design {
	/// <summary>
	/// Edits a text property (an action's description) in the property grid in a drop-down box of
	/// several lines; closing the box keeps the text.
	/// </summary>
	public class TextEditor : UITypeEditor {
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (editorService == null)
				return value;
			using (TextBox textBox = new TextBox { Multiline = true, AcceptsReturn = true, WordWrap = true, ScrollBars = ScrollBars.Vertical, Size = new Size(250, 120) }) {
				textBox.Text = value as string ?? string.Empty;
				editorService.DropDownControl(textBox);
				return textBox.Text;
			}
		}
	}
}
