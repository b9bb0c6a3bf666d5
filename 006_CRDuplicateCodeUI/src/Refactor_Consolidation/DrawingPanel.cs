/*
 * A flicker-free panel draws its document, the document's inheritance path and a red frame. With
 * no document, only the base painting happens.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.UserControls;

namespace Refactor_Consolidation
{
	public class DrawingPanel : FlickerFreePanel
	{

		public DrawingPanel()
		{
			Size = new Size(3000, 2000);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(Document == null)
			{
				return;
			}
			Document.Draw(e.Graphics);
			Document.DrawInheritancePath(e.Graphics);

			int paneOffset = Location.X;
			// Location.X is negative when the panel is scrolled, so drawing at -paneOffset keeps
			// the frame at the visible left edge.
			e.Graphics.DrawRectangle(Pens.Red, new Rectangle(-paneOffset, 0, Parent.Width - 10, Height-1));
		}

		public Refactor_Consolidation.ConsolidationHint.ConsolidationDocument Document { get; set; }
	}
}
