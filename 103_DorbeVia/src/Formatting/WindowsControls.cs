/*
 * Check edit classes in which only a press on the check glyph reaches the editor's normal
 * mouse-down handling, plus a repository item that hands out one such editor.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;


namespace DorbeVia.Formatting
{
	public class CustomRepositoryItemCheckEdit : RepositoryItemCheckEdit
	{
		/// <summary>
		/// Every call returns the same editor object, which was created together with the
		/// repository item.
		/// </summary>
		public override BaseEdit CreateEditor() => _Editor;
		private CheckEditClickByGlyph _Editor = new CheckEditClickByGlyph();
	}

	public class CheckEditClickByGlyph : CheckEdit
	{
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			CheckEditViewInfo ei = (CheckEditViewInfo) base.GetViewInfo();
			Rectangle r1 = ei.CheckInfo.GlyphRect;
			Rectangle r2 = new Rectangle(new Point(0, 0), this.Size);
			// A press inside the control but off the glyph is swallowed. Presses on the glyph, or
			// outside the control's own size, go on to the base handler.
			if (!r1.Contains(e.Location) && r2.Contains(e.Location))
				return;
			base.OnMouseDown(e);
		}
	}
}
