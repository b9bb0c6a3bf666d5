/*
 * Spin editor parts for showing a caption button next to the first button. The painter draws the
 * first button normally and any other button as plain caption text on the background color. The
 * view info sets the second button's width to whatever the client width leaves after the first
 * button's minimum width and the text "9999".
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;

namespace DorbeVia.Formatting
{
	public class PainterWithCaption : ButtonEditPainter
	{
		protected override void DrawButton(ButtonEditViewInfo viewInfo, EditorButtonObjectInfoArgs info)
		{
			if (info.Button.Index == 0)
				base.DrawButton(viewInfo, info);
			else {
				// Buttons after the first get no button frame: the bounds are filled with the back
				// color and the caption is drawn 3 pixels in from the left.
				using (SolidBrush brush = new SolidBrush(info.BackAppearance.BackColor))
					info.Graphics.FillRectangle(brush, info.Bounds);
				Rectangle r = info.Bounds;
				r.X += 3;
				info.Appearance.DrawString(info.Cache, info.Button.Caption, r);
			}
		}
	}
	public class SpinEditWithCaption : SpinEdit
	{
		/// <summary>
		/// A static constructor runs before the first instance is created, so registration is done
		/// by then.
		/// </summary>
		static SpinEditWithCaption()
		{
			RepositoryItemSpinEditWithCaption.Register();
		}
		public override string EditorTypeName => "MySpinEdit";
		/// <summary>
		/// Gives null when the base Properties is some other repository item type.
		/// </summary>
		public RepositoryItemSpinEditWithCaption Properties => ((base.Properties as RepositoryItemSpinEditWithCaption));
	}

	public class SpinEditWithCaptionViewInfo : BaseSpinEditViewInfo
	{
		public SpinEditWithCaptionViewInfo(RepositoryItem item) : base(item) { }

		protected override ButtonEditViewInfo.CalcButtonsRectsArgs CreateCalcButtonsRectsArgs(Rectangle clientBounds) =>
			new CalcButtonWithCaptionRectsArgs(LeftButtons, base.RightButtons, clientBounds);

		private class CalcButtonWithCaptionRectsArgs : ButtonEditViewInfo.CalcButtonsRectsArgs
		{
			public CalcButtonWithCaptionRectsArgs(EditorButtonObjectCollection left, EditorButtonObjectCollection right, Rectangle clientBounds) : 
				base(left, right, clientBounds) { }
			protected override void CalcButtonRectsCore(EditorButtonObjectCollection collection)
			{
				if (collection != null && collection.Count > 1)
				{
					int a;
					// A throwaway 100 by 100 bitmap supplies a Graphics object for measuring the
					// text.
					using (Image image = new Bitmap(100, 100))
					using (Graphics g = Graphics.FromImage(image))
						a = (int)(g.MeasureString("9999", collection[1].Appearance.Font).Width);
					ObjectPainter p = ViewInfo.GetButtonPainter(collection[0]);
					Rectangle r = p.CalcObjectMinBounds(collection[0]);
					// Example: a client width of 200, a first-button minimum of 20 and a text
					// width of 30 make the second button 150 wide. With fewer than two buttons,
					// the base calculation sets all widths.
					collection[1].Button.Width = this.ClientRect.Width - r.Width - a;
				}
				base.CalcButtonRectsCore(collection);
			}
		}
	}
}
