using System;
using System.Collections;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;

namespace CR_XmlDocCommentPainter
{
	/// <summary>
	/// The rows of one doc comment's table, in the comment's order: the summary (named after the
	/// member), each param (named after the parameter), the returns (named after the return type), the
	/// remarks and any other tag; and their layout into a given height (Paint), as the adornment lays
	/// them out on a drawing surface.
	/// </summary>
	public class DocCommentRowCollection : CollectionBase
	{
		// The source model images of the rows' icons: a member, a parameter, a return value, none.
		const int SummaryImageIndex = 30;
		const int ParamImageIndex = 67;
		const int ReturnImageIndex = 81;
		const int OtherImageIndex = 0;
		// Each row's share of the height is its text's length plus this.
		const int BaseDetailCharCount = 10;

		readonly Setting _Setting;

		public DocCommentRowCollection(Setting setting)
		{
			_Setting = setting;
		}

		public Setting Setting { get { return _Setting; } }

		public DocCommentRow this[int index] { get { return (DocCommentRow)List[index]; } }

		public int Add(DocCommentRow row)
		{
			return List.Add(row);
		}

		/// <summary>A row of the tag's kind with the given name and text (the option page's sample rows).</summary>
		public DocCommentRow Add(int imageIndex, string tagName, string name, string text)
		{
			DocCommentRow row;
			switch (tagName)
			{
				case "summary": row = new DocCommentRow(_Setting, imageIndex, name, XmlElementType.BaseDoc, text); break;
				case "param": row = new DocCommentRow(_Setting, imageIndex, name, XmlElementType.Param, text); break;
				case "returns": row = new DocCommentRow(_Setting, imageIndex, name, XmlElementType.Return, text); break;
				case "remarks": row = new DocCommentRemarksRow(_Setting, imageIndex, name, XmlElementType.Remark, text); break;
				default: row = new DocCommentOtherRow(_Setting, imageIndex, name, XmlElementType.GenericElement, text); break;
			}
			Add(row);
			return row;
		}

		static string GetReturnTypeName(LanguageElement target)
		{
			Member member = target as Member;
			if (member != null && !string.IsNullOrEmpty(member.MemberType))
				return member.MemberType;
			return "returns";
		}

		/// <summary>The rows of the comment's top-level tags; null where there is no comment.</summary>
		public static DocCommentRowCollection FromComment(XmlDocComment comment, Setting setting)
		{
			if (comment == null)
				return null;
			DocCommentRowCollection rows = new DocCommentRowCollection(setting);
			LanguageElement target = comment.TargetNode;
			for (int i = 0; i < comment.NodeCount; i++)
			{
				XmlElement element = comment.Nodes[i] as XmlElement;
				if (element == null)
					continue;
				DocCommentRow row;
				switch (element.XmlElementType)
				{
					case XmlElementType.BaseDoc:
						row = new DocCommentRow(setting, SummaryImageIndex, target == null ? element.Name : target.Name, element);
						break;
					case XmlElementType.Param:
						row = new DocCommentRow(setting, ParamImageIndex, element.GetValue("name"), element);
						break;
					case XmlElementType.Return:
						row = new DocCommentRow(setting, ReturnImageIndex, GetReturnTypeName(target), element);
						break;
					case XmlElementType.Remark:
						row = new DocCommentRemarksRow(setting, OtherImageIndex, "Remarks", element);
						break;
					default:
						row = new DocCommentOtherRow(setting, OtherImageIndex, element.Name, element);
						break;
				}
				row.CalculateDetailText();
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Lays the rows out in the height below topLeft and paints them: each row's text gets its share
		/// of the height (by its length) and is wrapped to fit it, the name column is as wide as the
		/// widest name, rows still too tall are shrunk to fit, and a table shorter than the height is
		/// pushed down to end at its bottom. The table may take the visible width right of topLeft.
		/// commentColumn is the comment's column in the text; topLeft already stands at it.
		/// </summary>
		public void Paint(XmlDocPaintArgs args, Point topLeft, int height, bool inSelection, int commentColumn)
		{
			if (args == null || args.Graphics == null || Count == 0 || height <= 0)
				return;
			args.InSelection = inSelection;
			Graphics graphics = args.Graphics;
			int visibleWidth = Math.Max(args.VisibleWidth - topLeft.X, 0);

			int nameWidth = 0;
			int totalLength = 0;
			foreach (DocCommentRow row in this)
			{
				row.GetNameDimensions(graphics);
				totalLength += BaseDetailCharCount + row.FullText.Length;
				nameWidth = Math.Max(nameWidth, row.NameWidth);
			}
			int detailLeft = _Setting.IconColumnWidth + 1 + nameWidth;
			int textHeight = height - _Setting.TopTextMargin - _Setting.BottomTextMargin;
			int maxDetailWidth = Math.Max(visibleWidth - detailLeft, 0);

			int totalHeight = 0;
			int detailWidth = 0;
			foreach (DocCommentRow row in this)
			{
				row.TargetDetailHeight = (int)Math.Round((float)(BaseDetailCharCount + row.FullText.Length) * textHeight / totalLength);
				row.GetDetailDimensions(graphics, maxDetailWidth);
				totalHeight += row.IdealHeight;
				detailWidth = Math.Max(detailWidth, row.DetailWidth);
			}
			if (totalHeight > height)
			{
				float factor = (float)height / totalHeight;
				foreach (DocCommentRow row in this)
					row.ScaleHeight(factor);
			}

			int left = topLeft.X;
			float top = topLeft.Y;
			int bottom = topLeft.Y + height;
			if (totalHeight < height)
				top += height - totalHeight;
			int detailRight = left + detailLeft + detailWidth;

			Rectangle iconColumn = new Rectangle(left, (int)top, _Setting.IconColumnWidth, bottom - (int)top + 1);
			using (Brush iconBrush = new SolidBrush(_Setting.IconGradientStartColor))
				graphics.FillRectangle(iconBrush, iconColumn);

			int tableTop = (int)top;
			bool isOdd = true;
			for (int i = 0; i < Count; i++)
			{
				RowPosition position = Count == 1 ? RowPosition.Only : i == 0 ? RowPosition.First : i == Count - 1 ? RowPosition.Last : RowPosition.Middle;
				this[i].Paint(args, left, ref top, detailRight, bottom, nameWidth, isOdd, position);
				isOdd = !isOdd;
			}
			using (Pen linePen = new Pen(_Setting.DetailLineColor))
			{
				graphics.DrawLine(linePen, left + detailLeft, tableTop, detailRight, tableTop);
				graphics.DrawLine(linePen, left + detailLeft, bottom, detailRight, bottom);
				graphics.DrawLine(linePen, detailRight, tableTop, detailRight, bottom);
			}
		}
	}
}
