using System.Drawing;

namespace DevExpress.CodeRush.Core
{
	public partial class TextViewLineMarker
	{
		/// <summary>
		/// The size a legend entry of a marker takes: a sample band as high as a line of the text and as wide, then the
		/// text (the reorder parameters window lays out its legend of new and deleted lines with it).
		/// </summary>
		public static Size MeasureMarker(Graphics graphics, string text)
		{
			SizeF textSize = graphics.MeasureString(text ?? string.Empty, SystemFonts.DefaultFont);
			int height = (int)System.Math.Ceiling(textSize.Height);
			return new Size(height + INT_DeletedBarHeight * 2 + (int)System.Math.Ceiling(textSize.Width), height);
		}

		/// <summary>
		/// Draws a legend entry of a marker at point (as MeasureMarker measures it): a band of the change's color (a
		/// deleted block's bar along its top), then the text; itemHeight is the height it took.
		/// </summary>
		public static void Draw(Graphics graphics, Point point, CodeChangeKind changeKind, string text, out int itemHeight)
		{
			Size size = MeasureMarker(graphics, text);
			itemHeight = size.Height;
			Color color = new TextViewLineMarker(null, 1, changeKind, null).GetColor();
			using (Brush brush = new SolidBrush(color))
				graphics.FillRectangle(brush, point.X, point.Y, size.Height, changeKind == CodeChangeKind.Delete ? INT_DeletedBarHeight : size.Height);
			using (Brush textBrush = new SolidBrush(SystemColors.ControlText))
				graphics.DrawString(text ?? string.Empty, SystemFonts.DefaultFont, textBrush, point.X + size.Height + INT_DeletedBarHeight * 2, point.Y);
		}
	}
}
