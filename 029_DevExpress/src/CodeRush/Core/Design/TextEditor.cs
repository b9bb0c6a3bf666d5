using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DevExpress.CodeRush.Core.Design
{
	/// <summary>
	/// Edits a text property (a hint, a command's text) in the property grid in a drop-down box of
	/// several lines; Enter starts a new line, and closing the box keeps the text.
	/// </summary>
	public class TextEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (editorService == null)
				return value;
			using (TextBox textBox = new TextBox())
			{
				textBox.Multiline = true;
				textBox.AcceptsReturn = true;
				textBox.AcceptsTab = true;
				textBox.WordWrap = true;
				textBox.ScrollBars = ScrollBars.Vertical;
				textBox.Size = new Size(250, 120);
				textBox.Text = value as string ?? string.Empty;
				editorService.DropDownControl(textBox);
				return textBox.Text;
			}
		}
	}
}
