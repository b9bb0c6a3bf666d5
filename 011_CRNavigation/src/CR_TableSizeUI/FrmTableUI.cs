using System;
using System.Drawing;
using System.Windows.Forms;

namespace CR_TableSizeUI
{
	/// <summary>
	/// The table picker shown below the caret: a grid of cells on which, as its mode says, the user
	/// picks the size of a new table, the cell (and span) a control takes, where columns or rows are
	/// inserted and how many, or which columns or rows are deleted. Arrow keys move, Shift with an
	/// arrow key extends or shrinks, the mouse points and clicks, Enter accepts and Escape cancels
	/// (the plug-in's shortcut hints list these keys).
	/// </summary>
	public class FrmTableUI : Form
	{
		const int CellSize = 18;
		const int Gap = 6;

		TableMode _Mode = TableMode.None;
		int _NumColumns = 1;
		int _NumRows = 1;
		int _SelectedColumn;
		int _SelectedColumnSpan = 1;
		int _SelectedRow;
		int _SelectedRowSpan = 1;
		int _ColumnInsertionPoint;
		int _NumColumnsToInsert = 1;
		int _RowInsertionPoint;
		int _NumRowsToInsert = 1;
		int _ColumnDeletionPoint;
		int _NumColumnsToDelete = 1;
		int _RowDeletionPoint;
		int _NumRowsToDelete = 1;

		public FrmTableUI()
		{
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			MaximizeBox = false;
			MinimizeBox = false;
			KeyPreview = true;
			DoubleBuffered = true;
			BackColor = SystemColors.Window;
			UpdateSize();
		}

		/// <summary>Above this many cells (when not 0) the picked table shows in the warning colour.</summary>
		public int MaxRecommendedCells { get; set; }

		public int NumColumns { get { return _NumColumns; } }
		public int NumRows { get { return _NumRows; } }
		public int SelectedColumn { get { return _SelectedColumn; } }
		public int SelectedColumnSpan { get { return _SelectedColumnSpan; } }
		public int SelectedRow { get { return _SelectedRow; } }
		public int SelectedRowSpan { get { return _SelectedRowSpan; } }
		public int ColumnInsertionPoint { get { return _ColumnInsertionPoint; } }
		public int NumColumnsToInsert { get { return _NumColumnsToInsert; } }
		public int RowInsertionPoint { get { return _RowInsertionPoint; } }
		public int NumRowsToInsert { get { return _NumRowsToInsert; } }
		public int ColumnDeletionPoint { get { return _ColumnDeletionPoint; } }
		public int NumColumnsToDelete { get { return _NumColumnsToDelete; } }
		public int RowDeletionPoint { get { return _RowDeletionPoint; } }
		public int NumRowsToDelete { get { return _NumRowsToDelete; } }

		/// <summary>The grid's size (the inserted columns or rows counted in) and what is picked on it.</summary>
		public void SetDimensionsAndMode(int numColumns, int numRows, TableMode mode)
		{
			_NumColumns = Math.Max(1, numColumns);
			_NumRows = Math.Max(1, numRows);
			_Mode = mode;
			Clamp();
			UpdateSize();
		}

		public void SetCellPosition(int column, int columnSpan, int row, int rowSpan)
		{
			_SelectedColumn = column;
			_SelectedColumnSpan = columnSpan;
			_SelectedRow = row;
			_SelectedRowSpan = rowSpan;
		}

		public void SetColumnInsertionPoint(int column, int columnsToInsert)
		{
			_ColumnInsertionPoint = column;
			_NumColumnsToInsert = columnsToInsert;
		}

		public void SetRowInsertionPoint(int row, int rowsToInsert)
		{
			_RowInsertionPoint = row;
			_NumRowsToInsert = rowsToInsert;
		}

		public void SetDeleteColumn(int column, int span)
		{
			_ColumnDeletionPoint = column;
			_NumColumnsToDelete = span;
			Clamp();
		}

		public void SetDeleteRow(int row, int span)
		{
			_RowDeletionPoint = row;
			_NumRowsToDelete = span;
			Clamp();
		}

		public DialogResult InsertRows(IWin32Window owner) { return ShowDialog(owner); }
		public DialogResult InsertColumns(IWin32Window owner) { return ShowDialog(owner); }
		public DialogResult GetCellPosition(IWin32Window owner) { return ShowDialog(owner); }

		/// <summary>Keeps the form, placed below the caret, on the screen: when it would leave the bottom it goes above the caret's line (about a line of its font high).</summary>
		public void UpdateTop()
		{
			Rectangle area = Screen.FromPoint(Location).WorkingArea;
			if (Bottom > area.Bottom)
				Top = Math.Max(area.Top, Top - Height - Font.Height);
			if (Right > area.Right)
				Left = Math.Max(area.Left, area.Right - Width);
		}

		static int Limit(int value, int min, int max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>Keeps every point and span inside the grid.</summary>
		void Clamp()
		{
			_SelectedColumnSpan = Limit(_SelectedColumnSpan, 1, _NumColumns);
			_SelectedRowSpan = Limit(_SelectedRowSpan, 1, _NumRows);
			_SelectedColumn = Limit(_SelectedColumn, 0, _NumColumns - _SelectedColumnSpan);
			_SelectedRow = Limit(_SelectedRow, 0, _NumRows - _SelectedRowSpan);
			_NumColumnsToInsert = Math.Max(1, _NumColumnsToInsert);
			_NumRowsToInsert = Math.Max(1, _NumRowsToInsert);
			// the grid holds the inserted columns (rows): the point runs from before the first existing one to after the last
			_ColumnInsertionPoint = Limit(_ColumnInsertionPoint, 0, Math.Max(0, _NumColumns - _NumColumnsToInsert));
			_RowInsertionPoint = Limit(_RowInsertionPoint, 0, Math.Max(0, _NumRows - _NumRowsToInsert));
			_NumColumnsToDelete = Limit(_NumColumnsToDelete, 1, _NumColumns);
			_NumRowsToDelete = Limit(_NumRowsToDelete, 1, _NumRows);
			_ColumnDeletionPoint = Limit(_ColumnDeletionPoint, 0, _NumColumns - _NumColumnsToDelete);
			_RowDeletionPoint = Limit(_RowDeletionPoint, 0, _NumRows - _NumRowsToDelete);
		}

		/// <summary>
		/// Applies an arrow key (dx, dy one of -1, 0, 1) in the current mode: without Shift it moves,
		/// with Shift it changes a span or a count.
		/// </summary>
		void Step(int dx, int dy, bool shift)
		{
			switch (_Mode)
			{
				case TableMode.GetTableDimensions:
					_NumColumns = Math.Max(1, _NumColumns + dx);
					_NumRows = Math.Max(1, _NumRows + dy);
					break;
				case TableMode.SelectingCellLocation:
					if (shift)
					{
						_SelectedColumnSpan = Limit(_SelectedColumnSpan + dx, 1, _NumColumns - _SelectedColumn);
						_SelectedRowSpan = Limit(_SelectedRowSpan + dy, 1, _NumRows - _SelectedRow);
					}
					else
					{
						_SelectedColumn += dx;
						_SelectedRow += dy;
					}
					break;
				case TableMode.InsertingColumn:
					if (shift)
					{
						int count = Math.Max(1, _NumColumnsToInsert + dx);
						_NumColumns += count - _NumColumnsToInsert;
						_NumColumnsToInsert = count;
					}
					else
						_ColumnInsertionPoint += dx;
					break;
				case TableMode.InsertingRow:
					if (shift)
					{
						int count = Math.Max(1, _NumRowsToInsert + dy);
						_NumRows += count - _NumRowsToInsert;
						_NumRowsToInsert = count;
					}
					else
						_RowInsertionPoint += dy;
					break;
				case TableMode.DeletingColumns:
					if (shift)
						_NumColumnsToDelete = Limit(_NumColumnsToDelete + dx, 1, _NumColumns - _ColumnDeletionPoint);
					else
						_ColumnDeletionPoint += dx;
					break;
				case TableMode.DeletingRows:
					if (shift)
						_NumRowsToDelete = Limit(_NumRowsToDelete + dy, 1, _NumRows - _RowDeletionPoint);
					else
						_RowDeletionPoint += dy;
					break;
			}
			Clamp();
			UpdateSize();
			Invalidate();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool shift = (keyData & Keys.Shift) == Keys.Shift;
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left: Step(-1, 0, shift); return true;
				case Keys.Right: Step(1, 0, shift); return true;
				case Keys.Up: Step(0, -1, shift); return true;
				case Keys.Down: Step(0, 1, shift); return true;
				case Keys.Enter: DialogResult = DialogResult.OK; return true;
				case Keys.Escape: DialogResult = DialogResult.Cancel; return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>The cells shown: one more column and row than the table picked, to point the mouse at when sizing.</summary>
		Size ShownCells
		{
			get
			{
				if (_Mode == TableMode.GetTableDimensions)
					return new Size(_NumColumns + 1, _NumRows + 1);
				return new Size(_NumColumns, _NumRows);
			}
		}

		string Caption
		{
			get
			{
				switch (_Mode)
				{
					case TableMode.GetTableDimensions: return string.Format("{0} x {1}", _NumColumns, _NumRows);
					case TableMode.SelectingCellLocation: return string.Format("Column {0}, Row {1}", _SelectedColumn, _SelectedRow);
					case TableMode.InsertingColumn: return string.Format("Insert {0} at column {1}", _NumColumnsToInsert, _ColumnInsertionPoint);
					case TableMode.InsertingRow: return string.Format("Insert {0} at row {1}", _NumRowsToInsert, _RowInsertionPoint);
					case TableMode.DeletingColumns: return string.Format("Delete {0} from column {1}", _NumColumnsToDelete, _ColumnDeletionPoint);
					case TableMode.DeletingRows: return string.Format("Delete {0} from row {1}", _NumRowsToDelete, _RowDeletionPoint);
				}
				return string.Empty;
			}
		}

		void UpdateSize()
		{
			Size cells = ShownCells;
			SizeF text = IsHandleCreated ? TextDrawHelper.GetTextBox(Caption, Handle, Font) : new SizeF(0, Font.Height);
			int width = Math.Max(cells.Width * CellSize, (int)Math.Ceiling(text.Width)) + 2 * Gap;
			ClientSize = new Size(width, cells.Height * CellSize + 3 * Gap + (int)Math.Ceiling(text.Height));
		}

		/// <summary>Whether the cell is in what the mode picks (the table, the cell's span, the inserted or deleted columns or rows).</summary>
		bool IsPicked(int column, int row)
		{
			switch (_Mode)
			{
				case TableMode.GetTableDimensions:
					return column < _NumColumns && row < _NumRows;
				case TableMode.SelectingCellLocation:
					return column >= _SelectedColumn && column < _SelectedColumn + _SelectedColumnSpan && row >= _SelectedRow && row < _SelectedRow + _SelectedRowSpan;
				case TableMode.InsertingColumn:
					return column >= _ColumnInsertionPoint && column < _ColumnInsertionPoint + _NumColumnsToInsert;
				case TableMode.InsertingRow:
					return row >= _RowInsertionPoint && row < _RowInsertionPoint + _NumRowsToInsert;
				case TableMode.DeletingColumns:
					return column >= _ColumnDeletionPoint && column < _ColumnDeletionPoint + _NumColumnsToDelete;
				case TableMode.DeletingRows:
					return row >= _RowDeletionPoint && row < _RowDeletionPoint + _NumRowsToDelete;
			}
			return false;
		}

		bool OverRecommended
		{
			get { return _Mode == TableMode.GetTableDimensions && MaxRecommendedCells > 0 && _NumColumns * _NumRows > MaxRecommendedCells; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Size cells = ShownCells;
			Color pickedColor = OverRecommended ? Color.LightCoral : (_Mode == TableMode.DeletingColumns || _Mode == TableMode.DeletingRows ? Color.MistyRose : SystemColors.Highlight);
			using (Brush picked = new SolidBrush(pickedColor))
			using (Pen border = new Pen(SystemColors.ControlDark))
				for (int column = 0; column < cells.Width; column++)
					for (int row = 0; row < cells.Height; row++)
					{
						Rectangle cell = new Rectangle(Gap + column * CellSize, Gap + row * CellSize, CellSize - 2, CellSize - 2);
						if (IsPicked(column, row))
							e.Graphics.FillRectangle(picked, cell);
						e.Graphics.DrawRectangle(border, cell);
					}
			using (Brush text = new SolidBrush(ForeColor))
				e.Graphics.DrawString(Caption, Font, text, Gap, 2 * Gap + cells.Height * CellSize);
		}

		bool CellAt(Point point, out int column, out int row)
		{
			column = (point.X - Gap) / CellSize;
			row = (point.Y - Gap) / CellSize;
			Size cells = ShownCells;
			return point.X >= Gap && point.Y >= Gap && column < cells.Width && row < cells.Height;
		}

		/// <summary>Sizing a table, the table follows the mouse.</summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int column, row;
			if (_Mode != TableMode.GetTableDimensions || !CellAt(e.Location, out column, out row))
				return;
			if (_NumColumns == column + 1 && _NumRows == row + 1)
				return;
			_NumColumns = column + 1;
			_NumRows = row + 1;
			UpdateSize();
			Invalidate();
		}

		/// <summary>A click accepts the table sized; in the other modes it moves the point (or cell) to the cell clicked.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			int column, row;
			if (e.Button != MouseButtons.Left || !CellAt(e.Location, out column, out row))
				return;
			switch (_Mode)
			{
				case TableMode.GetTableDimensions:
					_NumColumns = column + 1;
					_NumRows = row + 1;
					DialogResult = DialogResult.OK;
					return;
				case TableMode.SelectingCellLocation: _SelectedColumn = column; _SelectedRow = row; break;
				case TableMode.InsertingColumn: _ColumnInsertionPoint = column; break;
				case TableMode.InsertingRow: _RowInsertionPoint = row; break;
				case TableMode.DeletingColumns: _ColumnDeletionPoint = column; break;
				case TableMode.DeletingRows: _RowDeletionPoint = row; break;
			}
			Clamp();
			UpdateSize();
			Invalidate();
		}
	}
}
