namespace DevExpress.CodeRush.Core
{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	using EnvDTE;

	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.Diagnostics.TextViews;


	using Microsoft.VisualStudio.TextManager.Interop;

	using DevExpress.ZenmeRix.Win32;
	using DevExpress.ZenmeRix.Interop;

	/// <summary>
	/// Text editor selection.
	/// </summary>
	public sealed class TextViewSelection : TextViewObject
	{

		/// <summary>Initializes a new instance of the <see cref="TextViewSelection"/> class.</summary>
		/// <param name="view">The view.</param>
		internal TextViewSelection(TextView view)
			: base(view)
		{
		}


		/// <summary>
		/// Adds the text specified to the beginning and ending of the selection (for block indenting).
		/// </summary>
		/// <param name="left">Left string</param>
		/// <param name="right">Right string</param>
		/// <param name="leadingColumn">Position in string being indented where left string is placed</param>
		/// <param name="trailingColumn">Position in string being indented where right string is placed</param>
		/// <param name="modifyEmptyLines">Replace empty lines</param>
		public void AddLeftRight(string left, string right, int leadingColumn, int trailingColumn, bool modifyEmptyLines)
		{
			AddLeftRight(left, right, leadingColumn, trailingColumn, modifyEmptyLines, false);
		}


		/// <summary>
		/// Adds the text specified to the beginning and ending of the selection (for block indenting).
		/// </summary>
		/// <param name="left">Left string</param>
		/// <param name="right">Right string</param>
		/// <param name="leadingColumn">Position in string being indented where left string is placed</param>
		/// <param name="trailingColumn">Position in string being indented where right string is placed</param>
		/// <param name="modifyEmptyLines">Replace empty lines</param>
		/// <param name="skipFirstLast">Skip line in first position left or last position right</param>
		public void AddLeftRight(string left, string right, int leadingColumn, int trailingColumn, bool modifyEmptyLines, bool skipFirstLast)
		{
			// Lines are read once, before any edit; each loop step re-reads its own line from the
			// document by number, because earlier inserts on that line change it.
			int firstLine = this.StartLine;
			string[] lines = this.Lines;

			int leftLength = left == null ? 0 : left.Length;
			int rightLength = right == null ? 0 : right.Length;

			int rightColumn = trailingColumn;
			int leftColumn = leadingColumn;

			int lineCount = lines.Length;

			// The following algorithm makes an exception, checking to see if -2 was 
			// passed as a parameter. This indicates that leftColumn or rightColumn
			// should be calculated automatically, the -2 basically means "auto adjust".

			if (leadingColumn == -2 && lineCount > 0)
			{
				// auto adjust to first line start column
				string line = lines[0];
				// Auto left column is the tab-expanded column of the first line's first
				// non-whitespace character. With four leading spaces, wsChars is 4 and the column
				// is 5.
				int wsChars = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(line);
				leftColumn = this.TextDocument.OffsetToTabColumn(line, wsChars + 1);
			}

			if (trailingColumn == -2)
			{
				// Starts at 1, so an empty selection or all-empty lines give column 1.
				int maxColumn = 1;

				for (int i = 0; i < lineCount; i++)
				{
					string line = lines[i];
					// line.Length + 1 is the offset just past the last character, so this is the
					// column where right text would follow the line. Tabs are expanded, so the
					// widest line as shown sets the column, not the longest string.
					int column = this.TextDocument.OffsetToTabColumn(line, line.Length + 1);
					if (column > maxColumn)
						maxColumn = column;
				}

				rightColumn = maxColumn;
			}

			EnvDTE.EditPoint editPoint = this.TextDocument.CreateEditPoint();

			for (int i = 0; i < lineCount; i++)
			{
				int currentLine = firstLine + i;
				string line = this.TextDocument.GetLine(currentLine);

				// Lines that are empty or all whitespace are skipped entirely and get neither left
				// nor right text.
				if (!modifyEmptyLines)
				{
					string strippedLine = line.Trim();

					if (strippedLine.Length == 0)
						continue;
				}

				bool modifiedLine = false;

				// With skipFirstLast, the last selected line gets no right text. Right text is
				// added before left so that the right insert point, counted from the line start,
				// is not moved by text added at the left.
				if (rightLength > 0 && (i < lineCount - 1 || !skipFirstLast))
				{
					int cut = line.Length;                     // Edit point to insert right at.
					string rightPad = string.Empty;

					if (rightColumn < 0)
					{
						// Negative rightColumn: trailing whitespace is left after the inserted
						// text rather than before it. With "ab  " the cut is 2, so right goes
						// right after "b".
						while (cut > 0 && char.IsWhiteSpace(line, cut - 1))
						{
							--cut;
						}
					}
					else
					{
						int actualColumn = this.TextDocument.OffsetToTabColumn(line, cut + 1);

						// Pads with spaces up to the common column. With rightColumn 12 and the
						// line ending at column 9, three spaces go before right. Lines that
						// already reach past the column get no padding.
						if (rightColumn > actualColumn)                // Pad to column
							rightPad = new string(' ', rightColumn - actualColumn);
					}

					editPoint.MoveToLineAndOffset(currentLine, cut + 1);
					editPoint.Insert(rightPad + right);
					modifiedLine = true;
				}

				// With skipFirstLast, the first selected line gets no left text.
				if (leftLength > 0 && ((i > 0) || (!skipFirstLast)))
				{
					int insertOffset = 1;
					string sourceLine;

					// Edit point to insert left at. If column is less or equal than the length of whitespace
					// then insert at the end of the block.  Always write left to first character
					if (modifiedLine)
						sourceLine = this.TextDocument.GetLine(currentLine);
					else
						sourceLine = line;

					int whiteSpaceCount = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(sourceLine);
					int existingActualColumn = this.TextDocument.OffsetToTabColumn(currentLine, whiteSpaceCount + 1);
					string leftPad = string.Empty;
					// If the target column lies past the leading whitespace, left goes straight
					// before the first non-whitespace character and no padding is added.
					if (leftColumn > existingActualColumn)
					{
						insertOffset = whiteSpaceCount + 1;
					}
					else
					{
						// Otherwise left goes inside the leading whitespace at leftColumn. If that
						// column falls inside a tab, the offset lands on the tab and the column
						// found there is short of leftColumn. The difference is made up with
						// spaces.
						insertOffset = this.TextDocument.TabColumnToOffset(line, leftColumn);          // Offset for column we are going to indent to.

						// We can't insert in the middle of a tab, we need to pad it with spaces first.
						int newActualColumn = this.TextDocument.OffsetToTabColumn(line, insertOffset);

						if (newActualColumn != leftColumn)
						{
							int padCount = leftColumn - newActualColumn;          // How many spaces between insertion point and next tab

							if (padCount > 0)
								leftPad = new string(' ', padCount);
						}
					}
					// Offsets are 1-based; this clamps so the insert never goes before the start
					// of the line.
					if (insertOffset < 1)
						insertOffset = 1;

					// Untabifying the line from the insert point lets left go into what was a tab
					// without breaking the layout. It can change character offsets, so the
					// selection is saved and restored around it, and the later insert uses offsets
					// worked out from the untabified prefix.
					using (ISavedSelection selection = this.Save())
					{
						this.TextDocument.UntabifyLine(currentLine, insertOffset);
						selection.Restore();
					}

					editPoint.MoveToLineAndOffset(currentLine, insertOffset);
					editPoint.Insert(leftPad + left);
				}
			}
		}

		/// <summary>Clears the selection.</summary>
		/// <param name="moveCaretToAnchor">
		/// if set to <c>true</c> [move caret to anchor].
		/// </param>
		public void Clear(bool moveCaretToAnchor)
		{
			VsTextView.ClearSelection(Unmanaged.BoolToInt32(moveCaretToAnchor));
		}

		/// <summary>Clears the selection.</summary>
		public void Clear()
		{
			VsTextView.ClearSelection(Unmanaged.FalseAsInt32);
		}

		/// <summary>If some text is selected, deletes it.</summary>
		public void Delete()
		{
			if (!this.Exists)
				return;

			this.Text = string.Empty;
		}

		/// <summary>Determines whether this selection contains the specified range.</summary>
		/// <param name="range">The range.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified range]; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(SourceRange range)
		{
			return this.Range.Contains(range);
		}

		/// <summary>Determines whether this selection contains the specified point.</summary>
		/// <param name="point">The point.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified point]; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(SourcePoint point)
		{
			return this.Range.Contains(point);
		}

		/// <summary>Determines whether this selection contains the line and column.</summary>
		/// <param name="line">The line.</param>
		/// <param name="column">The column.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified line]; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(int line, int column)
		{
			// The end of the selection is exclusive. On the bottom line, a point is inside only if
			// it is before the bottom offset, even when the range itself would count that offset.
			if (this.Range.Contains(line, column))
			{
				if (line >= this.Range.Bottom.Line)
					return column < this.Range.Bottom.Offset;
				return true;
			}
			return false;
		}

		/// <summary>Extends the selection to include whole lines.</summary>
		public void ExtendToWholeLines()
		{
			// The start goes to column 1. If the end is already at column 1 of a line, that line
			// is the boundary and is not added. Otherwise the end moves to the start of the next
			// line, so the last line is fully included.
			SetStart(this.StartLine, 1);
			if (this.EndViewColumn != 1)
				SetEnd(this.EndLine + 1, 1);
		}

		/// <summary>Extends the selection to include whitespace.</summary>
		public void ExtendToIncludeWhitespace()
		{
			Set(this.TextDocument.IncludeWhitespace(this.Range));
		}

		/// <summary>Formats the selection.</summary>
		public void Format()
		{
			this.TextDocument.Format(this.Range);
		}

		/// <summary>Swaps the anchor and active points.</summary>
		public void SwapPoints()
		{
			Set(this.ActiveSourcePoint, this.AnchorSourcePoint);
		}

		/// <summary>Indents the selection.</summary>
		public void Indent()
		{
			// The indent command can change which end the anchor is on. The orientation is
			// recorded first, so a selection that was anchored at its start can be swapped back
			// afterwards.
			bool flip = this.AnchorIsAtStart;
			CodeRush.Command.Execute("Edit.IncreaseLineIndent");
			if (flip)
				this.SwapPoints();
		}

		/// <summary>Unindents the selection.</summary>
		public void Unindent()
		{
			bool flip = this.AnchorIsAtStart;
			CodeRush.Command.Execute("Edit.DecreaseLineIndent");
			if (flip)
				this.SwapPoints();
		}

		// Rebinding Overloads

		/// <summary>
		/// Gets the position where selection is anchored and the position where selection is active.
		/// </summary>
		/// <param name="anchorPosition">The anchor position.</param>
		/// <param name="activePosition">The active position.</param>
		public void Get(out int anchorPosition, out int activePosition)
		{
			int anchorLine, anchorColumn, activeLine, activeColumn;
			Get(out anchorLine, out anchorColumn, out activeLine, out activeColumn);
			// Line and column are mapped to the nearest valid document position, so columns in
			// virtual space past the line end do not give an invalid position.
			anchorPosition = GetNearestPosition(anchorLine, anchorColumn);
			activePosition = GetNearestPosition(activeLine, activeColumn);
		}

		/// <summary>Gets the selected range.</summary>
		/// <param name="range">The range.</param>
		public void Get(out SourceRange range)
		{
			int anchorLine, anchorColumn, activeLine, activeColumn;
			Get(out anchorLine, out anchorColumn, out activeLine, out activeColumn);
			// Unlike LogicalRange, this keeps anchor-to-active order, so the start may come after
			// the end when the selection was made backwards.
			range = new SourceRange(anchorLine, anchorColumn, activeLine, activeColumn);
		}

		/// <summary>
		/// Gets the location where selection is anchored and the location where selection is active.
		/// </summary>
		/// <param name="anchorPoint">The anchor location.</param>
		/// <param name="activePoint">The active location.</param>
		public void Get(out SourcePoint anchorPoint, out SourcePoint activePoint)
		{
			int anchorLine, anchorColumn, activeLine, activeColumn;
			Get(out anchorLine, out anchorColumn, out activeLine, out activeColumn);
			anchorPoint = new SourcePoint(anchorLine, anchorColumn);
			activePoint = new SourcePoint(activeLine, activeColumn);
		}


		/// <summary>
		/// Gets the line and column of theNearest selection points.
		/// </summary>
		/// <param name="anchorLine">Where the selection is anchored.</param>
		/// <param name="anchorColumn">Where the selection is anchored.</param>
		/// <param name="activeLine">Where the selection is active.</param>
		/// <param name="activeColumn">Where the selection is active.</param>
		public void Get(out int anchorLine, out int anchorColumn, out int activeLine, out int activeColumn)
		{
			RequestSelectionCoordinates(true, true, true, true, out anchorLine, out anchorColumn, out activeLine, out activeColumn);
		}

		/// <summary>Gets the logical ending pointof the selection.</summary>
		/// <param name="position">The position.</param>
		public void GetEnd(out int position)
		{
			position = this.EndPosition;
		}

		/// <summary>Gets the logical ending point of the selection.</summary>
		/// <param name="point">The point.</param>
		public void GetEnd(out SourcePoint point)
		{
			point = this.EndSourcePoint;
		}

		/// <summary>Gets the logical ending point of the selection.</summary>
		/// <param name="line">The line.</param>
		/// <param name="column">The column.</param>
		public void GetEnd(out int line, out int column)
		{
			SourcePoint point = this.EndSourcePoint;
			line = point.Line;
			column = point.Offset;
		}

		/// <summary>Gets the logical starting point of the selection.</summary>
		/// <param name="position">The position.</param>
		public void GetStart(out int position)
		{
			position = this.StartPosition;
		}

		/// <summary>Gets the logical starting point of the selection.</summary>
		/// <param name="point">The point.</param>
		public void GetStart(out SourcePoint point)
		{
			point = this.StartSourcePoint;
		}

		/// <summary>Gets the logical starting point of the selection.</summary>
		/// <param name="line">The line.</param>
		/// <param name="column">The column.</param>
		public void GetStart(out int line, out int column)
		{
			SourcePoint point = this.StartSourcePoint;
			line = point.Line;
			column = point.Offset;
		}

		/// <summary>
		/// Selects the specified anchor position.
		/// </summary>
		/// <param name="anchorPosition">The anchor position.</param>
		/// <param name="activePosition">The active position.</param>
		/// <param name="ensureVisible">if set to <c>true</c> [ensure visible].</param>
		public void Set(int anchorPosition, int activePosition, bool ensureVisible)
		{
			// Positions here are 1-based and the view is 0-based. Position 1 becomes 0, and
			// line/column 0,0 come back as 1,1.
			--anchorPosition;
			--activePosition;

			int anchorLine, anchorColumn;
			VsTextView.GetLineAndColumn(anchorPosition, out anchorLine, out anchorColumn);

			int activeLine, activeColumn;
			VsTextView.GetLineAndColumn(activePosition, out activeLine, out activeColumn);

			// We must offset to 1-based line/column to S.P.
			++anchorLine;
			++anchorColumn;
			++activeLine;
			++activeColumn;

			this.Set(anchorLine, anchorColumn, activeLine, activeColumn, ensureVisible);
		}

		/// <summary>Selects the specified anchor position.</summary>
		/// <param name="anchorPosition">The anchor position.</param>
		/// <param name="activePosition">The active position.</param>
		public void Set(int anchorPosition, int activePosition)
		{
			Set(anchorPosition, activePosition, false);
		}

		/// <summary>Sets the selection.</summary>
		/// <param name="range">
		/// The range.
		/// </param>
		/// <param name="ensureVisible">
		/// If true, when the
		/// selection is changed make as much of it visible as possible.
		/// </param>
		public void Set(SourceRange range, bool ensureVisible)
		{
			this.Set(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, ensureVisible);
		}

		/// <summary>Sets the selection.</summary>
		/// <param name="range">The range.</param>
		public void Set(SourceRange range)
		{
			this.Set(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, false);
		}

		/// <summary>
		/// Sets the selection.
		/// </summary>
		/// <param name="anchorPoint">
		/// The anchor point.
		/// </param>
		/// <param name="activePoint">
		/// The active point.
		/// </param>
		/// <param name="ensureVisible">
		/// If true, when the
		/// selection is changed make as much of it visible as possible.
		/// </param>
		public void Set(SourcePoint anchorPoint, SourcePoint activePoint, bool ensureVisible)
		{
			this.Set(anchorPoint.Line, anchorPoint.Offset, activePoint.Line, activePoint.Offset, ensureVisible);
		}

		/// <summary>Sets the selection.</summary>
		/// <param name="anchorPoint">The anchor point.</param>
		/// <param name="activePoint">The active point.</param>
		public void Set(SourcePoint anchorPoint, SourcePoint activePoint)
		{
			this.Set(anchorPoint.Line, anchorPoint.Offset, activePoint.Line, activePoint.Offset, false);
		}

		/// <summary>
		/// Sets the ending point of the selection. 
		/// </summary>
		/// <param name="anchorLine">Where the selection is anchored.</param>
		/// <param name="anchorColumn">Where the selection is anchored.</param>
		/// <param name="activeLine">Where the selection is active.</param>
		/// <param name="activeColumn">Where the selection is active.</param>
		/// <param name="ensureVisible">if set to <c>true</c> [ensure visible].</param>
		public void Set(int anchorLine, int anchorColumn, int activeLine, int activeColumn, bool ensureVisible)
		{
			// The public line and column values are 1-based; SetSelection and TextSpan take
			// 0-based values, so all four are shifted down by one first.
			--anchorLine;
			--anchorColumn;
			--activeLine;
			--activeColumn;
			this.VsTextView.SetSelection(anchorLine, anchorColumn, activeLine, activeColumn);
			if (ensureVisible)
			{
				TextSpan span = new TextSpan();
				span.iStartLine = anchorLine;
				span.iStartIndex = anchorColumn;
				span.iEndLine = activeLine;
				span.iEndIndex = activeColumn;
				this.VsTextView.EnsureSpanVisible(span);
			}
			// Runs after every selection change made through this overload, which every other
			// Set/SetStart/SetEnd overload reaches.
			CodeRush.NavigationMonitor.CheckNavigation();
		}

		/// <summary>Sets the selection.(Selection trigger all possible events immediately)</summary>
		/// <param name="anchorLine">The anchor line.</param>
		/// <param name="anchorColumn">The anchor column.</param>
		/// <param name="activeLine">The active line.</param>
		/// <param name="activeColumn">The active column.</param>
		public void Set(int anchorLine, int anchorColumn, int activeLine, int activeColumn)
		{
			Set(anchorLine, anchorColumn, activeLine, activeColumn, false);
		}

		/// <summary>Sets the logical ending point of the selection.</summary>
		/// <param name="position">The position.</param>
		public void SetEnd(int position)
		{
			--position;                 // Offset.
			int line, offset;
			this.VsTextView.GetLineAndColumn(position, out line, out offset);

			// We must offset to 1-based line/column to S.P.
			++line;
			++offset;

			this.SetEnd(line, offset);
		}

		/// <summary>Sets the logical ending point of the selection.</summary>
		/// <param name="point">The point.</param>
		public void SetEnd(SourcePoint point)
		{
			this.SetEnd(point.Line, point.Offset);
		}

		/// <summary>Sets the logical ending point of the selection.</summary>
		/// <param name="line">The line.</param>
		/// <param name="column">The column.</param>
		public void SetEnd(int line, int column)
		{
			// The current start is kept and only the logical end moves. Anchor orientation is
			// kept: if the anchor was at the start, it stays there and the active point becomes
			// the new end.
			int startLine, startColumn;
			this.GetStart(out startLine, out startColumn);
			if (this.AnchorIsAtStart)
				this.Set(startLine, startColumn, line, column);
			else
				this.Set(line, column, startLine, startColumn);
		}

		/// <summary>Sets the logical starting point of the selection.</summary>
		/// <param name="position">The position.</param>
		public void SetStart(int position)
		{
			--position;                  // Offset.
			int line, offset;
			this.VsTextView.GetLineAndColumn(position, out line, out offset);

			// We must offset to 1-based line/column to S.P.
			++line;
			++offset;

			this.SetStart(line, offset);
		}

		/// <summary>Sets the logical starting point of the selection.</summary>
		/// <param name="point">The point.</param>
		public void SetStart(SourcePoint point)
		{
			this.SetStart(point.Line, point.Offset);
		}

		/// <summary>Sets the logical starting point of the selection.</summary>
		/// <param name="line">The line.</param>
		/// <param name="column">The column.</param>
		public void SetStart(int line, int column)
		{
			// The mirror of SetEnd: the logical end is kept and the anchor/active roles are kept.
			// Equal points count as "anchor at end", so a caret-only selection keeps its anchor
			// and moves the active point.
			int endLine, endColumn;
			this.GetEnd(out endLine, out endColumn);
			if (this.AnchorIsAtEnd)
				this.Set(endLine, endColumn, line, column);
			else
				this.Set(line, column, endLine, endColumn);
		}

		/// <summary>
		/// Holds edit points at the anchor and active positions so they follow text edits made
		/// while the selection is saved. Dispose releases both edit points; callers use it in a
		/// using block around the edit.
		/// </summary>
		private class SavedSelection : DisposableObject, ISavedSelection
		{
			private TextViewSelection _Selection;
			private EditPoint _Anchor;
			private EditPoint _Active;

			public SavedSelection(TextViewSelection selection)
			{
				_Selection = selection;
				TextDocument textDocument = _Selection.TextDocument;
				_Anchor = CodeRush.EditPoints.New(textDocument, _Selection.AnchorSourcePoint, "SavedSelection anchor point");
				_Active = CodeRush.EditPoints.New(textDocument, _Selection.ActiveSourcePoint, "SavedSelection active point");
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					if (_Anchor != null)
						_Anchor.Dispose();
					if (_Active != null)
						_Active.Dispose();
				}
			}

			public void Restore()
			{
				// Does nothing if any part is missing. Failures while reselecting are swallowed,
				// so a restore after edits that made the points unusable leaves the current
				// selection as it is.
				if (_Selection == null || _Anchor == null || _Active == null)
					return;
				try
				{
					_Selection.Set(_Anchor.ToSourcePoint(), _Active.ToSourcePoint());
				}
				catch { }
			}

			public TextView TextView
			{
				get
				{
					if (_Selection == null)
						return null;
					return _Selection.TextView;
				}
			}
		}

		/// <summary>Saves this selection.</summary>
		/// <returns>An ISavedSelection</returns>
		public ISavedSelection Save()
		{
			return new SavedSelection(this);
		}

		/// <summary>Tabifies the selection.</summary>
		public void Tabify()
		{
			if (!this.Exists)
				return;
			// Tabify changes column-to-offset mapping inside the range. The edit points follow the
			// text, so restoring puts the selection back on the same characters.
			using (ISavedSelection selection = Save())
			{
				TextDocument.Tabify(this.LogicalRange);
				selection.Restore();
			}
		}

		/// <summary>Untabifies the selection.</summary>
		public void Untabify()
		{
			if (!this.Exists)
				return;
			using (ISavedSelection selection = Save())
			{
				TextDocument.Untabify(this.LogicalRange);
				selection.Restore();
			}
		}

		/// <summary>
		/// Logical line number where the selection is active.
		/// </summary>
		public int ActiveLine { get { return RequestSelectionCoordinate(TextViewObject.Coordinate.ActiveLine); } }

		/// <summary>
		/// Logical column number where the selection is active.
		/// </summary>
		public int ActiveViewColumn { get { return RequestSelectionCoordinate(TextViewObject.Coordinate.ActiveColumn); } }

		/// <summary>
		/// Logical position where the selection is active.
		/// </summary>
		public int ActiveOffset
		{
			get
			{
				SourcePoint sp = ActiveSourcePoint;
				// The active column is a view column and may be in virtual space or past tabs;
				// this maps it to a character offset on that line.
				return this.ColumnToOffset(sp.Line, sp.Offset);
			}
		}

		/// <summary>
		/// Location where the selection is active.
		/// </summary>
		public SourcePoint ActiveSourcePoint
		{
			get
			{
				int anchorLine, anchorColumn, ActiveLine, ActiveColumn;
				RequestSelectionCoordinates(false, false, true, true,
					out anchorLine, out anchorColumn, out ActiveLine, out ActiveColumn);
				return new SourcePoint(ActiveLine, ActiveColumn);
			}
		}

		/// <summary>
		/// Logical position where the selection is active.
		/// </summary>
		public int ActivePosition
		{
			get
			{
				SourcePoint point = this.ActiveSourcePoint;
				return this.GetNearestPosition(point.Line, point.Offset);
			}
		}

		/// <summary>Logical line where the selection is anchored.</summary>
		public int AnchorLine { get { return RequestSelectionCoordinate(TextViewObject.Coordinate.AnchorLine); } }

		/// <summary>Logical column where the selection is anchored.</summary>
		public int AnchorViewColumn { get { return RequestSelectionCoordinate(TextViewObject.Coordinate.AnchorColumn); } }

		/// <summary>Logical position where selection is anchored.</summary>
		public int AnchorOffset
		{
			get
			{
				SourcePoint sp = this.AnchorSourcePoint;
				return this.ColumnToOffset(sp.Line, sp.Offset);
			}
		}

		/// <summary>
		/// Location where the selection is anchored.
		/// </summary>
		public SourcePoint AnchorSourcePoint
		{
			get
			{
				int anchorLine, anchorColumn, ActiveLine, ActiveColumn;
				RequestSelectionCoordinates(true, true, false, false,
					out anchorLine, out anchorColumn, out ActiveLine, out ActiveColumn);
				return new SourcePoint(anchorLine, anchorColumn);
			}
		}

		/// <summary>Logical position where selection is anchored.</summary>
		public int AnchorPosition
		{
			get
			{
				SourcePoint point = this.AnchorSourcePoint;
				return this.GetNearestPosition(point.Line, point.Offset);
			}
		}

		/// <summary>
		/// True when the anchor is at the start of the point
		/// </summary>
		public bool AnchorIsAtStart
		{
			get
			{
				SourcePoint anchor, active;
				Get(out anchor, out active);
				// Strictly less: when anchor and active are equal there is no "start", and
				// AnchorIsAtEnd is true. The two properties are always opposites.
				return anchor < active;
			}
		}

		/// <summary>
		/// True when the anchor is at the end of the point
		/// </summary>
		public bool AnchorIsAtEnd
		{
			get
			{
				SourcePoint anchor, active;
				Get(out anchor, out active);
				return anchor >= active;
			}
		}

		/// <summary>Logical beginning line number of the text selection.</summary>
		public int StartLine
		{
			get
			{
				if (this.AnchorIsAtStart)
					return this.AnchorLine;
				return this.ActiveLine;
			}
		}

		/// <summary>Logical beginning column of the text selection.</summary>
		public int StartViewColumn
		{
			get
			{
				if (this.AnchorIsAtStart)
					return this.AnchorViewColumn;
				return this.ActiveViewColumn;
			}
		}

		/// <summary>Logical starting position within the file. (Interface position)</summary>
		public int StartOffset
		{
			get
			{
				if (this.AnchorIsAtStart)
					return this.AnchorOffset;
				return this.ActiveOffset;
			}
		}

		/// <summary>
		/// The logical starting line and column of the text selection.
		/// </summary>
		public SourcePoint StartSourcePoint
		{
			get
			{
				if (this.AnchorIsAtStart)
					return this.AnchorSourcePoint;
				return this.ActiveSourcePoint;
			}
		}

		/// <summary>Logical starting position within the file. (Native position)</summary>
		public int StartPosition
		{
			get
			{
				SourcePoint point = StartSourcePoint;
				return this.GetNearestPosition(point.Line, point.Offset);
			}
		}

		/// <summary>Logical ending line number of the text selection.</summary>
		public int EndLine
		{
			get
			{
				if (this.AnchorIsAtEnd)
					return this.AnchorLine;
				return this.ActiveLine;
			}
		}

		/// <summary>Logical ending column of the text selection.</summary>
		public int EndViewColumn
		{
			get
			{
				if (this.AnchorIsAtEnd)
					return this.AnchorViewColumn;
				return this.ActiveViewColumn;
			}
		}

		/// <summary>Logical ending position within the file.</summary>
		public int EndOffset
		{
			get
			{
				if (this.AnchorIsAtEnd)
					return this.AnchorOffset;
				return this.ActiveOffset;
			}
		}

		/// <summary>
		/// The Location of the text selection
		/// </summary>
		public SourcePoint EndSourcePoint
		{
			get
			{
				if (this.AnchorIsAtEnd)
					return this.AnchorSourcePoint;
				return this.ActiveSourcePoint;
			}
		}

		/// <summary>Logical ending position within the file.</summary>
		public int EndPosition
		{
			get
			{
				SourcePoint point = this.EndSourcePoint;
				return this.GetNearestPosition(point.Line, point.Offset);
			}
		}

		/// <summary>
		/// Range of text being selected.
		/// </summary>
		public SourceRange LogicalRange
		{
			get
			{
				SourcePoint anchorPoint, activePoint;
				Get(out anchorPoint, out activePoint);
				// Always ordered start-before-end, whatever the direction of the selection.
				if (anchorPoint < activePoint)
					return new SourceRange(anchorPoint, activePoint);
				return new SourceRange(activePoint, anchorPoint);
			}
		}

		/// <summary>
		/// Location of the text selected.
		/// </summary>
		public SourceRange Range
		{
			get
			{
				SourceRange range;
				Get(out range);
				return range;
			}
		}

		/// <summary>Gets the number of lines selected.</summary>
		public int Height
		{
			get
			{
				// Returns 0 when there is no selection. Otherwise it is always at least 1, even
				// for an empty selection on one line.
				if (!Exists)
					return 0;
				return (this.EndLine - this.StartLine) + 1;
			}
		}

		/// <summary>Gets the lines.</summary>
		/// <value>The lines.</value>
		public string[] Lines
		{
			get
			{
				return CodeRush.StrUtil.SplitLines(this.Text);
			}
			set
			{
				// Null is treated as no lines, which clears the selected text.
				if (value == null)
					value = new string[] { };
				this.Text = CodeRush.StrUtil.JoinLines(value);
			}
		}

		/// <summary>Gets a value indicating whether some text is selected.</summary>
		public bool Exists
		{
			get
			{
				int startLine, startOffset, endLine, endOffset;
				int result = VsTextView.GetSelection(out startLine, out startOffset, out endLine, out endOffset);
				// Any nonzero result from GetSelection means there is no selection.
				if (result != 0)
					return false;
				return true;
			}
		}

		/// <summary>Gets or sets the Character or Column selection modes.</summary>
		/// <value>The selection mode.</value>
		public TextSelectionMode Mode
		{
			get { return (TextSelectionMode)this.TextView.VsTextView.GetSelectionMode(); }
			set { this.TextView.VsTextView.SetSelectionMode((Microsoft.VisualStudio.TextManager.Interop.TextSelMode)value); }
		}

		/// <summary>Gets or sets the text selected.</summary>
		public string Text
		{
			get
			{
				string text;
				int hr = VsTextView.GetSelectedText(out text);
				// A failed read gives an empty string, never null, so callers such as Lines can
				// split the result directly.
				if (HResult.Failed(hr))
					text = string.Empty;
				return text;
			}
			set
			{
				if (value == null)
					value = string.Empty;

				// Without a buffer the setter logs and leaves the text unchanged rather than
				// throwing.
				IVsTextLines textLines = GetBuffer();

				if (textLines == null)
				{
					Log.SendError("Could not get text buffer from view.");
					return;
				}

				int anchorLine, anchorOffset, activeLine, activeOffset;
				Get(out anchorLine, out anchorOffset, out activeLine, out activeOffset);

				// The orientation is captured before the replace, because after it the old points
				// no longer describe the text.
				bool anchorAtStart = AnchorIsAtStart;

				TextSpan[] resultSpan = new TextSpan[1];
				int hr;

				IntPtr addr = Marshal.StringToCoTaskMemUni(value);
				try
				{
					if (anchorAtStart)
					{
						// The start point may be in virtual space past the line end. Filling it
						// with real whitespace first makes the start column a valid offset. The
						// end view column is only converted to an offset.
						FillVirtualSpaceIfNeeded(anchorLine, anchorOffset);
						activeOffset = ColumnToOffset(activeLine, activeOffset);
						// ReplaceLines takes 0-based line/index from start to end, so the start
						// point is passed first whichever end is anchored.
						hr = textLines.ReplaceLines(anchorLine - 1, anchorOffset - 1, activeLine - 1, activeOffset - 1, addr, value.Length, resultSpan);
					}
					else
					{
						FillVirtualSpaceIfNeeded(activeLine, activeOffset);
						anchorOffset = ColumnToOffset(anchorLine, anchorOffset);
						hr = textLines.ReplaceLines(activeLine - 1, activeOffset - 1, anchorLine - 1, anchorOffset - 1, addr, value.Length, resultSpan);
					}
				}
				finally
				{
					// The unmanaged copy of the string is freed before any failure is thrown, so a
					// failed replace does not leak it.
					Marshal.FreeCoTaskMem(addr);
				}

				Marshal.ThrowExceptionForHR(hr);

				// The new text is selected afterwards, with the anchor on the same end as before.
				// Setting "" leaves an empty selection at the old start.
				TextSpan span = resultSpan[0];
				if (anchorAtStart)
					this.Set(span.iStartLine + 1, span.iStartIndex + 1, span.iEndLine + 1, span.iEndIndex + 1);
				else
					this.Set(span.iEndLine + 1, span.iEndIndex + 1, span.iStartLine + 1, span.iStartIndex + 1);
			}
		}

		#region Obsolete
		/// <summary>Logical column number where selection is active.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.ActiveViewColumn")]
		public int ActiveColumn { get { return this.ActiveViewColumn; } }

		/// <summary>
		/// Location where the selection is active.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.ActiveSourcePoint")]
		public SourcePoint ActivePoint { get { return this.ActiveSourcePoint; } }

		/// <summary>Logical column where the selection is anchored.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.AnchorViewColumn")]
		public int AnchorColumn { get { return AnchorViewColumn; } }

		/// <summary>
		/// Location where the selection is anchored.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.AnchorSourcePoint")]
		public SourcePoint AnchorPoint { get { return AnchorSourcePoint; } }

		/// <summary>Logical beginning column of the text selection.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.StartViewColumn")]
		public int StartColumn { get { return StartViewColumn; } }

		/// <summary>
		/// The logical starting line and column of the text selection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.StartSourcePoint")]
		public SourcePoint StartPoint { get { return StartSourcePoint; } }

		/// <summary>Logical ending column of the text selection.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.EndViewColumn")]
		public int EndColumn { get { return EndViewColumn; } }

		/// <summary>
		/// The Location of the text selection
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextView.Selection.EndSourcePoint")]
		public SourcePoint EndPoint { get { return EndSourcePoint; } }
		#endregion
	}
}
