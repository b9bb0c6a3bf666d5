// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the editors and plain controls, each built on the nearest Windows Forms control, with only the
// members the parts call. Text, spin, combo and track editors keep a Windows Forms control inside
// and pass its value through EditValue; the check box paints itself and toggles on click or space.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical, Both }
	public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }
	public enum LineLocation { Default, Left, Right, Top, Bottom, Center }
	public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }

	public class ListBoxDrawItemEventArgs : EventArgs {
		public ListBoxDrawItemEventArgs(Graphics graphics, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state) {
			Graphics = graphics; Cache = new GraphicsCache(graphics); Appearance = appearance; Bounds = bounds; Item = item; Index = index; State = state;
		}
		public Graphics Graphics { get; private set; }
		public GraphicsCache Cache { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public Rectangle Bounds { get; private set; }
		public object Item { get; private set; }
		public int Index { get; private set; }
		public DrawItemState State { get; private set; }
		public bool Handled { get; set; }
	}
	public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

	/// <summary>Helpers shared by the controls that keep an appearance and a look and feel.</summary>
	static class StyleHelper {
		internal static AppearanceObject Bind(Control control) {
			AppearanceObject appearance = new AppearanceObject();
			appearance.Bind(control);
			return appearance;
		}
	}

	/// <summary>A control of the suite: a Windows Forms control with tool tips and a look and feel.</summary>
	public class BaseControl : Control {
		string toolTip;
		public BaseControl() { LookAndFeel = new UserLookAndFeel(); }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public ToolTipController ToolTipController { get; set; }
		public string ToolTip {
			get { return toolTip; }
			set { toolTip = value; (ToolTipController ?? ToolTipController.DefaultController).SetToolTip(this, value); }
		}
		public string ToolTipTitle { get; set; }
		public ToolTipIconType ToolTipIconType { get; set; }
	}

	/// <summary>
	/// An editor of one value. EditValue is the value; EditValueChanging may cancel a change and
	/// EditValueChanged tells of it. Properties holds the settings, shared by the cell editors it makes.
	/// </summary>
	public class BaseEdit : BaseControl {
		RepositoryItem properties;
		object editValue;
		int lockEditValue;
		public BaseEdit() {
			properties = CreateRepositoryItem();
			properties.OwnerEdit = this;
			properties.Appearance.Bind(this);
			properties.PropertiesChanged += delegate { OnPropertiesChanged(); };
			SetStyle(ControlStyles.ResizeRedraw, true);
		}
		protected virtual RepositoryItem CreateRepositoryItem() { return new RepositoryItem(); }
		public RepositoryItem Properties { get { return properties; } }
		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;
		public virtual string EditorTypeName { get { return properties.EditorTypeName; } }
		public BorderStyles BorderStyle { get { return properties.BorderStyle; } set { properties.BorderStyle = value; } }
		public object MenuManager { get; set; }
		public bool AutoSizeInLayoutControl { get; set; }
		public virtual bool IsEditorActive { get { return ContainsFocus; } }
		public bool EditorContainsFocus { get { return ContainsFocus; } }
		/// <summary>Sets the value without telling EditValueChanging, which cannot refuse it.</summary>
		public void SetEditValue(object value) { lockEditValue++; try { EditValue = value; } finally { lockEditValue--; } }
		public bool IsModified { get; set; }
		public string ErrorText { get; set; }
		public bool ReadOnly { get { return properties.ReadOnly; } set { properties.ReadOnly = value; } }
		[Bindable(true)]
		public virtual object EditValue {
			get { return editValue; }
			set {
				if(object.Equals(editValue, value)) return;
				ChangingEventArgs e = new ChangingEventArgs(editValue, value);
				if(lockEditValue == 0) {
					OnEditValueChanging(e);
					if(e.Cancel) { OnEditValueRejected(); return; }
				}
				editValue = properties.ConvertValue(this, e.NewValue, true);
				IsModified = true;
				lockEditValue++;
				try { OnEditValueChanged(); } finally { lockEditValue--; }
			}
		}
		public override string Text {
			get { return properties.GetDisplayText(EditValue); }
			set { EditValue = value; }
		}
		public virtual bool DoValidate() {
			CancelEventArgs e = new CancelEventArgs();
			OnValidating(e);
			if(e.Cancel) return false;
			OnValidated(EventArgs.Empty);
			return true;
		}
		public virtual void SelectAll() { }
		public virtual void Reset() { EditValue = null; }
		protected virtual void OnEditValueChanging(ChangingEventArgs e) {
			properties.RaiseEditValueChanging(this, e);
			if(EditValueChanging != null) EditValueChanging(this, e);
		}
		/// <summary>Puts a refused value back into the inner control.</summary>
		protected virtual void OnEditValueRejected() { }
		protected virtual void OnEditValueChanged() {
			properties.RaiseEditValueChanged(this, EventArgs.Empty);
			if(EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
			base.OnTextChanged(EventArgs.Empty);
			Invalidate();
		}
		protected virtual void OnPropertiesChanged() { Invalidate(); }
		protected override void OnEnter(EventArgs e) { base.OnEnter(e); properties.RaiseEnter(this); }
		protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); properties.RaiseKeyDown(this, e); }
		protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); properties.RaiseDoubleClick(this); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(Controls.Count > 0) return;
			using(Brush b = new SolidBrush(ForeColor))
				e.Graphics.DrawString(Text, Font, b, ClientRectangle, properties.Appearance.GetStringFormat());
		}
	}

	/// <summary>A one-line text editor: a Windows Forms text box whose text is the edit value.</summary>
	public partial class TextEdit : BaseEdit {
		readonly TextBox textBox;
		bool syncing;
		public TextEdit() {
			textBox = CreateTextBox();
			textBox.Dock = DockStyle.Fill;
			textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			textBox.TextChanged += delegate {
				if(syncing) return;
				if(Properties.Mask.IsMatch(textBox.Text)) EditValue = textBox.Text; else SyncText();
			};
			textBox.KeyDown += delegate(object s, KeyEventArgs e) { OnKeyDown(e); };
			textBox.KeyUp += delegate(object s, KeyEventArgs e) { OnKeyUp(e); };
			textBox.KeyPress += delegate(object s, KeyPressEventArgs e) { OnKeyPress(e); };
			textBox.Enter += delegate { OnEnter(EventArgs.Empty); };
			textBox.Leave += delegate { OnLeave(EventArgs.Empty); };
			textBox.Click += delegate { OnClick(EventArgs.Empty); };
			textBox.DoubleClick += delegate { OnDoubleClick(EventArgs.Empty); };
			textBox.MouseUp += delegate(object s, MouseEventArgs e) { OnMouseUp(e); };
			textBox.MouseDown += delegate(object s, MouseEventArgs e) { OnMouseDown(e); };
			Controls.Add(textBox);
			Size = new Size(100, 20);
			ApplyProperties();
		}
		protected virtual TextBox CreateTextBox() { return new TextBox(); }
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTextEdit(); }
		public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }
		/// <summary>The Windows Forms text box that holds the text.</summary>
		protected internal TextBox MaskBox { get { return textBox; } }
		public override string Text {
			get { return EditValue == null ? string.Empty : Convert.ToString(EditValue); }
			set { EditValue = value; }
		}
		public int SelectionStart { get { return textBox.SelectionStart; } set { textBox.SelectionStart = value; } }
		public int SelectionLength { get { return textBox.SelectionLength; } set { textBox.SelectionLength = value; } }
		public string SelectedText { get { return textBox.SelectedText; } set { textBox.SelectedText = value; } }
		public override void SelectAll() { textBox.SelectAll(); }
		public void Select(int start, int length) { textBox.Select(start, length); }
		public void DeselectAll() { textBox.DeselectAll(); }
		public void ScrollToCaret() { textBox.ScrollToCaret(); }
		public new bool Focus() { return textBox.Focus(); }
		public override bool Focused { get { return textBox.Focused; } }
		protected override void OnEditValueChanged() {
			SyncText();
			base.OnEditValueChanged();
		}
		protected override void OnEditValueRejected() { SyncText(); }
		void SyncText() {
			string text = Properties.GetDisplayText(EditValue);
			if(EditValue is string) text = (string)EditValue;
			if(textBox.Text == text) return;
			syncing = true;
			try { textBox.Text = text; } finally { syncing = false; }
		}
		protected override void OnPropertiesChanged() { ApplyProperties(); base.OnPropertiesChanged(); }
		void ApplyProperties() {
			RepositoryItemTextEdit p = Properties;
			textBox.ReadOnly = p.ReadOnly;
			textBox.MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
			textBox.PasswordChar = p.PasswordChar;
			textBox.CharacterCasing = p.CharacterCasing;
		}
		protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); textBox.BackColor = BackColor; }
		protected override void OnForeColorChanged(EventArgs e) { base.OnForeColorChanged(e); textBox.ForeColor = ForeColor; }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); textBox.Font = Font; }
	}

	public class MemoEdit : TextEdit {
		protected override TextBox CreateTextBox() { return new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical }; }
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemMemoEdit(); }
		public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
		public string[] Lines { get { return MaskBox.Lines; } set { MaskBox.Lines = value; } }
	}

	/// <summary>A text editor with buttons at its right; a button's click raises ButtonClick.</summary>
	public class ButtonEdit : TextEdit {
		readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };
		public ButtonEdit() {
			Controls.Add(buttonPanel);
			Properties.Buttons.CollectionChanged += delegate { BuildButtons(); };
			BuildButtons();
			MaskBox.Visible = ShowsTextBox;
		}
		/// <summary>Whether the text box shows (not where the properties hide the text editor).</summary>
		protected virtual bool ShowsTextBox { get { return Properties.TextEditStyle != TextEditStyles.HideTextEditor; } }
		protected override void OnPropertiesChanged() { MaskBox.Visible = ShowsTextBox; base.OnPropertiesChanged(); }
		public event ButtonPressedEventHandler ButtonClick;
		public event ButtonPressedEventHandler ButtonPressed;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemButtonEdit(); }
		public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }
		void BuildButtons() {
			buttonPanel.Controls.Clear();
			foreach(EditorButton b in Properties.Buttons) {
				if(!b.Visible) continue;
				EditorButton button = b;
				Button control = new Button { Text = b.DisplayText, Width = b.Width > 0 ? b.Width : 20, Height = 18, Enabled = b.Enabled, Margin = Padding.Empty, Image = b.Image, Tag = b };
				control.Click += delegate { PerformClick(button); };
				buttonPanel.Controls.Add(control);
			}
		}
		/// <summary>Raises the click of one of the buttons.</summary>
		public virtual void PerformClick(EditorButton button) {
			ButtonPressedEventArgs e = new ButtonPressedEventArgs(button);
			OnClickButton(e);
		}
		protected virtual void OnClickButton(ButtonPressedEventArgs e) {
			Properties.RaiseButtonClick(this, e);
			if(ButtonPressed != null) ButtonPressed(this, e);
			if(ButtonClick != null) ButtonClick(this, e);
		}
	}

	/// <summary>A panel that a popup container editor shows below itself; hidden where the designer places it.</summary>
	public partial class PopupContainerControl : Panel {
		public PopupContainerControl() { Appearance = StyleHelper.Bind(this); Visible = false; }
		public AppearanceObject Appearance { get; private set; }
		public PopupContainerEdit OwnerEdit { get; internal set; }
	}

	/// <summary>
	/// A button editor whose button (or a click on the editor) shows its PopupContainerControl in a
	/// borderless popup form below itself (CalcPopupFormBounds). The popup closes when it loses the
	/// focus (Properties.CloseOnLostFocus) or on ClosePopup; QueryCloseUp may refuse a close that is
	/// not immediate, and CloseUp tells of each close. Its text is painted, not typed in: its value
	/// comes from the popup, and its owners paint over it.
	/// </summary>
	public class PopupContainerEdit : ButtonEdit {
		PopupBaseForm popupForm;
		bool closing;
		protected override bool ShowsTextBox { get { return false; } }
		protected override void OnPaint(PaintEventArgs e) {
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			base.OnPaint(e);
		}
		public event EventHandler Popup;
		public event CloseUpEventHandler CloseUp;
		public event DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventHandler Closed;
		public event EventHandler QueryPopUp;
		public event CancelEventHandler QueryCloseUp;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPopupContainerEdit(); }
		public new RepositoryItemPopupContainerEdit Properties { get { return (RepositoryItemPopupContainerEdit)base.Properties; } }
		public bool IsPopupOpen { get { return popupForm != null && popupForm.Visible; } }
		/// <summary>Bounds the popup is placed below instead of the editor's own, when not empty.</summary>
		public Rectangle AltBounds { get; set; }
		protected override void OnClickButton(ButtonPressedEventArgs e) {
			base.OnClickButton(e);
			if(Properties.ShowDropDown != ShowDropDown.Never)
				TogglePopup();
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if(e.Button == MouseButtons.Left && Properties.ShowDropDown != ShowDropDown.Never)
				TogglePopup();
		}
		void TogglePopup() {
			if(IsPopupOpen) ClosePopup(); else ShowPopup();
		}
		public virtual void ShowPopup() {
			PopupContainerControl popup = Properties.PopupControl;
			if(popup == null || IsPopupOpen) return;
			if(QueryPopUp != null) QueryPopUp(this, EventArgs.Empty);
			popup.OwnerEdit = this;
			popupForm = CreatePopupForm();
			popupForm.Bounds = CalcPopupFormBounds(popup.Size);
			popup.Dock = DockStyle.Fill;
			popupForm.Controls.Add(popup);
			popup.Visible = true;
			Properties.RaisePopup(this);
			if(Popup != null) Popup(this, EventArgs.Empty);
			popupForm.Show(FindForm());
		}
		/// <summary>The popup form; the popup control is put in it when it shows.</summary>
		protected virtual PopupBaseForm CreatePopupForm() {
			return new PopupBaseForm(this);
		}
		/// <summary>The screen bounds of a popup of that size: below the editor, kept on its screen.</summary>
		protected virtual Rectangle CalcPopupFormBounds(Size size) {
			Point pt = PointToScreen(Point.Empty);
			pt.Offset(Properties.PopupOffset.X, Properties.PopupOffset.Y);
			Point below = new Point(pt.X, pt.Y + (AltBounds.IsEmpty ? Height : AltBounds.Height));
			return ConstrainFormBounds(new Rectangle(ControlUtils.CalcLocation(below, pt, size), size));
		}
		/// <summary>The bounds moved (and if need be shrunk) into the working area of the screen they are on.</summary>
		protected Rectangle ConstrainFormBounds(Rectangle bounds) {
			Rectangle area = Screen.FromRectangle(bounds).WorkingArea;
			bounds.Width = Math.Min(bounds.Width, area.Width);
			bounds.Height = Math.Min(bounds.Height, area.Height);
			bounds.X = Math.Max(area.Left, Math.Min(bounds.X, area.Right - bounds.Width));
			bounds.Y = Math.Max(area.Top, Math.Min(bounds.Y, area.Bottom - bounds.Height));
			return bounds;
		}
		internal void OnPopupFormDeactivate() {
			if(Properties.CloseOnLostFocus)
				ClosePopup(PopupCloseMode.Normal);
		}
		public void ClosePopup() { ClosePopup(PopupCloseMode.Normal); }
		protected virtual void ClosePopup(PopupCloseMode closeMode) {
			if(!IsPopupOpen || closing) return;
			if(closeMode != PopupCloseMode.Immediate && QueryCloseUp != null) {
				CancelEventArgs e = new CancelEventArgs();
				QueryCloseUp(this, e);
				if(e.Cancel) return;
			}
			closing = true;
			try {
				PopupBaseForm form = popupForm;
				popupForm = null;
				form.Hide();
				PopupContainerControl popup = Properties.PopupControl;
				if(popup != null && popup.Parent == form) {
					popup.Visible = false;
					form.Controls.Remove(popup);
				}
				form.Dispose();
				Properties.RaiseCloseUp(this);
				if(CloseUp != null) CloseUp(this, new CloseUpEventArgs(closeMode));
				DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventArgs closed = new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventArgs(closeMode);
				Properties.RaiseClosed(this, closed);
				if(Closed != null) Closed(this, closed);
			}
			finally {
				closing = false;
			}
		}
	}

	/// <summary>A drop-down list editor over a Windows Forms combo box.</summary>
	public class ComboBoxEdit : BaseEdit {
		readonly ComboBox comboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDown };
		bool syncing;
		public ComboBoxEdit() {
			Controls.Add(comboBox);
			Size = new Size(100, 21);
			comboBox.SelectedIndexChanged += delegate {
				if(syncing) return;
				EditValue = comboBox.SelectedItem;
				Properties.RaiseSelectedIndexChanged(this);
				if(SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
				if(SelectedValueChanged != null) SelectedValueChanged(this, EventArgs.Empty);
			};
			comboBox.TextChanged += delegate { if(!syncing && comboBox.SelectedIndex < 0 && comboBox.DropDownStyle == ComboBoxStyle.DropDown) EditValue = comboBox.Text; };
			comboBox.DrawItem += delegate(object s, DrawItemEventArgs e) {
				if(e.Index < 0) return;
				e.DrawBackground();
				ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(e.Graphics, Properties.Appearance, e.Bounds, comboBox.Items[e.Index], e.Index, e.State);
				Properties.RaiseDrawItem(this, args);
				if(!args.Handled) TextRenderer.DrawText(e.Graphics, Convert.ToString(comboBox.Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			};
			comboBox.KeyDown += delegate(object s, KeyEventArgs e) { OnKeyDown(e); };
			comboBox.DropDown += delegate {
				CancelEventArgs e = new CancelEventArgs();
				if(QueryPopUp != null) QueryPopUp(this, e);
				if(e.Cancel) comboBox.DroppedDown = false;
				else if(ButtonPressed != null && Properties.Buttons.Count > 0) ButtonPressed(this, new ButtonPressedEventArgs(Properties.Buttons[0]));
			};
			Properties.Items.CollectionChanged += delegate { SyncItems(); };
			Properties.PropertiesChanged += delegate { ApplyProperties(); };
		}
		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		public event CancelEventHandler QueryPopUp;
		public event ButtonPressedEventHandler ButtonPressed;
		public event ListBoxDrawItemEventHandler DrawItem { add { Properties.DrawItem += value; ApplyProperties(); } remove { Properties.DrawItem -= value; } }
		public bool IsPopupOpen { get { return comboBox.DroppedDown; } }
		public string SelectedText { get { return comboBox.SelectedText; } set { comboBox.SelectedText = value; } }
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemComboBox(); }
		public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }
		public int SelectedIndex { get { return comboBox.SelectedIndex; } set { comboBox.SelectedIndex = value; } }
		public object SelectedItem { get { return comboBox.SelectedItem; } set { comboBox.SelectedItem = value; } }
		public override string Text { get { return comboBox.Text; } set { EditValue = value; } }
		public void ShowPopup() { comboBox.DroppedDown = true; }
		public void ClosePopup() { comboBox.DroppedDown = false; }
		void SyncItems() {
			syncing = true;
			try {
				comboBox.Items.Clear();
				foreach(object item in Properties.Items) comboBox.Items.Add(item);
				SyncSelection();
			} finally { syncing = false; }
		}
		void ApplyProperties() {
			comboBox.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			comboBox.DrawMode = Properties.HasDrawItem ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
			comboBox.MaxDropDownItems = Math.Max(1, Properties.DropDownRows);
			comboBox.Enabled = !Properties.ReadOnly;
			if(comboBox.Items.Count != Properties.Items.Count) SyncItems();
		}
		protected override void OnCreateControl() { ApplyProperties(); base.OnCreateControl(); }
		protected override void OnEditValueChanged() {
			syncing = true;
			try { SyncSelection(); } finally { syncing = false; }
			base.OnEditValueChanged();
		}
		void SyncSelection() {
			int index = EditValue == null ? -1 : comboBox.Items.IndexOf(EditValue);
			if(index >= 0) comboBox.SelectedIndex = index;
			else if(comboBox.DropDownStyle == ComboBoxStyle.DropDown) comboBox.Text = Convert.ToString(EditValue);
		}
	}

	public class ImageComboBoxEdit : ComboBoxEdit {
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemImageComboBox(); }
		public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)base.Properties; } }
	}

	/// <summary>A number editor over a Windows Forms numeric up-down.</summary>
	public class SpinEdit : BaseEdit {
		readonly NumericUpDown upDown = new NumericUpDown { Dock = DockStyle.Fill };
		bool syncing;
		public SpinEdit() {
			Controls.Add(upDown);
			Size = new Size(100, 20);
			upDown.ValueChanged += delegate { if(!syncing) EditValue = upDown.Value; };
			upDown.KeyDown += delegate(object s, KeyEventArgs e) { OnKeyDown(e); };
			ApplyProperties();
			base.EditValue = 0m;
		}
		public event EventHandler ValueChanged;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemSpinEdit(); }
		public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }
		public decimal Value {
			get { return EditValue == null ? 0m : Convert.ToDecimal(EditValue); }
			set { EditValue = value; }
		}
		public override object EditValue {
			get { return base.EditValue; }
			set { base.EditValue = value == null || value is DBNull ? value : (object)Clamp(Convert.ToDecimal(value)); }
		}
		decimal Clamp(decimal value) {
			RepositoryItemSpinEdit p = Properties;
			if(p.MaxValue > p.MinValue) value = Math.Max(p.MinValue, Math.Min(p.MaxValue, value));
			return p.IsFloatValue ? value : Math.Round(value);
		}
		protected override void OnPropertiesChanged() { ApplyProperties(); base.OnPropertiesChanged(); }
		void ApplyProperties() {
			RepositoryItemSpinEdit p = Properties;
			syncing = true;
			try {
				upDown.Minimum = p.MaxValue > p.MinValue ? p.MinValue : decimal.MinValue;
				upDown.Maximum = p.MaxValue > p.MinValue ? p.MaxValue : decimal.MaxValue;
				upDown.Increment = p.Increment;
				upDown.DecimalPlaces = p.IsFloatValue ? 2 : 0;
				upDown.ReadOnly = p.ReadOnly;
			} finally { syncing = false; }
		}
		protected override void OnEditValueChanged() {
			syncing = true;
			try { if(EditValue != null && !(EditValue is DBNull)) upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, Value)); } finally { syncing = false; }
			base.OnEditValueChanged();
			if(ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>A track bar editor over a Windows Forms track bar.</summary>
	public partial class TrackBarControl : BaseEdit {
		readonly TrackBar trackBar = new TrackBar { Dock = DockStyle.Fill };
		bool syncing;
		public TrackBarControl() {
			Controls.Add(trackBar);
			Size = new Size(100, 45);
			trackBar.ValueChanged += delegate { if(!syncing) EditValue = trackBar.Value; };
			ApplyProperties();
			base.EditValue = 0;
		}
		public event EventHandler ValueChanged;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTrackBar(); }
		public new RepositoryItemTrackBar Properties { get { return (RepositoryItemTrackBar)base.Properties; } }
		public int Value { get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); } set { EditValue = value; } }
		protected override void OnPropertiesChanged() { ApplyProperties(); base.OnPropertiesChanged(); }
		protected override void OnCreateControl() { ApplyProperties(); base.OnCreateControl(); }
		void ApplyProperties() {
			RepositoryItemTrackBar p = Properties;
			syncing = true;
			try {
				trackBar.Minimum = p.Minimum; trackBar.Maximum = Math.Max(p.Minimum, p.Maximum);
				trackBar.TickFrequency = p.TickFrequency; trackBar.SmallChange = p.SmallChange; trackBar.LargeChange = p.LargeChange;
				trackBar.TickStyle = p.TickStyle; trackBar.Orientation = p.Orientation;
			} finally { syncing = false; }
		}
		protected override void OnEditValueChanged() {
			syncing = true;
			try { trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, Value)); } finally { syncing = false; }
			base.OnEditValueChanged();
			if(ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>A group of radio buttons; the edit value is the value of the chosen item.</summary>
	public class RadioGroup : BaseEdit {
		readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
		bool syncing;
		public RadioGroup() {
			Controls.Add(panel);
			Properties.Items.CollectionChanged += delegate { BuildItems(); };
		}
		public event EventHandler SelectedIndexChanged;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemRadioGroup(); }
		public new RepositoryItemRadioGroup Properties { get { return (RepositoryItemRadioGroup)base.Properties; } }
		public int SelectedIndex {
			get {
				for(int i = 0; i < Properties.Items.Count; i++) if(object.Equals(Properties.Items[i].Value, EditValue)) return i;
				return -1;
			}
			set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null; }
		}
		void BuildItems() {
			panel.Controls.Clear();
			for(int i = 0; i < Properties.Items.Count; i++) {
				int index = i;
				RadioButton button = new RadioButton { Text = Properties.Items[i].Description, AutoSize = true, Enabled = Properties.Items[i].Enabled };
				button.CheckedChanged += delegate { if(!syncing && button.Checked) SelectedIndex = index; };
				panel.Controls.Add(button);
			}
			SyncChecks();
		}
		void SyncChecks() {
			syncing = true;
			try {
				int selected = SelectedIndex;
				for(int i = 0; i < panel.Controls.Count; i++) ((RadioButton)panel.Controls[i]).Checked = i == selected;
			} finally { syncing = false; }
		}
		protected override void OnEditValueChanged() {
			SyncChecks();
			base.OnEditValueChanged();
			if(SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A check box. It paints its glyph and caption and toggles on a click or the space key;
	/// boxes of one parent that share a RadioGroupIndex act as radio buttons.
	/// </summary>
	public partial class CheckEdit : BaseEdit {
		public CheckEdit() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
			base.EditValue = false;
			Size = new Size(75, 19);
		}
		public event EventHandler CheckedChanged;
		public event EventHandler CheckStateChanged;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemCheckEdit(); }
		public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }
		public CheckState CheckState {
			get { return Properties.GetStateByValue(EditValue); }
			set { EditValue = Properties.GetValueByState(value); }
		}
		public bool Checked {
			get { return CheckState == CheckState.Checked; }
			set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}
		public override string Text { get { return Properties.Caption; } set { Properties.Caption = value; } }
		/// <summary>Moves to the next state: unchecked, checked, then grayed where that is allowed.</summary>
		void Toggle() {
			if(Properties.ReadOnly) return;
			if(IsRadio) { Checked = true; return; }
			CheckState next = CheckState == CheckState.Unchecked ? CheckState.Checked
				: CheckState == CheckState.Checked && Properties.AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked;
			CheckState = next;
		}
		bool IsRadio { get { return Properties.RadioGroupIndex >= 0 || Properties.CheckStyle == CheckStyles.Radio; } }
		protected override void OnEditValueChanged() {
			if(Checked && Properties.RadioGroupIndex >= 0 && Parent != null) {
				foreach(Control c in Parent.Controls) {
					CheckEdit other = c as CheckEdit;
					if(other != null && other != this && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex) other.Checked = false;
				}
			}
			base.OnEditValueChanged();
			Properties.RaiseCheckedChanged(this);
			if(CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
			if(CheckStateChanged != null) CheckStateChanged(this, EventArgs.Empty);
		}
		protected override void OnClick(EventArgs e) {
			Toggle();
			base.OnClick(e);
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			if(CanFocus) Focus();
			base.OnMouseDown(e);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			if(e.KeyCode == Keys.Space) { Toggle(); e.Handled = true; }
			base.OnKeyDown(e);
		}
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		/// <summary>Where the parts of the check box are painted.</summary>
		public DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo.BaseEditViewInfo GetViewInfo() { return new DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo.CheckEditViewInfo(this); }
		/// <summary>The bounds of the check glyph, at the left unless GlyphAlignment puts it right.</summary>
		public Rectangle GlyphRect {
			get {
				int size = 13;
				int x = Properties.GlyphAlignment == HorzAlignment.Far ? Width - size - 2 : Properties.GlyphAlignment == HorzAlignment.Center && Text.Length == 0 ? (Width - size) / 2 : 2;
				return new Rectangle(x, (Height - size) / 2, size, size);
			}
		}
		protected override void OnPaint(PaintEventArgs e) {
			Rectangle glyph = GlyphRect;
			if(IsRadio)
				ControlPaint.DrawRadioButton(e.Graphics, glyph, Checked ? ButtonState.Checked : ButtonState.Normal);
			else {
				ButtonState state = CheckState == CheckState.Unchecked ? ButtonState.Normal : ButtonState.Checked;
				if(!Enabled) state |= ButtonState.Inactive;
				if(CheckState == CheckState.Indeterminate) ControlPaint.DrawMixedCheckBox(e.Graphics, glyph, state);
				else ControlPaint.DrawCheckBox(e.Graphics, glyph, state);
			}
			Rectangle textRect = Properties.GlyphAlignment == HorzAlignment.Far ? new Rectangle(0, 0, glyph.Left - 2, Height) : new Rectangle(glyph.Right + 3, 0, Math.Max(0, Width - glyph.Right - 3), Height);
			TextRenderer.DrawText(e.Graphics, Text, Font, textRect, Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			if(Focused && ShowFocusCues) ControlPaint.DrawFocusRectangle(e.Graphics, textRect);
		}
	}

	/// <summary>A hyperlink: clicking it raises OpenLink and, unless handled, opens the link.</summary>
	public class HyperLinkEdit : BaseEdit {
		readonly LinkLabel link = new LinkLabel { Dock = DockStyle.Fill, AutoSize = false };
		public HyperLinkEdit() {
			Controls.Add(link);
			link.LinkClicked += delegate { ShowBrowser(); };
		}
		public event OpenLinkEventHandler OpenLink;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemHyperLinkEdit(); }
		public new RepositoryItemHyperLinkEdit Properties { get { return (RepositoryItemHyperLinkEdit)base.Properties; } }
		public void ShowBrowser() {
			OpenLinkEventArgs e = new OpenLinkEventArgs(EditValue);
			Properties.RaiseOpenLink(this, e);
			if(OpenLink != null) OpenLink(this, e);
			if(!e.Handled && e.EditValue != null) System.Diagnostics.Process.Start(Convert.ToString(e.EditValue));
		}
		protected override void OnEditValueChanged() {
			link.Text = string.IsNullOrEmpty(Properties.Caption) ? Convert.ToString(EditValue) : Properties.Caption;
			base.OnEditValueChanged();
		}
	}

	/// <summary>A label with the suite's appearance.</summary>
	public class LabelControl : Label {
		LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;
		public LabelControl() {
			Appearance = StyleHelper.Bind(this);
			Appearance.Changed += delegate { ApplyAlignment(); };
			AutoSize = true;
			LookAndFeel = new UserLookAndFeel();
		}
		public AppearanceObject Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public bool AllowHtmlString { get; set; }
		public bool UseMnemonic2 { get; set; }
		public LabelAutoSizeMode AutoSizeMode {
			get { return autoSizeMode; }
			set { autoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None && value != LabelAutoSizeMode.Vertical; if(value == LabelAutoSizeMode.Vertical) FitHeight(); }
		}
		public bool LineVisible { get; set; }
		public LineLocation LineLocation { get; set; }
		BorderStyles borderStyle;
		public new BorderStyles BorderStyle {
			get { return borderStyle; }
			set { borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder || value == BorderStyles.Default ? System.Windows.Forms.BorderStyle.None : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle; }
		}
		public ImageAlignToText ImageAlignToText { get; set; }
		public string ToolTip { get { return ToolTipController.DefaultController.GetToolTip(this); } set { ToolTipController.DefaultController.SetToolTip(this, value); } }
		void ApplyAlignment() {
			TextOptions t = Appearance.TextOptions;
			int row = t.VAlignment == VertAlignment.Center ? 1 : t.VAlignment == VertAlignment.Bottom ? 2 : 0;
			int col = t.HAlignment == HorzAlignment.Center ? 1 : t.HAlignment == HorzAlignment.Far ? 2 : 0;
			TextAlign = (ContentAlignment)(1 << (row * 4 + col));
			if(autoSizeMode == LabelAutoSizeMode.Vertical) FitHeight();
		}
		/// <summary>Keeps the width and wraps the text into as many lines as it needs.</summary>
		void FitHeight() {
			if(Width <= 0) return;
			Size size = TextRenderer.MeasureText(Text ?? string.Empty, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak);
			Height = size.Height + Padding.Vertical;
		}
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); if(autoSizeMode == LabelAutoSizeMode.Vertical) FitHeight(); }
		protected override void OnResize(EventArgs e) { base.OnResize(e); if(autoSizeMode == LabelAutoSizeMode.Vertical && !AutoSize) FitHeight(); }

		/// <summary>Where the label draws its text now.</summary>
		public ViewInfo.LabelControlViewInfo ViewInfo { get { return new ViewInfo.LabelControlViewInfo(this); } }
	}

	/// <summary>A push button with the suite's appearance.</summary>
	public partial class SimpleButton : Button {
		public SimpleButton() {
			Appearance = StyleHelper.Bind(this);
			LookAndFeel = new UserLookAndFeel();
			AllowFocus = true;
		}
		public AppearanceObject Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public BorderStyles ButtonStyle { get; set; }
		public bool AllowFocus { get { return GetStyle(ControlStyles.Selectable); } set { SetStyle(ControlStyles.Selectable, value); } }
		public ImageLocation ImageLocation {
			get { return imageLocation; }
			set {
				imageLocation = value;
				if(value == ImageLocation.MiddleLeft) TextImageRelation = TextImageRelation.ImageBeforeText;
				else if(value == ImageLocation.MiddleRight) TextImageRelation = TextImageRelation.TextBeforeImage;
				else if(value == ImageLocation.TopCenter) TextImageRelation = TextImageRelation.ImageAboveText;
				else if(value == ImageLocation.MiddleCenter) TextImageRelation = TextImageRelation.Overlay;
			}
		}
		ImageLocation imageLocation;
		/// <summary>The images ImageIndex picks from: an image list or an image collection.</summary>
		public new object ImageList {
			get { return imageList; }
			set { imageList = value; base.ImageList = ImageCollectionBase.ToImageList(value); }
		}
		object imageList;
		public ToolTipController ToolTipController { get; set; }
		public string ToolTip {
			get { return (ToolTipController ?? ToolTipController.DefaultController).GetToolTip(this); }
			set { (ToolTipController ?? ToolTipController.DefaultController).SetToolTip(this, value); }
		}
	}

	/// <summary>A button that stays down when clicked; buttons of one GroupIndex act as radio buttons.</summary>
	public class CheckButton : SimpleButton {
		bool isChecked;
		public CheckButton() { GroupIndex = -1; }
		public event EventHandler CheckedChanged;
		public int GroupIndex { get; set; }
		public bool Checked {
			get { return isChecked; }
			set {
				if(isChecked == value) return;
				isChecked = value;
				FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard;
				if(value && GroupIndex >= 0 && Parent != null)
					foreach(Control c in Parent.Controls) {
						CheckButton other = c as CheckButton;
						if(other != null && other != this && other.GroupIndex == GroupIndex) other.Checked = false;
					}
				if(CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
				Invalidate();
			}
		}
		protected override void OnClick(EventArgs e) {
			Checked = GroupIndex >= 0 ? true : !Checked;
			base.OnClick(e);
		}
	}

	/// <summary>A panel with the suite's border styles and appearance.</summary>
	public partial class PanelControl : Panel {
		BorderStyles borderStyle = BorderStyles.Default;
		public PanelControl() {
			Appearance = StyleHelper.Bind(this);
			LookAndFeel = new UserLookAndFeel();
		}
		public AppearanceObject Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public new BorderStyles BorderStyle {
			get { return borderStyle; }
			set {
				borderStyle = value;
				base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
			}
		}
		protected override void OnCreateControl() { if(borderStyle == BorderStyles.Default) BorderStyle = BorderStyles.Default; base.OnCreateControl(); }
	}

	/// <summary>A panel with a caption, over a Windows Forms group box.</summary>
	public partial class GroupControl : GroupBox {
		public GroupControl() {
			Appearance = StyleHelper.Bind(this);
			AppearanceCaption = new AppearanceObject();
			LookAndFeel = new UserLookAndFeel();
		}
		public AppearanceObject Appearance { get; private set; }
		public AppearanceObject AppearanceCaption { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public bool ShowCaption { get; set; } = true;
		public BorderStyles BorderStyle { get; set; }
		public bool AlwaysScrollActiveControlIntoView { get; set; }
	}

	public class XtraScrollableControl : ScrollableControl {
		public XtraScrollableControl() { AutoScroll = true; LookAndFeel = new UserLookAndFeel(); Appearance = StyleHelper.Bind(this); }
		public bool FireScrollEventOnMouseWheel { get; set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public AppearanceObject Appearance { get; private set; }
	}

	/// <summary>A form with the suite's look and feel.</summary>
	public class XtraForm : Form {
		public XtraForm() { LookAndFeel = new UserLookAndFeel(); Appearance = StyleHelper.Bind(this); }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public AppearanceObject Appearance { get; private set; }
	}

	/// <summary>A user control with the suite's look and feel.</summary>
	public class XtraUserControl : UserControl {
		public XtraUserControl() { LookAndFeel = new UserLookAndFeel(); Appearance = StyleHelper.Bind(this); }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public AppearanceObject Appearance { get; private set; }
	}

	/// <summary>A list box; a DrawItem handler paints the items.</summary>
	public partial class ListBoxControl : ListBox {
		ListBoxDrawItemEventHandler drawItem;
		public ListBoxControl() { Appearance = StyleHelper.Bind(this); LookAndFeel = new UserLookAndFeel(); IntegralHeight = false; }
		public AppearanceObject Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public BorderStyles BorderStyle { get; set; }
		public bool HotTrackItems { get; set; }
		public new event ListBoxDrawItemEventHandler DrawItem {
			add { drawItem += value; DrawMode = DrawMode.OwnerDrawFixed; }
			remove { drawItem -= value; if(drawItem == null) DrawMode = DrawMode.Normal; }
		}
		public new ListBoxItemCollection Items { get { return (ListBoxItemCollection)base.Items; } }
		protected override ObjectCollection CreateItemCollection() { return new ListBoxItemCollection(this); }
		public int ItemCount { get { return Items.Count; } }
		public void MakeItemVisible(int index) {
			if(index < 0 || index >= Items.Count) return;
			int rows = Math.Max(1, ClientSize.Height / Math.Max(1, ItemHeight));
			TopIndex = Math.Min(TopIndex, index);
			if(index >= TopIndex + rows) TopIndex = index - rows + 1;
		}
		public int GetItemIndex(object item) { return Items.IndexOf(item); }
		public object GetItem(int index) { return Items[index]; }
		public string GetItemText(int index) { return GetItemText(Items[index]); }
		protected override void OnDrawItem(DrawItemEventArgs e) {
			if(e.Index < 0 || e.Index >= Items.Count) return;
			e.DrawBackground();
			ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(e.Graphics, Appearance, e.Bounds, Items[e.Index], e.Index, e.State);
			if(drawItem != null) drawItem(this, args);
			if(!args.Handled) TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			e.DrawFocusRectangle();
		}
	}

	/// <summary>A list of check boxes over a Windows Forms checked list box.</summary>
	public partial class CheckedListBoxControl : CheckedListBox {
		bool syncing;
		public CheckedListBoxControl() { Appearance = StyleHelper.Bind(this); LookAndFeel = new UserLookAndFeel(); CheckOnClick = true; IntegralHeight = false; Items = new CheckedListBoxItemCollection(this); }
		/// <summary>The items, each a CheckedListBoxItem whose CheckState follows the list's check.</summary>
		public new CheckedListBoxItemCollection Items { get; private set; }
		internal ObjectCollection InnerItems { get { return base.Items; } }
		internal void SyncCheckState(CheckedListBoxItem item) {
			int index = base.Items.IndexOf(item);
			if(index < 0 || syncing || GetItemCheckState(index) == item.CheckState) return;
			syncing = true;
			try { SetItemCheckState(index, item.CheckState); } finally { syncing = false; }
		}
		protected override void OnItemCheck(System.Windows.Forms.ItemCheckEventArgs e) {
			CheckedListBoxItem item = e.Index >= 0 && e.Index < base.Items.Count ? base.Items[e.Index] as CheckedListBoxItem : null;
			if(item != null && !item.Enabled) e.NewValue = e.CurrentValue;
			base.OnItemCheck(e);
			if(item != null && !syncing) { syncing = true; try { item.CheckState = e.NewValue; } finally { syncing = false; } }
			RaiseItemCheck(e.Index, e.NewValue);
		}
		public AppearanceObject Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public BorderStyles BorderStyle { get; set; }
		ListBoxDrawItemEventHandler drawItem;
		/// <summary>A DrawItem handler paints the items, as in the list box.</summary>
		public new event ListBoxDrawItemEventHandler DrawItem {
			add { drawItem += value; DrawMode = DrawMode.OwnerDrawFixed; }
			remove { drawItem -= value; if(drawItem == null) DrawMode = DrawMode.Normal; }
		}
		protected override void OnDrawItem(DrawItemEventArgs e) {
			if(drawItem == null || e.Index < 0 || e.Index >= base.Items.Count) { base.OnDrawItem(e); return; }
			e.DrawBackground();
			ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(e.Graphics, Appearance, e.Bounds, base.Items[e.Index], e.Index, e.State);
			drawItem(this, args);
			if(!args.Handled) {
				Rectangle box = new Rectangle(e.Bounds.X + 1, e.Bounds.Y + (e.Bounds.Height - 13) / 2, 13, 13);
				ControlPaint.DrawCheckBox(e.Graphics, box, GetItemChecked(e.Index) ? ButtonState.Checked : ButtonState.Normal);
				TextRenderer.DrawText(e.Graphics, GetItemText(base.Items[e.Index]), e.Font, Rectangle.FromLTRB(box.Right + 3, e.Bounds.Y, e.Bounds.Right, e.Bounds.Bottom), e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			}
			e.DrawFocusRectangle();
		}
		public void SetItemChecked(int index, bool value, bool raiseEvent) { SetItemChecked(index, value); }
		public SortOrder SortOrder { get { return Sorted ? SortOrder.Ascending : SortOrder.None; } set { Sorted = value != SortOrder.None; } }
		public void CheckAll() { for(int i = 0; i < base.Items.Count; i++) SetItemChecked(i, true); }
		public void UnCheckAll() { for(int i = 0; i < base.Items.Count; i++) SetItemChecked(i, false); }
	}

	/// <summary>Two panels with a splitter, over a Windows Forms split container.</summary>
	public class SplitContainerControl : SplitContainer {
		public SplitContainerControl() { LookAndFeel = new UserLookAndFeel(); }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public bool Horizontal {
			get { return Orientation == Orientation.Vertical; }
			set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
		}
		public int SplitterPosition { get { return SplitterDistance; } set { if(value > 0) SplitterDistance = value; } }
		public string Text2 { get; set; }
	}

	public class SplitterControl : Splitter {
		public SplitterControl() { LookAndFeel = new UserLookAndFeel(); }
		public UserLookAndFeel LookAndFeel { get; private set; }
	}

	public class VScrollBar : System.Windows.Forms.VScrollBar { }
	public class HScrollBar : System.Windows.Forms.HScrollBar { public bool ScrollBarAutoSize { get; set; } }
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	public class BaseEditViewInfo {
		public BaseEditViewInfo(BaseEdit editor) { Bounds = editor.ClientRectangle; }
		public Rectangle Bounds { get; private set; }
	}
	public class CheckObjectInfoArgs {
		internal CheckObjectInfoArgs(Rectangle glyphRect) { GlyphRect = glyphRect; }
		public Rectangle GlyphRect { get; private set; }
	}
	/// <summary>The text rectangle of a label: its text measured in the padded client area and placed by TextAlign.</summary>
	public class LabelControlViewInfo {
		public LabelControlViewInfo(LabelControl label) {
			Rectangle area = label.ClientRectangle;
			area = new Rectangle(area.X + label.Padding.Left, area.Y + label.Padding.Top, Math.Max(0, area.Width - label.Padding.Horizontal), Math.Max(0, area.Height - label.Padding.Vertical));
			Size text = TextRenderer.MeasureText(label.Text ?? string.Empty, label.Font, area.Size, TextFormatFlags.WordBreak);
			text = new Size(Math.Min(text.Width, area.Width), Math.Min(text.Height, area.Height));
			int align = (int)label.TextAlign;
			int col = (align & 0x111) != 0 ? 0 : (align & 0x222) != 0 ? 1 : 2;
			int row = align < 0x10 ? 0 : align < 0x100 ? 1 : 2;
			TextRect = new Rectangle(area.X + (area.Width - text.Width) * col / 2, area.Y + (area.Height - text.Height) * row / 2, text.Width, text.Height);
		}
		public Rectangle TextRect { get; private set; }
	}
	public class CheckEditViewInfo : BaseEditViewInfo {
		public CheckEditViewInfo(CheckEdit editor) : base(editor) { CheckInfo = new CheckObjectInfoArgs(editor.GlyphRect); }
		public CheckObjectInfoArgs CheckInfo { get; private set; }
	}
}
