/*
 * Draws a grid of color cells, with one column per hue and one row per shade, and lets the user
 * pick a color with the mouse or keyboard. The constructor seeds the middle row with five base
 * colors. It then fills each column outward from that row, using each cell's _ShadowColor and
 * _HighlightColor. Focus (the cell under the cursor or arrow keys) and selection (the chosen
 * color) are tracked separately. FocusCell and SelectCell repaint only the affected cells through
 * a Graphics taken from the window handle, while OnPaint redraws the whole grid. Selecting raises
 * ColorChange, and Enter and Escape raise their own events.
 */
namespace DevExpress.CodeRush.UserControls {
	[System.ComponentModel.ToolboxItem(false)]
    public class ColorGridPicker : System.Windows.Forms.Control {
		private static int NumHues = 5;
		private static int NumShades = 5;
		/// <summary>
		/// With five shades this is 5 / 2 = 2, the middle row, where the base colors are seeded.
		/// </summary>
		private static int MidColorIndex = NumShades / 2;

		// Designer Variables
		private System.ComponentModel.Container components;
		
		/// <summary>
		/// Set by arrow-key navigation and cleared by mouse hover; Enter selects the focused cell
		/// only while this is true.
		/// </summary>
		private bool _FocusIsFromKeyboard = false;
		private ColorCell _SelectedCell;
		private ColorCell _FocusedCell;
		/// <summary>
		/// Focus state at the last focus repaint; FocusCell compares it with _HasFocus to skip
		/// redundant redraws but still repaint when focus is gained or lost.
		/// </summary>
		private bool _LastPaintHadFocus;
		private bool _HasFocus;
		private System.Drawing.Color _SelectedColor;
		/// <summary>
		/// Indexed [hue, shade]: the first index is the column, the second the row.
		/// </summary>
		private ColorCell[,] _Cells = new ColorCell[NumHues, NumShades];

		public ColorGridPicker() {
			InitializeComponent();
			// The cells must exist before their colors are set below.
			BuildGrid();
			_Cells[0, MidColorIndex].Color = System.Drawing.Color.FromArgb(255, 13, 13);
			_Cells[1, MidColorIndex].Color = System.Drawing.Color.FromArgb(255, 153, 13);
			_Cells[2, MidColorIndex].Color = System.Drawing.Color.FromArgb(63, 218, 63);
			_Cells[3, MidColorIndex].Color = System.Drawing.Color.FromArgb(78, 118, 238);
			_Cells[4, MidColorIndex].Color = System.Drawing.Color.FromArgb(151, 56, 239);
			// Runs after the middle row is seeded, since every other shade is derived from it.
			CalculateShades();
			CalculateSize();
		}
		private void BuildGrid() {
			for (int i = 0; i < NumHues; i++) {
				for (int j = 0; j < NumShades; j++) {
					ColorCell cell = new ColorCell();
					// Example: the cell at hue 2, shade 3 is placed at (2 * ColorCell.Width, 3 *
					// ColorCell.Height).
					cell.X = i * ColorCell.Width;
					cell.Y = j * ColorCell.Height;
					_Cells[i, j] = cell;
				}
			}
			// Starts keyboard focus at the top-left cell so the arrow keys have a starting point.
			_FocusedCell = _Cells[0, 0];
		}
		private void CalculateShades() {
			CalculateShades(0);
			for (int i = 0; i < NumHues; i++) {
				CalculateShades(i);
			}
		}
		/// <summary>
		/// Each cell below the middle takes the _ShadowColor of the cell above it, and each cell
		/// above takes the _HighlightColor of the cell below it. Each column is therefore built one
		/// step at a time from its base color.
		/// </summary>
		private void CalculateShades(int aHueIndex) {
			System.Drawing.Color midColor = _Cells[aHueIndex, MidColorIndex].Color;
			// Calculate down the column toward the shadow
			for (int j = MidColorIndex + 1; j < NumShades; j++) {
				_Cells[aHueIndex, j].Color = _Cells[aHueIndex, j - 1]._ShadowColor;
			}
			// Calculate up the column toward the highlight
			for (int j = MidColorIndex - 1; j >= 0; j--) {
				_Cells[aHueIndex, j].Color = _Cells[aHueIndex, j + 1]._HighlightColor;
			}
		}
		public void CalculateSize() {
			// Size comes only from the cell counts, so the control always fits the grid exactly.
			int height = (ColorCell.Height * NumShades);
			int width = (ColorCell.Width * NumHues);
			this.Size = new System.Drawing.Size(width, height);
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.Size = new System.Drawing.Size(136, 128);
			this.SizeChanged += new System.EventHandler(this.ColorGridPicker_SizeChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ColorGridPicker_KeyDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColorGridPicker_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorGridPicker_MouseDown);
		}
		public void DrawCells(System.Drawing.Graphics aGraphics) {
			ColorCell paintFocusedCell;
			// Passing no focused cell while the control lacks focus keeps the focus mark from
			// being drawn.
			if (_HasFocus)
				paintFocusedCell = _FocusedCell;
			else
				paintFocusedCell = null;
			for (int i = 0; i < NumHues; i++) {
				for (int j = 0; j < NumShades; j++) {
					_Cells[i, j].Draw(aGraphics, _SelectedCell, paintFocusedCell);
				}
			}
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint(e);
			DrawCells(e.Graphics);
		}
		private void ColorGridPicker_SizeChanged(object sender, System.EventArgs e) {
			// Resetting Size here makes any resize snap back to the grid's dimensions.
			CalculateSize();
		}
		private void ColorGridPicker_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Hovering moves focus only while the control has focus.
			if (!_HasFocus) return;
			for (int i = 0; i < NumHues; i++) {
				for (int j = 0; j < NumShades; j++) {
					if (_Cells[i, j].ContainsPoint(e.X, e.Y)) {
						FocusCell(_Cells[i, j]);
						// Marks focus as mouse-driven so that a following Enter does not select
						// the hovered cell.
						_FocusIsFromKeyboard = false;
						return;
					}
				}
			}
		}
		public void FocusCell(ColorCell aColorCell) {
			// Returns early only when both the cell and the focus state are unchanged. OnEnter and
			// OnLeave set _LastPaintHadFocus opposite to _HasFocus to force a repaint of the same
			// cell.
			if (_FocusedCell == aColorCell && _LastPaintHadFocus == _HasFocus)
				return;

			_LastPaintHadFocus = _HasFocus;
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(this.Handle)) {
				// Redraws the old focused cell without the focus mark.
				if (_FocusedCell != null)
					_FocusedCell.Draw(g, _SelectedCell, null);

				_FocusedCell = aColorCell;

				// The new cell gets the focus mark only while the control has focus.
				if (_FocusedCell != null && _HasFocus)
					_FocusedCell.Draw(g, _SelectedCell, _FocusedCell);
			}

		}
		/// <summary>
		/// Moves focus to the new cell, erases the selection mark from the old cell, draws it on
		/// the new cell and raises ColorChange with the new cell's color. Passing null clears the
		/// selection without moving focus or raising ColorChange.
		/// </summary>
		public void SelectCell(ColorCell aColorCell) {
			if (_SelectedCell == aColorCell)
				return;
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(this.Handle)) {
				if (aColorCell != null)
					_FocusedCell = aColorCell;
				ColorCell paintFocusedCell;
				if (_HasFocus)
					paintFocusedCell = _FocusedCell;
				else
					paintFocusedCell = null;

				// Drawing with no selected cell erases the old cell's selection mark.
				if (_SelectedCell != null)
					_SelectedCell.Draw(g, null, paintFocusedCell);

				_SelectedCell = aColorCell;

				if (_SelectedCell != null) {
					_SelectedCell.Draw(g, _SelectedCell, paintFocusedCell);
					SetSelectedColor(_SelectedCell.Color);
				}
			}
		}
		private void ColorGridPicker_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			for (int i = 0; i < NumHues; i++) {
				for (int j = 0; j < NumShades; j++) {
					if (_Cells[i, j].ContainsPoint(e.X, e.Y)) {
						SelectCell(_Cells[i, j]);
						// Marks the control as focused ahead of Focus() so the next FocusCell call
						// repaints the focus mark instead of returning early.
						if (!this.Focused) {
							_LastPaintHadFocus = false;
							_HasFocus = true;
							this.Focus();
						}
						return;
					}
				}
			}
		}
		/// <summary>
		/// Linear search; yields -1, -1 and false when the cell is not in the grid, for example
		/// null.
		/// </summary>
		private bool GetIndexes(ColorCell aColorCell, out int aHueIndex, out int aShadeIndex) {
			for (int i = 0; i < NumHues; i++) {
				for (int j = 0; j < NumShades; j++) {
					if (_Cells[i, j] == aColorCell) {
						aHueIndex = i;
						aShadeIndex = j;
						return true;
					}
				}
			}
			aHueIndex = -1;
			aShadeIndex = -1;
			return false;
		}
		/// <summary>
		/// Compares ARGB values so a named color matches a cell with the same components; returns
		/// the first match in column order, or null when no cell has that color.
		/// </summary>
		private ColorCell GetCell(System.Drawing.Color aColor) {
			for (int i = 0; i < NumHues; i++) {
				for (int j = 0; j < NumShades; j++) {
					if (_Cells[i, j].Color.ToArgb() == aColor.ToArgb())
						return _Cells[i, j];
				}
			}
			return null;
		}
		/// <summary>
		/// Reporting these keys as input keys lets them reach KeyDown instead of being used for
		/// dialog navigation.
		/// </summary>
		protected override bool IsInputKey(System.Windows.Forms.Keys keyData) {
			switch (keyData) {
				case System.Windows.Forms.Keys.Left:
				case System.Windows.Forms.Keys.Up:
				case System.Windows.Forms.Keys.Right:
				case System.Windows.Forms.Keys.Down:
				case System.Windows.Forms.Keys.Return:
				case System.Windows.Forms.Keys.Escape:
					return true;
			}
			return base.IsInputKey(keyData);
		}
		private void ColorGridPicker_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			int i = -1;
			int j = -1;
			if (e.KeyData == System.Windows.Forms.Keys.Right) {
				if (!GetIndexes(_FocusedCell, out i, out j))
					return;

				// Arrow keys wrap around: Right from the last hue (i = 4) goes to i = 0, and Up
				// from shade 0 goes to shade 4.
				if (i < (NumHues - 1)) i++;
				else i = 0;
			}
			else if (e.KeyData == System.Windows.Forms.Keys.Left) {
				if (!GetIndexes(_FocusedCell, out i, out j))
					return;

				if (i > 0) i--;
				else i = NumHues - 1;
			}
			else if (e.KeyData == System.Windows.Forms.Keys.Up) {
				if (!GetIndexes(_FocusedCell, out i, out j))
					return;

				if (j > 0) j--;
				else j = NumShades - 1;
			}
			else if (e.KeyData == System.Windows.Forms.Keys.Down) {
				if (!GetIndexes(_FocusedCell, out i, out j))
					return;

				if (j < (NumShades - 1)) j++;
				else j = 0;
			}
			else if (e.KeyData == System.Windows.Forms.Keys.Space) {
				if (!GetIndexes(_FocusedCell, out i, out j))
					return;
				SelectCell(_Cells[i, j]);
				return;
			}
			else if (e.KeyData == System.Windows.Forms.Keys.Escape) {
				OnEscapePressed();
				return;
			}
			else if (e.KeyData == System.Windows.Forms.Keys.Return) {
				// EnterPressed fires before the selection changes, so its handlers still see the
				// previous SelectedColor.
				OnEnterPressed();
				if (_FocusedCell != null && _FocusIsFromKeyboard)
					SelectCell(_FocusedCell);
				return;
			}
			else
				return;

			// Only the arrow keys reach this point, because every other handled key returned
			// above.
			_FocusIsFromKeyboard = true;
			FocusCell(_Cells[i, j]);
		}
		[System.ComponentModel.Description("Occurs when the selected color changes.")]
		public event ColorEventHandler ColorChange;
		/// <summary>
		/// Passes the control as sender; does nothing when no handler is attached.
		/// </summary>
		public virtual void OnColorChange(System.Drawing.Color aColor) {
			if (this.ColorChange != null)
				this.ColorChange(this, aColor);
		}
		/// <summary>
		/// Raises ColorChange even when the stored value is unchanged.
		/// </summary>
		public void SetSelectedColor(System.Drawing.Color aColor) {
			_SelectedColor = aColor;
			OnColorChange(_SelectedColor);
		}
		protected override void OnLeave(System.EventArgs e) {
			base.OnLeave(e);
			// Setting _LastPaintHadFocus opposite to _HasFocus forces FocusCell to redraw the
			// current cell, here without its focus mark.
			_HasFocus = false;
			_LastPaintHadFocus = true;
			FocusCell(_FocusedCell);
		}
		protected override void OnEnter(System.EventArgs e) {
			base.OnEnter(e);
			// The same forcing trick as in OnLeave, this time drawing the focus mark back on.
			_HasFocus = true;
			_LastPaintHadFocus = false;
			FocusCell(_FocusedCell);
		}
		public void OnEscapePressed() {
			if (EscapePressed != null)
				this.EscapePressed(this, System.EventArgs.Empty);
		}
		public void OnEnterPressed() {
			if (EnterPressed != null)
				this.EnterPressed(this, System.EventArgs.Empty);
		}
		public event System.EventHandler EnterPressed;
		public event System.EventHandler EscapePressed;
		public System.Drawing.Color SelectedColor {
			get {
				return _SelectedColor;
			}
			set {
				// An equal color is ignored, so no event is raised.
				if (_SelectedColor == value)
					return;
				ColorCell c = GetCell(value);
				SelectCell(c);
				// A color not found in the grid clears the selection and is still stored and
				// reported through ColorChange.
				if (c == null)
					SetSelectedColor(value);
			}
		}
	}
}
