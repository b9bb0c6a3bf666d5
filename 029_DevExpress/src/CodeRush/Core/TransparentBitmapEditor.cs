/*
 * Lets a property grid edit TransparentBitmap values. The Modal style makes the grid show a button
 * that calls EditValue, which asks for a .bmp file and wraps it in a new TransparentBitmap.
 * GetPaintValueSupported turns on PaintValue, which draws the current bitmap into the grid's small
 * preview box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region TransparentBitmapEditor
	internal class TransparentBitmapEditor : System.Drawing.Design.UITypeEditor {
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext aContext) {
			return UITypeEditorEditStyle.Modal;
		}
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext aContext,
										 IServiceProvider aProvider,
										 object aValue) {
			using (OpenFileDialog openImage = new OpenFileDialog()) {
				openImage.Title = "Open Bitmap";
				openImage.Filter = "Bitmaps (*.bmp)|*.bmp";
				openImage.FilterIndex = 0;
				openImage.AddExtension = true;
				if (openImage.ShowDialog() == DialogResult.OK)
					return new TransparentBitmap(new Bitmap(openImage.FileName));
				// If the dialog is cancelled, the base editor's result is returned, which is the
				// value passed in.
				return base.EditValue(aContext, aProvider, aValue);
			}
		}
		public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext aContext) {
			return true;
		}
		public override void PaintValue(PaintValueEventArgs ea) {
			// A null value, or one with no Bitmap, paints nothing.
			TransparentBitmap aBitmap = (TransparentBitmap)ea.Value;
			if (aBitmap == null || aBitmap.Bitmap == null) return;
			ea.Graphics.DrawImage(aBitmap.Bitmap, ea.Bounds);
		}
	}
	#endregion
}
