/*
 * Tooltip-style hint window showing where a navigation element lives. For ordinary elements it
 * draws up to four icon-and-text rows for the parent method, type, namespace and file name,
 * skipping empty ones. For a source file it draws only the full path, centered and trimmed with a
 * path ellipsis. RecountSize sizes the form from the text the constructor captures from the
 * wrapper. The Paint handler draws in the same row order and relies on _ElementHeight having been
 * set by RecountSize first.
 */
using DevExpress.CodeRush.Core;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CR_QuickNav
{
	public class ElementsHintForm : HintWindowBase
	{
	    private string _MethodName;
	    private string _TypeName;
	    private string _NamespaceName;
	    private string _FileName;
	    private string _FilePath;
	    private bool _ElementIsFile;
	    /// <summary>
	    /// _Border is the left padding before the icon; _IconInterval is the gap above the icon and
	    /// between icon and text.
	    /// </summary>
	    private int _Border = 4;
	    private int _IconInterval = 2;
		/// <summary>
		/// Row height in pixels, zero until RecountSize sets it; painting before that stacks every
		/// row at the top.
		/// </summary>
		private int _ElementHeight;
	    private StringFormat _StrFormat;
		private StringFormat _PathStrFormat;

		public ElementsHintForm(ElementWrapper wrapper)
		{
			_StrFormat = new StringFormat();
			_StrFormat.LineAlignment = StringAlignment.Center;
			_StrFormat.Alignment = StringAlignment.Near;
			_StrFormat.FormatFlags = StringFormatFlags.LineLimit;

			_PathStrFormat = new StringFormat();
			_PathStrFormat.LineAlignment = StringAlignment.Center;
			_PathStrFormat.Alignment = StringAlignment.Center;
			_PathStrFormat.FormatFlags = StringFormatFlags.LineLimit;
			_PathStrFormat.Trimming = StringTrimming.EllipsisPath;

			_MethodName = wrapper.ParentMethod;
			_TypeName = wrapper.ParentType;
			_NamespaceName = wrapper.ParentNamespace;
			_FilePath = wrapper.Path;
			// Only the last path segment is shown as a row, while the full path is kept for the
			// source-file layout.
			_FileName = Path.GetFileName(wrapper.Path);
			_ElementIsFile = wrapper.ElementType == DevExpress.CodeRush.StructuralParser.LanguageElementType.SourceFile;
			InitializeComponent();
		}
        private void InitializeComponent()
		{
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(100,5);
			FormBorderStyle = FormBorderStyle.None;
			Size = new System.Drawing.Size(100, 5);
			Name = "ElementsHint";
			Text = "";
			Paint += new PaintEventHandler(ElementsHintForm_Paint);
		}

		/// <summary>
		/// Measures the text inside a 640 by 480 box and widens it by the icon, both borders, the
		/// icon gap and 2 more pixels; with a 16-pixel icon that adds 16 + 8 + 2 + 2 = 28. Empty
		/// text gives an empty rectangle, which never widens the form.
		/// </summary>
		private RectangleF GetRowBounds(string rowText, int iconWidth)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(rowText))
				return RectangleF.Empty;
			RectangleF rect;
			using (Graphics graphics = Graphics.FromHwnd(Handle))
				rect = CodeRush.Graphics.StringRectF(graphics, rowText, this.Font, new Rectangle(0, 0, 640, 480), StringFormat.GenericDefault);
			rect.Width = rect.Width + iconWidth + 2 * _Border + _IconInterval + 2;
			return rect;
		}

		/// <summary>
		/// Counts the same non-empty fields that the Paint handler draws, so the last row can be
		/// recognised and the height matches the drawn rows.
		/// </summary>
		private int GetRowCount()
		{
			int result = 0;
			if (!CodeRush.StrUtil.IsNullOrEmpty(_MethodName)) result++;
			if (!CodeRush.StrUtil.IsNullOrEmpty(_TypeName)) result++;
			if (!CodeRush.StrUtil.IsNullOrEmpty(_NamespaceName)) result++;
			if (!CodeRush.StrUtil.IsNullOrEmpty(_FileName)) result++;
			return result;
		}

		/// <summary>
		/// Draws one row at textTop and advances textTop by the row height, so calls must run top
		/// to bottom; a separator line goes under every row except the last.
		/// </summary>
		private void DrawRow(PaintEventArgs e, Rectangle drawBounds, int imageIndex, string text, int rowCount, int rowNumber, ref int textTop)
		{
			ImageList il = CodeRush.Resources.SourceModelImages;
			int ilWidth = il.ImageSize.Width;
			int ilHeight = il.ImageSize.Height;

			Rectangle rowRect = new Rectangle(0, textTop, drawBounds.Width, _ElementHeight);

			il.Draw(e.Graphics, _Border, textTop + _IconInterval, ilWidth, ilHeight, imageIndex);
			int rowOffset = ilWidth + _Border + _IconInterval;
			// Centers the text vertically: with a 20-pixel row and a 13-pixel font the text starts
			// 3 pixels down.
			int textRowOffset = (_ElementHeight - Font.Height) / 2;
			rowRect.X += rowOffset;
			rowRect.Width -= rowOffset;

            using (Pen pen = new Pen(CodeRush.Color.Blend(SystemColors.Info, SystemColors.InfoText, 0x5A), 1f))
            {
                using (Brush textBrush = new SolidBrush(SystemColors.InfoText))
                {
                    if (rowNumber < (rowCount - 1))
                        e.Graphics.DrawLine(pen, 1, textTop + _ElementHeight, drawBounds.Width - 1, textTop + _ElementHeight);
                    e.Graphics.DrawString(text, Font, textBrush, (float)(ilWidth + _Border + _IconInterval), (float)textTop + textRowOffset);
                }
            }
			textTop = textTop + _ElementHeight;
		}

		private void DrawFileInfo(Rectangle clientRect, Graphics graphics)
		{
            using (Brush backgroundBrush = new SolidBrush(SystemColors.Info))
            {
                using (Pen borderPen = new Pen(CodeRush.Color.Blend(SystemColors.Info, SystemColors.InfoText, 0x32), 1f))
                {
                    graphics.FillRectangle(backgroundBrush, clientRect);
                    clientRect.Width -= 1;
                    clientRect.Height -= 1;
                    graphics.DrawRectangle(borderPen, clientRect);
                    using (Brush pathBrush = new SolidBrush(SystemColors.InfoText))
                    {
                        graphics.DrawString(_FilePath, Font, pathBrush, clientRect, _PathStrFormat);
                    }
                }
            }
		}

		/// <summary>
		/// Source-file layout: one 20-pixel row whose width is the measured path width capped at
		/// 400, leaving longer paths to the ellipsis trimming in DrawFileInfo.
		/// </summary>
		private void RecountSizeForFileInfo()
		{
			_ElementHeight = 20;
			int width = 400;

			using (Graphics graphics = Graphics.FromHwnd(Handle))
			    if (graphics != null)
			        width = System.Math.Min((int)CodeRush.Graphics.StringRectF(graphics, _FilePath, Font, new Rectangle(0, 0, 640, 480), StringFormat.GenericDefault).Width, width);
			Size = new Size(width, _ElementHeight);
		}

		private void ElementsHintForm_Paint(object sender, PaintEventArgs e)
		{
			Rectangle rect = ClientRectangle;

			if (_ElementIsFile)
			{
				DrawFileInfo(rect, e.Graphics);
				return;
			}

			int rowCount = GetRowCount();

            using (Brush backgroundBrush = new SolidBrush(SystemColors.Info))
            {
                using (Pen borderPen = new Pen(CodeRush.Color.Blend(SystemColors.Info, SystemColors.InfoText, 0x32), 1f))
                {
                    e.Graphics.FillRectangle(backgroundBrush, rect);
                    rect.Width -= 1;
                    rect.Height -= 1;
                    e.Graphics.DrawRectangle(borderPen, rect);
                    int top = 0;
                    int rownumber = 0;
                    if (!CodeRush.StrUtil.IsNullOrEmpty(_MethodName))
                        DrawRow(e, rect, 30, _MethodName, rowCount, rownumber++, ref top);
                    if (!CodeRush.StrUtil.IsNullOrEmpty(_TypeName))
                        DrawRow(e, rect, 5, _TypeName, rowCount, rownumber++, ref top);
                    if (!CodeRush.StrUtil.IsNullOrEmpty(_NamespaceName))
                        DrawRow(e, rect, 32, _NamespaceName, rowCount, rownumber++, ref top);
                    if (!CodeRush.StrUtil.IsNullOrEmpty(_FileName))
                        DrawRow(e, rect, 20, _FileName, rowCount, rownumber++, ref top);
                }
            }
		}

		public void RecountSize()
		{
			if (_ElementIsFile)
			{
				RecountSizeForFileInfo();
				return;
			}

			int rowCount = GetRowCount();
			// With no rows the current size is kept.
			if (rowCount == 0)
				return;

			ImageList il = CodeRush.Resources.SourceModelImages;
			int ilWidth = il.ImageSize.Width;
			int ilHeight = il.ImageSize.Height;
			
			// Row height is the icon height plus the gap above and below it.
			_ElementHeight = ilHeight + 2 * _IconInterval;

			// Width starts at the icon width and grows to the widest row.
			RectangleF rect = new RectangleF(0, 0, ilWidth, ilHeight);
			RectangleF rowRect = GetRowBounds(_MethodName, ilWidth);

			if (rect.Width < rowRect.Width) rect.Width = rowRect.Width;
			
			rowRect = GetRowBounds(_TypeName, ilWidth);

			if (rect.Width < rowRect.Width) rect.Width = rowRect.Width;
			
			rowRect = GetRowBounds(_NamespaceName, ilWidth);

			if (rect.Width < rowRect.Width) rect.Width = rowRect.Width;

			rowRect = GetRowBounds(_FileName, ilWidth);

			if (rect.Width < rowRect.Width) rect.Width = rowRect.Width;

			// Two extra pixels leave room for the one-pixel border at top and bottom.
			if (rowCount > 0)
				rect.Height = rowCount * _ElementHeight + 2;

			Size = new Size((int)rect.Width, (int)rect.Height);
		}

		/// <summary>
		/// Setters only store the value; they neither resize nor repaint the form, so RecountSize
		/// and a repaint are needed for a change to show.
		/// </summary>
		public string MethodName
		{
			get { return _MethodName; }
			set 
			{ 
				if (_MethodName == value)
					return;
				_MethodName = value;
			}
		}

		public string TypeName
		{
			get { return _TypeName; }
			set 
			{ 
				if (_TypeName == value)
					return;
				_TypeName = value;
			}
		}

		public string NamespaceName
		{
			get { return _NamespaceName; }
			set 
			{ 
				if (_NamespaceName == value)
					return;
				_NamespaceName = value;
			}
		}

		public string FileName
		{
			get { return _FileName; }
			set 
			{ 
				if (_FileName == value)
					return;
				_FileName = value;
			}
		}
	}
}
