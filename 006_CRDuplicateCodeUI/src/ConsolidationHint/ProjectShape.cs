/*
 * Draws a project as a rounded box that holds class shapes in rows, using ShapeGroup's row layout.
 * Adding a class through AddRow1 or AddRow2 sets its ParentProject, so the class is positioned
 * relative to this project, and ClassShape.GetDocumentLocation adds this project's location.
 * CalculateSize widens the box to fit the project name, and AdjustForBorders moves the content
 * down when the name would overlap it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Refactor_Consolidation.ConsolidationHint {
	public class ProjectShape : ShapeGroup {
		#region Properties
		public bool IsTarget { get; set; }
		public bool IsNew { get; set; }
		#endregion

		/// <summary>
		/// Grows the cached size directly without measuring again; ConsolidationDocument calls it
		/// when another project sits below and an inheritance path has to drop out of this one.
		/// </summary>
		public void AdjustSizeForInheritanceDropOut() {
			_size = new Size(_size.Width, _size.Height + Distance.InheritanceDropOutAdjust);
		}

		void ContainClassShape(BaseShape item) {
			ClassShape classItem = item as ClassShape;
			if(classItem != null)
				classItem.ParentProject = this;
		}

		public override void AddRow2(BaseShape item) {
			ContainClassShape(item);
			base.AddRow2(item);
		}

		/// <summary>
		/// Unlike AddRow2, this appends straight to _row1 instead of going through the base method.
		/// </summary>
		public override void AddRow1(BaseShape item) {
			ContainClassShape(item);
			_row1.Add(item);
		}

		public ProjectShape() {
		}

		public override Size CalculateSize(Graphics graphics) {
			base.CalculateSize(graphics);
			int projectNameFontWidth = graphics.MeasureString(Name, Settings.ProjectNameFont).ToSize().Width;
			int requiredWidth = projectNameFontWidth + Distance.ClassInnerHorizontal;
			// Example: a name 120 wide needs 128, so a group measured at 100 wide becomes 128 wide
			// at the same height, and the rows are then repositioned through CenterRows.
			if(LastSize.Width < requiredWidth) {
				_size = new Size(requiredWidth, LastSize.Height);
				Size firstRowSize = GetRowSize(graphics, _row1);
				Size secondRowSize = GetRowSize(graphics, _row2);
				CenterRows(firstRowSize, secondRowSize);
			}
			return _size;
		}

		protected override void AdjustForBorders(Graphics graphics, ref Size size) {
			if(_row1.Count > 0) {
				BaseShape row1Box;
				// An unreferenced ancestor is treated as the first box, so the name is checked
				// against its left edge, and it is moved down separately along with both rows.
				if(Ancestor != null && !Ancestor.IsReferenced)
					row1Box = Ancestor;
				else
					row1Box = _row1[0] as BaseShape;
				Size measuredProjectNameSize = graphics.MeasureString(Name, Settings.ProjectNameFont).ToSize();
				int original1stRowClassLeft = row1Box.Location.X;
				if(measuredProjectNameSize.Width > original1stRowClassLeft) {
					int projectTextHeight = measuredProjectNameSize.Height;
					size.Height += projectTextHeight;
					if(Ancestor != null && !Ancestor.IsReferenced) {
						Ancestor.Offset(0, projectTextHeight);
					}
					OffsetRow(_row1, 0, projectTextHeight);
					OffsetRow(_row2, 0, projectTextHeight);
				}
			}
			size.Width += 2 * Distance.DocumentBorder;
			size.Height += 2 * Distance.DocumentBorder;
			OffsetRow(_row1, Distance.DocumentBorder, Distance.DocumentBorder);
			OffsetRow(_row2, Distance.DocumentBorder, Distance.DocumentBorder);
		}

		protected override void DrawBackground(Graphics graphics) {
			Rectangle rect = new Rectangle(Location, LastSize);
			int projectCornerRadius = Distance.ProjectCornerRadius;
			Color projectBorderColor;
			if(IsTarget)
				projectBorderColor = Colors.TargetProjectBorder;
			else
				projectBorderColor = Colors.SourceProjectBorder;
			// The shadow is filled before the box, so only its offset edge remains visible.
			if(IsNew) {
				Rectangle shadowRect = rect;
				shadowRect.Offset(Distance.ShadowOffset, Distance.ShadowOffset);
				using(GraphicsPath path = GetRoundedRect(shadowRect, projectCornerRadius)) {
					using(SolidBrush brush = new SolidBrush(Colors.Shadow)) {
						graphics.FillPath(brush, path);
					}
				}
			}
			using(GraphicsPath path = GetRoundedRect(rect, projectCornerRadius)) {
				using(SolidBrush brush = new SolidBrush(Colors.ProjectBackground))
					graphics.FillPath(brush, path);
				using(Pen pen = new Pen(projectBorderColor))
					graphics.DrawPath(pen, path);
			}
			// The name is inset by half the corner radius, which is 2 for the default of 5 after
			// integer division.
			using(SolidBrush brush = new SolidBrush(Colors.TargetProjectName))
				graphics.DrawString(Name, Settings.ProjectNameFont, brush, (PointF)new Point(Location.X + projectCornerRadius / 2, Location.Y + projectCornerRadius / 2));
		}

		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "rect")]
		static GraphicsPath GetRoundedRect(Rectangle rect, int cornerRadius) {
			GraphicsPath path = new GraphicsPath();
			int horizontalAdjust = cornerRadius * 2;

			int left = rect.X;
			int top = rect.Y;
			int afterLeftArc = left + horizontalAdjust;
			int beforeRightArc = rect.Right - horizontalAdjust;
			int afterTopArc = top + horizontalAdjust;
			int beforeBottomArc = rect.Bottom - horizontalAdjust;

			path.AddArc(left, top, horizontalAdjust, horizontalAdjust, 180, 90);
			path.AddLine(afterLeftArc, top, beforeRightArc, top);

			path.AddArc(beforeRightArc, top, horizontalAdjust, horizontalAdjust, 270, 90);
			path.AddLine(rect.Right, afterTopArc, rect.Right, beforeBottomArc);

			path.AddArc(beforeRightArc, beforeBottomArc, horizontalAdjust, horizontalAdjust, 0, 90);
			path.AddLine(beforeRightArc, rect.Bottom, afterLeftArc, rect.Bottom);

			path.AddArc(left, beforeBottomArc, horizontalAdjust, horizontalAdjust, 90, 90);
			path.AddLine(left, beforeBottomArc, left, afterTopArc);

			path.CloseFigure();
			return path;
		}
	}
}
