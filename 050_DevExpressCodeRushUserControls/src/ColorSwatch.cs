/*
 * Provides a clickable color swatch that paints the current color, optionally with its name, and
 * drops down a popup holding a color grid, a custom-color button and a close button. The popup
 * opens on a click, on Space or Return, or on a mouse hover when DropDownOnMouseHover is set, and
 * each of these paths calls PrepareForPopup, which raises a static event so other swatches close
 * their open pickers. Setting Color recomputes the border color, text color and name, raises
 * ColorChange and repaints. The first color replaced while a popup is open is kept, and at
 * close-up it moves to a restore slot that Escape uses to undo the change.
 */
namespace DevExpress.CodeRush.UserControls {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.Controls.XtraBars;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Controls; 
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Base;
	using DevExpress.ZenmeRix.Platform;
	using System.Reflection;

  public class ColorSwatch : PopupContainerEdit {

		#region private declarations
		/// <summary>
		/// Static, so every live swatch hears it: a swatch about to open its picker raises it, and
		/// each other swatch with an open picker closes it.
		/// </summary>
		protected static event ShowingColorPickerEventHandler ShowingColorPicker;
		/// <summary>
		/// Static broadcast raised before a hover opens a picker, so other swatches whose pickers
		/// were opened by hover close them.
		/// </summary>
		protected static event ShowingColorPickerEventHandler CloseHoveredColorPickers;
		/// <summary>
		/// True while the custom color dialog is modal; ClosePopup ignores close requests during
		/// that time.
		/// </summary>
		private bool _ModalDialogIsUp;
		private bool _DropDownOnMouseHover; // default = false
		/// <summary>
		/// Set when a click lands within the hover grace period; OnMouseUp uses it to turn
		/// outer-click closing back on.
		/// </summary>
		private bool _WaitingForMouseUp;
		/// <summary>
		/// True when the current popup was opened by hovering, which enables the 500 ms grace
		/// period in OnMouseDown and QueryCloseUp.
		/// </summary>
		private bool _IsFromHover;
		/// <summary>
		/// Guards the shared counter so this swatch adds to it at most once per open popup and
		/// subtracts only if it had added.
		/// </summary>
		private bool _ColorPickerIsUp; // default = false
		/// <summary>
		/// Number of pickers currently open across all swatches; a hover opens a new picker only
		/// when this is zero after hovered pickers are asked to close.
		/// </summary>
		private static int _ColorPickerUpCount; // default = 0
		/// <summary>
		/// Time of the last close-up; a hover reopens the picker only after 2000 ms have passed
		/// since then.
		/// </summary>
		private DateTime _CloseUpTimeStamp = DateTime.Now;
		/// <summary>
		/// Time a hover opened the popup, the start of the 500 ms grace period.
		/// </summary>
		private DateTime _HoverUpTimeStamp = DateTime.Now;
		/// <summary>
		/// First color replaced since PrepareForPopup, or Empty when nothing has changed; close-up
		/// moves it into _RestoreColor.
		/// </summary>
		private Color _OriginalColor = Color.Empty;
		private Color _RestoreColor = Color.Empty;
		private Color _BorderColor;
		private Color _Color;
		private Color _TextColor;
		private System.ComponentModel.Container components = null;
		private string _ColorName;

		private ToolTip _ToolTip;
		private DevExpress.CodeRush.UserControls.CodeRushPopupContainer pccColorPicker;
		private ColorGridPicker ColorGrid1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCustomColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit btnClose;
		private System.Windows.Forms.ColorDialog dlgColor;
		private bool _ShowColorName;

		protected delegate void ShowingColorPickerEventHandler(ColorSwatch aColorSwatch);
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPopupContainerEdit Repository1;
		#endregion

	  public ColorSwatch() {
			Color = SystemColors.Control;
			// The handlers are attached to static events, so Dispose must remove them or the
			// disposed instance would keep receiving broadcasts.
			ShowingColorPicker += new ShowingColorPickerEventHandler(ColorSwatch_ShowingColorPicker);
			CloseHoveredColorPickers += new ShowingColorPickerEventHandler(ColorSwatch_CloseHoveredColorPickers);
			InitializeComponent();
			this.Properties.PopupControl = pccColorPicker;
			this.Properties.PopupSizeable = false;
			this.Properties.ShowPopupCloseButton = false;
		}

	  protected override void Dispose(bool disposing) {
			if(disposing) {
				ShowingColorPicker -= new ShowingColorPickerEventHandler(ColorSwatch_ShowingColorPicker);
				CloseHoveredColorPickers -= new ShowingColorPickerEventHandler(ColorSwatch_CloseHoveredColorPickers);
			}
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs pe) {
			base.OnPaint(pe);
			// Transparent is filled with the control background color instead.
			Brush brushFill = new SolidBrush(_Color);
			if(_Color == Color.Transparent) {
				brushFill.Dispose();
				brushFill = new SolidBrush(SystemColors.Control);
			}
			Rectangle clientrec = ClientRectangle;
			// Shrinking by one pixel keeps the right and bottom border lines inside the client
			// area, because DrawRectangle draws one pixel beyond the given width and height.
			clientrec.Width -= 1;
			clientrec.Height -= 1;
			pe.Graphics.FillRectangle(brushFill, clientrec);
			brushFill.Dispose();
			Pen penBorder = new Pen(_BorderColor);

			pe.Graphics.DrawRectangle(penBorder, clientrec);
			penBorder.Dispose();

			if(_ShowColorName) {
				DrawColorName(pe.Graphics, clientrec);
			}

			if(Focused) {
				// The focus rectangle is inset one more pixel so it sits inside the border.
				clientrec.X += 1;
				clientrec.Y += 1;
				clientrec.Width -= 1;
				clientrec.Height -= 1;
				ControlPaint.DrawFocusRectangle(pe.Graphics, clientrec, _BorderColor, _Color);
			}
		}

	  protected override void OnMouseDown(MouseEventArgs e) {

			bool IsPopupUp = this.IsPopupOpen;
			// If a hover opened the popup less than 500 ms ago, the click does not restart it:
			// outer-click closing is turned off until mouse up, so the click that follows a hover
			// keeps the picker open.
			if(IsPopupUp && _IsFromHover) {
				if((DateTime.Now - _HoverUpTimeStamp).TotalMilliseconds < 500) {
					InternalCloseOnOuterMouseClick = false;
					_WaitingForMouseUp = true;
				}
				else {
					PrepareForPopup(false);
				}
			}
			else {
				PrepareForPopup(false);
			}

			base.OnMouseDown(e);

			// When the base click handling opened the popup, the open state and shared count are
			// recorded here, as ShowColorGrid does for the other paths.
			if (!IsPopupUp && this.IsPopupOpen){
				_ColorPickerIsUp = true;
				_ColorPickerUpCount++;
			}
		}

	  protected override void OnMouseHover(EventArgs e) {
			base.OnMouseHover (e);
			if (this.IsPopupOpen) return;
			if (!_DropDownOnMouseHover) return;
			// Asks hover-opened pickers elsewhere to close; if a picker opened by a click is still
			// up the count stays above zero and no hover popup opens.
			if((DateTime.Now - _CloseUpTimeStamp).TotalMilliseconds > 2000) {
				// Make sure any open grids are hidden
				if(_ColorPickerUpCount > 0) {
					OnCloseHoveredColorPickers(this);
				}
				if(_ColorPickerUpCount == 0) {
					_HoverUpTimeStamp = DateTime.Now;
					ShowColorGrid(true);
				}
			}
		}

	  protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);
			if(_WaitingForMouseUp) {
				_WaitingForMouseUp = false;
				InternalCloseOnOuterMouseClick = true;
			}
		}

	  protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			Invalidate();
		}

	  protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			Invalidate();
		}

	  #region Component Designer generated code
		private void InitializeComponent() {
			this.Repository1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
			this.pccColorPicker = new CodeRushPopupContainer();
			this.btnCustomColor = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.ColorGrid1 = new DevExpress.CodeRush.UserControls.ColorGridPicker();
			this.btnClose = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
			this.dlgColor = new System.Windows.Forms.ColorDialog();
			this.pccColorPicker.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Repository1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnClose.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// Repository1
			// 
			this.Repository1.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																							new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.Repository1.Name = "Repository1";
			this.Repository1.PopupControl = this.pccColorPicker;
			this.Repository1.PopupSizeable = false;
			this.Repository1.ShowPopupCloseButton = false;
			// 
			// pccColorPicker
			// 
			this.pccColorPicker.CausesValidation = false;
			this.pccColorPicker.Controls.Add(this.btnCustomColor);
			this.pccColorPicker.Controls.Add(this.ColorGrid1);
			this.pccColorPicker.Controls.Add(this.btnClose);
			this.pccColorPicker.Location = new System.Drawing.Point(224, 2);
			this.pccColorPicker.Name = "pccColorPicker";
			this.pccColorPicker.Size = new System.Drawing.Size(128, 112);
			this.pccColorPicker.TabIndex = 4;
			this.pccColorPicker.EscapePressed += new System.EventHandler(this.pccColorPicker_EscapePressed);
			// 
			// btnCustomColor
			// 
			this.btnCustomColor.Location = new System.Drawing.Point(2, 2);
			this.btnCustomColor.Name = "btnCustomColor";
			this.btnCustomColor.Size = new System.Drawing.Size(120, 23);
			this.btnCustomColor.TabIndex = 1;
			this.btnCustomColor.Text = "Custom Color...";
			this.btnCustomColor.Click += new System.EventHandler(this.btnCustomColor_Click);
			// 
			// ColorGrid1
			// 
			this.ColorGrid1.Location = new System.Drawing.Point(2, 2);
			this.ColorGrid1.Name = "ColorGrid1";
			this.ColorGrid1.SelectedColor = System.Drawing.Color.Empty;
			this.ColorGrid1.Size = new System.Drawing.Size(120, 75);
			this.ColorGrid1.TabIndex = 0;
			this.ColorGrid1.EnterPressed += new System.EventHandler(this.pccColorPicker_EnterPressed);
			this.ColorGrid1.ColorChange += new DevExpress.CodeRush.UserControls.ColorEventHandler(this.ColorGrid1_ColorChange);
			this.ColorGrid1.EscapePressed += new System.EventHandler(this.pccColorPicker_EscapePressed);
			this.ColorGrid1.DoubleClick += new System.EventHandler(this.ColorGrid1_DoubleClick);
			// 
			// btnClose
			// 
			this.btnClose.EditValue = "btnClose";
			this.btnClose.Location = new System.Drawing.Point(192, 56);
			this.btnClose.Name = "btnClose";
			this.btnClose.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnClose.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																										new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Close)});
			this.btnClose.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.btnClose.Size = new System.Drawing.Size(15, 17);
			this.btnClose.TabIndex = 9;
			this.btnClose.ButtonClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.btnClose_ButtonClick);
			// 
			// ColorSwatch
			// 
			this.Controls.Add(this.pccColorPicker);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Size = new System.Drawing.Size(152, 19);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ColorSwatch_KeyDown);
			this.Resize += new System.EventHandler(this.ColorSwatch_Resize);
			this.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this.ColorSwatch_QueryCloseUp);
			this.CloseUp += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CloseUpEventHandler(this.pccColorPicker_CloseUp);
			this.Leave += new System.EventHandler(this.ColorSwatch_Leave);
			this.Enter += new System.EventHandler(this.ColorSwatch_Enter);
			this.pccColorPicker.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.btnClose.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Repository1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		protected virtual void LayoutPopupControls() {
			// Worked example with the designer sizes (grid 120x75 at 2,2, close button 15x17,
			// custom button 23 high): the custom button becomes 106x23, the container 128x106, the
			// close button moves to (0,84) and the custom button to (17,79), so both buttons sit
			// in a row under the grid.
			btnCustomColor.Size = new System.Drawing.Size(ColorGrid1.Width - btnClose.Width + 1, Math.Max(btnCustomColor.Height, btnClose.Height));
			pccColorPicker.Size = new System.Drawing.Size(ColorGrid1.Width + 8, ColorGrid1.Height + btnCustomColor.Height + 8);
			btnClose.Location = new System.Drawing.Point(ColorGrid1.Left - 2, ColorGrid1.Height + ColorGrid1.Top + 1 + btnCustomColor.Height - btnClose.Height);
			btnCustomColor.Location = new System.Drawing.Point(btnClose.Right + 2, ColorGrid1.Height + ColorGrid1.Top + 2);
		}

	  protected override Rectangle CalcPopupFormBounds(Size size) {
			Point pt = this.PointToScreen(Point.Empty);
			pt.Offset(Properties.PopupOffset.X, Properties.PopupOffset.Y);
			// The popup is placed below the swatch, or below AltBounds when it is set, and then
			// kept on screen by the base helpers.
			Point popupPreferedLocation = new Point(pt.X, pt.Y + (AltBounds.IsEmpty ? this.Height : AltBounds.Height));

			Point point = ControlUtils.CalcLocation(popupPreferedLocation, pt, size);
			// The returned size matches the container size that LayoutPopupControls computes,
			// whatever size was requested.
			size = new Size(ColorGrid1.Width + 8, ColorGrid1.Height + btnCustomColor.Height + 8);
			return ConstrainFormBounds(new Rectangle(point, size));
		}

	  public void PrepareForPopup(bool aFromHover) {
			// Raising the broadcast first closes any other swatch's picker before this one opens.
			OnShowingColorPicker(this);
			LayoutPopupControls();
			_IsFromHover = aFromHover;
			// Clearing both slots starts a new undo session, so Escape can only restore a color
			// replaced during this popup.
			_RestoreColor = Color.Empty;
			_OriginalColor = Color.Empty;
			ColorGrid1.SelectedColor = Color;
		}
		protected override PopupBaseForm CreatePopupForm() {
			PopupBaseForm aPopupForm = base.CreatePopupForm();
			// TopMost keeps the popup above other windows.
			aPopupForm.TopMost = true;
			return aPopupForm;
		}

	  protected virtual void ShowColorGrid(bool aFromHover) {
			// Prevents a second open and a double increment of the shared count.
			if(_ColorPickerIsUp)
				return;
			PrepareForPopup(aFromHover);
			ShowPopup();
			_ColorPickerIsUp = true;
			_ColorPickerUpCount++;
			ColorGrid1.Focus();
		}

	  public void ShowColorGrid() {
			ShowColorGrid(false);
		}

		public void DoCloseUp() {
			if(_ColorPickerIsUp) {
				ClosePopup();
			}
		}

		private void pccColorPicker_CloseUp(object sender, CloseUpEventArgs e) {
			// The count is lowered only if this swatch raised it, keeping the shared count from
			// going negative.
			if(_ColorPickerIsUp) {
				_ColorPickerUpCount --;
			}
			_ColorPickerIsUp = false;
			_CloseUpTimeStamp = DateTime.Now;
			// Hands the first replaced color to Escape, which runs its check after this close-up.
			_RestoreColor = _OriginalColor;
			_OriginalColor = Color.Empty;
		}

		void ColorGrid1_ColorChange(object aSender, Color aColor) {
			this.Color = aColor;
		}

	  private void btnCustomColor_Click(object sender, EventArgs e) {
			dlgColor.Color = Color;
			dlgColor.FullOpen = true;
			// Outer clicks and focus loss are turned off while the modal dialog has focus, and
			// _ModalDialogIsUp blocks ClosePopup; the finally block turns them back on even if the
			// dialog throws.
			_ModalDialogIsUp = true;
			bool aDoColorCloseUp = false;
			try {
				InternalCloseOnLostFocus = false;
				InternalCloseOnOuterMouseClick = false;
				if(dlgColor.ShowDialog(TopLevelControl) == DialogResult.OK) {
					Color = dlgColor.Color;
					ColorGrid1.SelectedColor = dlgColor.Color;
					aDoColorCloseUp = true;
				}
			}
			finally {
				InternalCloseOnLostFocus = true;
				InternalCloseOnOuterMouseClick = true;
				_ModalDialogIsUp = false;
			}
			if(aDoColorCloseUp) {
				// Clearing the hover flag keeps QueryCloseUp's grace period from cancelling this
				// close.
				_IsFromHover = false;
				DoCloseUp();
			}
			else {
				// On cancel the popup stays open and focus goes back to the button.
				btnCustomColor.Focus();
			}
		}

		private void pccColorPicker_EnterPressed(object sender, EventArgs e) {
			DoCloseUp();
		}
		private void pccColorPicker_EscapePressed(object sender, EventArgs e) {
			// Escape closes first, so that close-up records the replaced color, and then restores
			// it; when no color was replaced it just closes.
			DoCloseUp();
			if (_RestoreColor != Color.Empty)
				Color = _RestoreColor;
		}
		private void ColorSwatch_Resize(object sender, EventArgs e) {
			Invalidate();
		}
		protected override bool IsInputKey(Keys keyData) {
			// Return and Escape are treated as input keys, so they reach the control's key
			// handling instead of the form's dialog key handling.
			if(keyData == Keys.Return || keyData == Keys.Escape)
				return true;
			return base.IsInputKey(keyData);
		}
		private void ColorSwatch_KeyDown(object sender, KeyEventArgs e) {
			if(e.KeyData == Keys.Space || e.KeyData == Keys.Return) {
				ShowColorGrid(false);
			}
		}

		private void ColorSwatch_Enter(object sender, EventArgs e) {
			Invalidate();
		}
		private void ColorSwatch_Leave(object sender, EventArgs e) {
			Invalidate();
		}
		private void ColorGrid1_DoubleClick(object sender, EventArgs e) {
			DoCloseUp();
		}

		private void DrawColorName(Graphics aGraphics, Rectangle aRectangle) {
			Brush textBrush = new SolidBrush(_TextColor);
			StringFormat sf = StringFormat.GenericDefault;
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			aGraphics.DrawString(_ColorName, this.Font, textBrush, aRectangle, sf);
			textBrush.Dispose();
			sf.Dispose();
		}

	  protected virtual void CalculateColors() {
			try {
				// Light colors get a border 0.3 darker in lightness and darker text, dark colors
				// the opposite; for example a GrayScale of 0.8 gives a brightness offset of
				// (int)(-0.3 * 30) - 40 = -49. Any exception leaves the previous border, text
				// color and name unchanged.
				DevExpress.ZenmeRix.Platform.Drawing.Color dxColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<Color>(_Color);
				HueSatLight aHSL = new HueSatLight(dxColor);
				if(aHSL.IsLight) {
					aHSL.Lightness = aHSL.Lightness - 0.3;
					_TextColor = ColorCell.AdjustBrightness(_Color, (int)((0.5 - aHSL.GrayScale) * 30) - 40);
				}
				else {
					aHSL.Lightness = aHSL.Lightness + 0.3;
					_TextColor = ColorCell.AdjustBrightness(_Color, (int)((0.5 - aHSL.GrayScale) * 30) + 40);
				}
                _BorderColor = PlatformEngine.ConvertBack<Color>(aHSL.AsRGB);

				// Red 255, green 128 and blue 0 give "RGB: FF8000"; a known color such as Red
				// gives "Red (RGB: FF0000)".
				string RGBValue = string.Format("RGB: {0:X2}{1:X2}{2:X2}", _Color.R, _Color.G, _Color.B);
				if (_Color.IsKnownColor) _ColorName = string.Format("{0} ({1})", _Color.Name, RGBValue);
				else _ColorName = RGBValue;
			}
			catch {
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetColor(Color color) {
			if(_Color == color)
				return;
			if (_OriginalColor == Color.Empty) {
				_OriginalColor = _Color;
			}
			_Color = color;
			CalculateColors();
			Invalidate();
		}

	  protected virtual void OnColorChange() {
			// The tooltip is updated before ColorChange is raised, so handlers see the new hint.
			if(_ToolTip != null) {
				_ToolTip.SetToolTip(this, _ColorName);
			}
			if(ColorChange != null) {
				ColorChange(this, EventArgs.Empty);
			}
		}

	  public static void OnCloseHoveredColorPickers(ColorSwatch aColorSwatch) {
			if (CloseHoveredColorPickers != null){
				CloseHoveredColorPickers(aColorSwatch);
			}
		}

	  public static void OnShowingColorPicker(ColorSwatch aColorSwatch) {
			if (ShowingColorPicker != null){
				ShowingColorPicker(aColorSwatch);
			}
		}
		#region public interface

		[Category("Appearance"), Description("The selected color.")]
		public Color Color {
			get {return _Color;}
			set {
				// Setting the same color again does nothing: no event and no repaint.
				if(_Color == value)
					return;
				if(_OriginalColor == Color.Empty) {
					_OriginalColor = _Color;
				}
				_Color = value;
				CalculateColors();
				OnColorChange();
				Invalidate();
			}
		}
		[Category("Behavior"), Description("Determines whether mouse hovers over the color swatch will cause the color picker grid to drop down.")]
		public bool DropDownOnMouseHover {
			get {return _DropDownOnMouseHover;}
			set {_DropDownOnMouseHover = value;}
		}
		[Category("Appearance"), Description("The name of the selected color.")]
		public string ColorName {
			get {return _ColorName;}
		}
		[Category("Behavior"), Description("Reference to a ToolTip component. This ColorSwatch will automatically set its hint to the color name when the color changes.")]
		public ToolTip ToolTip {
			get {return _ToolTip;}
			set {_ToolTip = value;}
		}
		[Category("Appearance"), Description("Shows the name of the color inside the color swatch.")]
		public bool ShowColorName {
			get {return _ShowColorName;}
			set {
				if(_ShowColorName == value) 
					return;
				_ShowColorName = value; 
				Invalidate();
			}
		}

		[Category("Action"), Description("Occurs when the color changes.")]
		public event EventHandler ColorChange;
		#endregion

		private void ColorSwatch_ShowingColorPicker(ColorSwatch aColorSwatch) {
			if(aColorSwatch != this) {
				// Only the swatch that raised the broadcast keeps its picker; each other swatch
				// with an open picker closes it.
				if(_ColorPickerIsUp)
					DoCloseUp();
			}
		}

	  private void ColorSwatch_CloseHoveredColorPickers(ColorSwatch aColorSwatch) {
			if(aColorSwatch != this) {
				// Only pickers opened by hover close here, so a picker opened by a click stays up.
				if(_IsFromHover)
					DoCloseUp();
			}
		}

	  private void ColorSwatch_QueryCloseUp(object sender, CancelEventArgs e) {
			if(_IsFromHover) {
				// Within 500 ms of a hover-opened popup, close requests are cancelled so the
				// pointer moving onto the popup does not dismiss it.
				if((DateTime.Now - _HoverUpTimeStamp).TotalMilliseconds < 500){
					e.Cancel = true;
				}
			}
		}

		protected override void ClosePopup(PopupCloseMode closeMode) {
			if(_ModalDialogIsUp) 
				return;
			base.ClosePopup (closeMode);
		}

	  #region Non Public Property Value Setter
		public PropertyInfo GetNonPublicPropertyInfo(object aObject, string aPropName) {
			// Searches non-public instance properties of the runtime type for an exact name match,
			// returning null when none matches.
			System.Reflection.PropertyInfo[] aPropertyArray = aObject.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (PropertyInfo aPropInfo in aPropertyArray) {
				if (aPropInfo.Name == aPropName)
					return aPropInfo;
			}
			return null;
		}
		public void SetNonPublicValue(object aObject, string aPropName, object aValue) {
			System.Reflection.PropertyInfo aPropInfo = GetNonPublicPropertyInfo(aObject, aPropName);
			// A missing property is silently ignored.
			if (aPropInfo != null)
				aPropInfo.SetValue(aObject, aValue, new object[0]);
		}
		#endregion

		private void btnClose_ButtonClick(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventArgs e) {
			if (e.Button.Kind == ButtonPredefines.Close)
			{
				_IsFromHover = false;
				DoCloseUp();
			}
		}
		public bool InternalCloseOnOuterMouseClick {
			get { return this.Properties.CloseOnOuterMouseClick; }
			// The getter reads the public setting, while the setter writes the named non-public
			// member by reflection, so a change takes effect only if that name is found.
			set { SetNonPublicValue(this.Properties, "_closeOnOuterMouseClick", value); }
		}
		public bool InternalCloseOnLostFocus {
			get { return this.Properties.CloseOnLostFocus; }
			set { SetNonPublicValue(this.Properties, "_closeOnLostFocus", value); }
		}
	}
}
