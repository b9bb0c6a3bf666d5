/*
 * Draws one class box: a name header and, below a separator line, up to
 * Settings.MaxCodeSampleBlocks miniature code blocks, plus a "+ N more..." line for any beyond
 * that. CalculateSize measures the box and records _topLineOffset, which Draw needs for the
 * separator and the first block, so Draw calls base.Draw first to make sure a measurement has
 * happened. Ancestor and AddDecendant keep the parent link and the descendant list in step from
 * either side. Location is relative to ParentProject when one is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;

namespace Refactor_Consolidation.ConsolidationHint {
	public class ClassShape : BaseShape {
		readonly List<ClassShape> _decendants = new List<ClassShape>();
		int _topLineOffset;

		ClassShape _ancestor;
		#region Properties
		public Point ConnectionPoint { get; set; }

		/// <summary>
		/// Setting the ancestor also lists this class among its descendants; the Contains check
		/// here, together with the equality check in AddDecendant, stops the two members from
		/// calling each other endlessly.
		/// </summary>
		public ClassShape Ancestor {
			get { return _ancestor; }
			set {
				_ancestor = value;
				if(_ancestor != null && !_ancestor.Decendants.Contains(this))
					_ancestor.AddDecendant(this);
			}
		}

		public List<ClassShape> Decendants {
			get { return _decendants; }
		}

		public ProjectShape ParentProject { get; set; }

		public int CodeSampleCount { get; set; }
		public bool IsTarget { get; set; }
		public bool IsNew { get; set; }
		public bool IsReferenced { get; set; }
		#endregion

		public ClassShape() {
		}

		/// <summary>
		/// Appends the item, then sets its Ancestor if it isn't already this class; the setter then
		/// finds the item already listed and does nothing more.
		/// </summary>
		public void AddDecendant(ClassShape item) {
			_decendants.Add(item);
			if(item.Ancestor != this)
				item.Ancestor = this;
		}

		/// <summary>
		/// Caps the number of blocks drawn: with a count of 5 and a maximum of 3 this returns 3,
		/// and the remaining 2 go into the overflow line.
		/// </summary>
		int GetRealCodeSampleCount() {
			return CodeSampleCount < Settings.MaxCodeSampleBlocks ? CodeSampleCount : Settings.MaxCodeSampleBlocks;
		}

		[SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="DevExpress.CodeRush.Diagnostics.LogBase`1.SendWarning(System.String)")]
		public override Size CalculateSize(Graphics graphics) {
			_needToRecalculateSize = false;
			Size nameSize = graphics.MeasureString(Name, Settings.ClassNameFont).ToSize();
			int calculatedCodeSampleCount = GetRealCodeSampleCount();
			int minClassWidth = calculatedCodeSampleCount > 0 ? Distance.MinClassWidthHavingCodeBlocks : Distance.MinClassWidth;
			int width = Math.Max(minClassWidth, nameSize.Width + Distance.ClassInnerHorizontal);
			int codeSampleSectionHeight;
			if(calculatedCodeSampleCount == 0) {
				codeSampleSectionHeight = 0;
			}
			else {
				// n blocks take the inner padding, n block heights and n-1 separators; with
				// default Distance values and n = 2 that is 8 + 2*28 + 5 = 69.
				codeSampleSectionHeight = 
					Distance.ClassInnerVertical +
					Distance.CodeSampleHeight * calculatedCodeSampleCount + 
					Distance.CodeSampleSeparator * (calculatedCodeSampleCount - 1);
				if(CodeSampleCount - calculatedCodeSampleCount > 0) {
					// Only the height of the sample text is used, so the digit in it does not
					// affect the result.
					codeSampleSectionHeight += graphics.MeasureString("+ 2 more...", Settings.OverflowSampleFont).ToSize().Height;
				}
			}
			// Example: a name 15 high with two blocks gives 15 + 8 + 69 = 92, and the separator
			// line sits 23 below the top.
			int height = nameSize.Height + Distance.ClassInnerVertical + codeSampleSectionHeight;
			_topLineOffset = nameSize.Height + Distance.ClassInnerVertical;
			_size = new Size(width, height);
			return _size;
		}

		/// <summary>
		/// Draws one horizontal code line and moves the caller's y down by CodeLineSeparator for
		/// the next one.
		/// </summary>
		static void DrawLine(Graphics graphics, Pen codePen, int x, ref int y, int length) {
			graphics.DrawLine(codePen, x, y, x + length, y);
			y += Distance.CodeLineSeparator;
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="DevExpress.CodeRush.Diagnostics.LogBase`1.SendWarning(System.String)"), SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="DevExpress.CodeRush.Diagnostics.LogBase`1.Send(System.String)")]
		static void DrawCross(Graphics graphics, int top, int x, int bottom) {
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using(Pen pen = new Pen(Colors.CrossOut, 1.500001f)) {
				int top2 = top + Distance.CodeTop - Distance.CrossOutOverhang;
				int bottom2 = bottom + Distance.CrossOutOverhang;
				int left = x + Distance.CrossIndent;
				int height = bottom2 - top2;
				int right = left + height;
				graphics.DrawLine(pen, left, top2, right, bottom2);
				graphics.DrawLine(pen, right, top2, left, bottom2);
			}
			graphics.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// With default distances the five lines sit 8, 13, 18, 23 and 28 below top, and y ends 5
		/// past the last one, hence the subtraction before DrawCross.
		/// </summary>
		void DrawCodeSample(Graphics graphics, int top, Rectangle rect, bool isTarget) {
			int y = top + Distance.CodeTop;
			int x = rect.Left + Distance.CodeLeft;
			graphics.SmoothingMode = SmoothingMode.AntiAlias; 
			Pen codePen;
			const float codeLineWidth = 1.50001f;
			if(isTarget)
				codePen = new Pen(Colors.TargetClassCodeLines, codeLineWidth);
			else
				codePen = new Pen(Colors.SourceClassCodeLines, codeLineWidth);
			using(codePen) {
				DrawLine(graphics, codePen, x, ref y, 64);
				DrawLine(graphics, codePen, x, ref y, 44);
				DrawLine(graphics, codePen, x, ref y, 49);
				DrawLine(graphics, codePen, x, ref y, 44);
				DrawLine(graphics, codePen, x, ref y, 49);
			}
			graphics.SmoothingMode = SmoothingMode.None;
			if(!isTarget)
				DrawCross(graphics, top, x, y - Distance.CodeLineSeparator);
		}

		/// <summary>
		/// The project's location is added because class coordinates are relative to it; without a
		/// project, Location is used as is.
		/// </summary>
		public override Point GetDocumentLocation() {
			if(ParentProject != null)
				return new Point(Location.X + ParentProject.Location.X, Location.Y + ParentProject.Location.Y);
			return base.GetDocumentLocation();
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="DevExpress.CodeRush.Diagnostics.LogBase`1.SendWarning(System.String)")]
		public override void Draw(Graphics graphics) {
			base.Draw(graphics);
			Point documentLocation = GetDocumentLocation();
			Rectangle rect = new Rectangle(documentLocation, GetSize(graphics));
			if(IsNew) {
				Rectangle shadowRect = rect;
				shadowRect.Offset(Distance.ShadowOffset, Distance.ShadowOffset);
				using(SolidBrush brush = new SolidBrush(Colors.Shadow))
					graphics.FillRectangle(brush, shadowRect);
			}
			using(SolidBrush brush = new SolidBrush(Colors.ClassBackground))
				graphics.FillRectangle(brush, rect);
			Color borderColor;
			if(IsReferenced)
				borderColor = Colors.ReferencedClassBorder;
			else
				borderColor = Colors.ClassBorder;
			using(Pen pen = new Pen(borderColor, 1.0f)) {
				graphics.DrawRectangle(pen, rect);
				int lineY = documentLocation.Y + _topLineOffset;
				graphics.DrawLine(pen, documentLocation.X, lineY, documentLocation.X + rect.Width, lineY);
			}
			Color textColor;
			if(IsReferenced)
				textColor = Colors.ReferencedClassName;
			else if(IsTarget)
				textColor = Colors.TargetClassName;
			else
				textColor = Colors.SourceClassName;
			using(SolidBrush backBrush = new SolidBrush(textColor))
				graphics.DrawString(Name, Settings.ClassNameFont, backBrush, documentLocation.X + Distance.ClassInnerLeft, documentLocation.Y + Distance.ClassInnerTop);
			int calculatedCodeSampleCount = GetRealCodeSampleCount();
			if(calculatedCodeSampleCount > 0) {
				int actualCodeSampleTop = documentLocation.Y + _topLineOffset;
				// Only the first block can take the target style; the following ones are always
				// passed false and so always crossed out.
				DrawCodeSample(graphics, actualCodeSampleTop, rect, IsTarget);
				int calculatedOverflow = CodeSampleCount - calculatedCodeSampleCount;
				for(int i=1; i<calculatedCodeSampleCount; i++) {
					actualCodeSampleTop += Distance.CodeSampleHeight + Distance.CodeSampleSeparator;
					DrawCodeSample(graphics, actualCodeSampleTop, rect, false);
				}
				if(calculatedOverflow > 0) {
					int moreTextLeft = GetDocumentLocation().X + Distance.CodeLeft;
					using(SolidBrush textBrush = new SolidBrush(Colors.SampleOverflowText)) {
						// After the loop actualCodeSampleTop is the top of the last block drawn,
						// so the overflow text goes one block height and one separator below it.
						int moreTextTop = actualCodeSampleTop + Distance.CodeSampleHeight + Distance.CodeSampleSeparator;
						graphics.DrawString(string.Format("+ {0} more...", calculatedOverflow), Settings.OverflowSampleFont, textBrush, moreTextLeft, moreTextTop);
					}
				}
			}
		}
	}
}
