/*
 * Lays out and draws the whole consolidation diagram and produces the sentence that describes it.
 * The target class is the first shape in row 1 or, when that shape is a group such as a project,
 * the first shape in that group's row 1; GetHintText chooses its wording from where that class
 * sits and from its IsNew, descendant and Ancestor state. AdjustForBorders makes room for the
 * solution name, the referenced-assemblies label and the page border, and records
 * _SolutionBorderLineOffset, which DrawBackground adds to the dashed solution line; Clear resets
 * it, so layout has to run before the background is drawn.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Refactor_Consolidation.ConsolidationHint {
	public class ConsolidationDocument : ShapeGroup {
		const string STR_ReferencedAssemblies = "Referenced assemblies";
		int _SolutionBorderLineOffset;

		#region Properties
		public string ReferencedAssembliesText { get; set; }
		#endregion

		public ConsolidationDocument() { }

		/// <summary>
		/// Looks one level into a group and returns null when neither place holds a ClassShape.
		/// </summary>
		public ClassShape GetTargetClass() {
			ShapeGroup row1Group = FirstShapeRow1 as ShapeGroup;
			if(row1Group != null)
				return row1Group.FirstShapeRow1 as ClassShape;
			else
				return FirstShapeRow1 as ClassShape;
		}

		public Point GetUpperRightOfTargetClass() {
			ClassShape targetClass = GetTargetClass();
			if(targetClass == null)
				return Point.Empty;
			Point targetClassLocation = targetClass.GetDocumentLocation();
			return new Point(targetClassLocation.X + targetClass.LastSize.Width, targetClassLocation.Y);
		}

		public Size GetTargetClassSize() {
			ClassShape targetClass = GetTargetClass();
			if(targetClass == null)
				return Size.Empty;
			return targetClass.LastSize;
		}

		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
		public override void Clear() {
			base.Clear();
			ReferencedAssembliesText = STR_ReferencedAssemblies;
			_SolutionBorderLineOffset = 0;
			SolutionName = null;
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "DevExpress.CodeRush.Diagnostics.LogBase`1.SendWarning(System.String)")]
		public string GetHintText() {
			BaseShape shape1 = FirstShapeRow1;
			if(shape1 == null) {
				return string.Empty;
			}
			BaseShape shape2 = FirstShapeRow2;
			ClassShape targetClass = null;
			if(shape1 is ClassShape) {
				targetClass = (ClassShape)shape1;
				if(shape2 == null) {
					if(targetClass.CodeSampleCount < 2)
						DevExpress.CodeRush.Diagnostics.General.Log.SendWarningWithStackTrace("Consolidation Hint: unexpected condition. If you only have one class (indicating you're consolidating only within that class) you need to show at least two code blocks.");
					if(targetClass.IsNew)
						DevExpress.CodeRush.Diagnostics.General.Log.SendWarningWithStackTrace("Consolidation Hint: unexpected condition. If you only have one class (indicating you're consolidating only within that class) then it can't be a new class.");
					return "Consolidated code will move up into a new method inside this class.";
				}
			}
			else if(shape1 is ProjectShape) {
				ProjectShape targetProjectShape = (ProjectShape)shape1;
				targetClass = targetProjectShape.FirstShapeRow1 as ClassShape;
				// Single project and no row 2: an Ancestor means a new descendant; otherwise a new
				// target is described as a base class when it has descendants and as a helper
				// class when it has none.
				if(shape2 == null) {
					targetClass = targetProjectShape.FirstShapeRow1 as ClassShape;
					if(targetClass != null) {
						if(Ancestor != null) {
							if(targetClass.IsNew)
								return string.Format("Consolidated code will move up into a new {0} descendant, located inside the current project.", Ancestor.Name);
							else {
								DevExpress.CodeRush.Diagnostics.General.Log.SendWarningWithStackTrace("Consolidation Hint: unexpected condition. If you're specifying an Ancestor, then the target class' IsNew property should be true. If you're consolidating to an existing class, then don't show the Ancestor.");
								return string.Format("Consolidated code will move up into {0}, which descends from {1}.", targetClass.Name, Ancestor.Name);
							}
						}
						else if(targetClass.IsNew) {
							if(targetClass.Decendants.Count > 0)
								return "Consolidated code will move up into a new base class, located inside the current project.";
							else
								return "Consolidated code will move up into a new helper class, located inside the current project.";
						}
						else {
							if(targetClass.Decendants.Count > 0)
								return string.Format("Consolidated code will move up into {0}.", targetClass.Name);
							else {
								// An existing class with no descendants and nothing in the
								// project's row 2 is the within-class case; with fewer than two
								// samples it only logs and ends with the empty result.
								if(targetProjectShape.FirstShapeRow2 == null) {
									// preview consolidation within a class, so there's only one class in the diagram
									if(targetClass.CodeSampleCount < 2)
										DevExpress.CodeRush.Diagnostics.General.Log.SendWarningWithStackTrace("Conslidation Hint: unexpected condition. If there's only one class in the diagram, then the only way to consolidate is within the class.");
									else
										return "Consolidated code will move into a new method inside this class.";
								}
								else
									return string.Format("Consolidated code will move to {0}.", targetClass.Name);
							}
						}
					}
				}
				else {
					// Two rows: for example, with no Ancestor, an existing project named Core and
					// a new target class with one descendant, the text is "Consolidated code will
					// move up into a new base class, located inside the Core project."
					if(Ancestor != null) {
						if(targetProjectShape.IsNew)
							return string.Format("Consolidated code will move up into a new {0} descendant, located inside a new project.", Ancestor.Name);
						else
							return string.Format("Consolidated code will move up into a new {0} descendant, located inside the {1} project.", Ancestor.Name, targetProjectShape.Name);
					}
					else if(targetProjectShape.IsNew) {
						// A new project expects a new target class; otherwise it logs and falls
						// through to the empty result.
						if(targetClass != null) {
							if(!targetClass.IsNew) {
								DevExpress.CodeRush.Diagnostics.General.Log.SendWarningWithStackTrace("Consolidation Hint: if the project is marked as new, then so too should be the targetClass.");
							}
							else {
								if(targetClass.Decendants.Count > 0) {
									return "Consolidated code will move up into a new base class, located inside a new project.";
								}
								else
									return "Consolidated code will move up into a new helper class, located inside a new project.";
							}
						}
						else {
							DevExpress.CodeRush.Diagnostics.General.Log.SendWarningWithStackTrace("Consolidation Hint: targetClass needs to be specified.");
						}
					}
					else {
						if(targetClass.IsNew) {
							if(targetClass.Decendants.Count > 0)
								return string.Format("Consolidated code will move up into a new base class, located inside the {0} project.", targetProjectShape.Name);
							else
								return string.Format("Consolidated code will move up into a new helper class, located inside the {0} project.", targetProjectShape.Name);
						}
						else {
							return string.Format("Consolidated code will move up into {0}.", targetClass.Name);
						}
					}
				}
			}
			return "";
		}

		protected override void MoveRowsDown(ref int top, int row1Height) {
			base.MoveRowsDown(ref top, row1Height);
		}

		/// <summary>
		/// Pushes both rows down for any text that would overlap them, then adds the border; each
		/// check uses row positions from before the final border shift. The variables named as
		/// heights hold measured text widths.
		/// </summary>
		protected override void AdjustForBorders(Graphics graphics, ref Size size) {
			BaseShape box1 = FirstShapeRow1;
			bool drawSolutionName = Ancestor != null && Ancestor.IsReferenced && box1 != null && SolutionName != null && SolutionName != string.Empty;
			int solutionNameHeight = 0;
			if(drawSolutionName) {
				Size measuredSolutionNameSize = graphics.MeasureString(SolutionName, Settings.SolutionNameFont).ToSize();
				solutionNameHeight = measuredSolutionNameSize.Width;
				int original1stRowClassLeft = box1.Location.X;
				// If the name, starting at the left margin, would reach the first shape's left
				// edge, both rows move down by the text height and the document grows by the same
				// amount.
				if(Distance.SolutionNameLeftMargin + solutionNameHeight > original1stRowClassLeft) {
					int solutionTextHeight = measuredSolutionNameSize.Height;
					size.Height += solutionTextHeight;
					OffsetRow(_row1, 0, solutionTextHeight);
					OffsetRow(_row2, 0, solutionTextHeight);
				}
			}
			// When a project sits above another project and has an inheritance path, the upper
			// project grows by InheritanceDropOutAdjust (6 by default) and row 2 moves down by the
			// same amount.
			if(box1 is ProjectShape) {
				if(_row2.Count > 0 && _row2[0] is ProjectShape) {
					ProjectShape targetProjectShape = (ProjectShape)box1;
					if(targetProjectShape.TopOfInheritancePath != null) {
						targetProjectShape.AdjustSizeForInheritanceDropOut();
						size = new Size(size.Width, size.Height + Distance.InheritanceDropOutAdjust);
						OffsetRow(_row2, 0, Distance.InheritanceDropOutAdjust);
					}
				}
			}
			int inheritancePathHeight = 0;
			if(drawSolutionName) {
				Size measuredReferencedAssembliesTextSize = graphics.MeasureString(ReferencedAssembliesText, Settings.SolutionNameFont).ToSize();
				inheritancePathHeight = measuredReferencedAssembliesTextSize.Width;
				// Example: border 10, first shape at x 0 and 100 wide, arrow 12 wide gives 10 + 0
				// + 50 - 6 = 54, so a label wider than 52 pushes the rows down.
				int inheritanceArrowLeft = Distance.DocumentBorder + box1.Location.X + box1.LastSize.Width / 2 - Distance.InheritanceArrowWidth / 2;
				if(Distance.SolutionNameLeftMargin + inheritancePathHeight > inheritanceArrowLeft) {
					int textHeight = measuredReferencedAssembliesTextSize.Height;
					_SolutionBorderLineOffset = textHeight;
					size.Height += textHeight;
					OffsetRow(_row1, 0, textHeight);
					OffsetRow(_row2, 0, textHeight);
				}
			}
			size.Width += 2 * Distance.DocumentBorder;
			size.Height += 2 * Distance.DocumentBorder;
			// The document is made at least as wide as the wider of the two labels plus one
			// border.
			int rotatedTextWidth = Math.Max(solutionNameHeight, inheritancePathHeight);
			if(rotatedTextWidth > 0) {
				rotatedTextWidth += Distance.DocumentBorder;
				if (size.Width < rotatedTextWidth)
					size.Width = rotatedTextWidth;
			}
			OffsetRow(_row1, Distance.DocumentBorder, Distance.DocumentBorder);
			OffsetRow(_row2, Distance.DocumentBorder, Distance.DocumentBorder);
		}

		/// <summary>
		/// Draws in the document's own coordinates from the origin. With the ancestor at y 10 and
		/// 40 high, default distances put the dashed line at 10 + 40 + 11 + (30 - 11) / 2 = 70,
		/// since integer division gives 9, plus any offset recorded during layout.
		/// </summary>
		protected override void DrawBackground(Graphics graphics) {
			Rectangle docRect = new Rectangle(Point.Empty, LastSize);
			graphics.FillRectangle(Brushes.White, docRect);
			graphics.DrawRectangle(Pens.Gray, docRect);
			if(Ancestor == null || !Ancestor.IsReferenced)
				return;
			int y = Ancestor.Location.Y + Ancestor.LastSize.Height + Distance.InheritanceArrowHeight + (Distance.VerticalConnectionDrop - Distance.InheritanceArrowHeight) / 2 + _SolutionBorderLineOffset;
			using(Pen pen = new Pen(Colors.SolutionEdge, 2.0f)) {
				pen.DashStyle = DashStyle.Dash;
				graphics.DrawLine(pen, 1, y, LastSize.Width, y);
			}
			// The solution name sits just below the line, and the referenced-assemblies label just
			// above it, raised by its own height plus ReferenceAssembliesPullUp.
			if(SolutionName != null && SolutionName != string.Empty) {
				using(Brush brush = new SolidBrush(Colors.SolutionName))
					graphics.DrawString(SolutionName, Settings.SolutionNameFont, brush, Distance.SolutionNameLeftMargin, y + Distance.SolutionNameDropDown);
				using(Brush brush = new SolidBrush(Colors.ReferencedAssembliesText)) {
					int textHeight = graphics.MeasureString(ReferencedAssembliesText, Settings.SolutionNameFont).ToSize().Height;
					graphics.DrawString(ReferencedAssembliesText, Settings.SolutionNameFont, brush, Distance.SolutionNameLeftMargin, y - textHeight - Distance.ReferenceAssembliesPullUp);
				}
			}

		}

		/// <summary>
		/// Takes the path top from the first-row project the first time and keeps it afterwards; if
		/// that project has none, nothing is drawn. When row 1 does not start with a project, the
		/// overload receives whatever TopOfInheritancePath already holds.
		/// </summary>
		public void DrawInheritancePath(Graphics graphics) {
			if(TopOfInheritancePath == null && _row1.Count > 0) {
				ProjectShape targetProjectShape = _row1[0] as ProjectShape;
				if(targetProjectShape != null) {
					TopOfInheritancePath = targetProjectShape.TopOfInheritancePath;
					if(TopOfInheritancePath == null)
						return;
				}
			}
			DrawInheritancePath(graphics, TopOfInheritancePath);
		}

		public string SolutionName { get; set; }
	}
}
