// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the editor settings ("repository items") and the small types of the editors, with only the
// members the parts call. An item holds what an editor shows and creates the editor itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	public enum CheckStyles { Standard, Radio, UserDefined, Default, Style3D, Radio06, Radio6, Style1, Style2, Style3, Style4, Style5, Style6, Style7, Style8, Style9, Style10, Style11, Style12, Style13, Style14, Style15, Style16 }
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, Undo, Redo, OK, Delete, Plus, Minus, SpinUp, SpinDown, SpinLeft, SpinRight, DropDown, Clear, Search }
	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

	/// <summary>A button drawn beside the text of a button editor.</summary>
	public class EditorButton {
		public EditorButton() : this(ButtonPredefines.Ellipsis) { }
		public EditorButton(ButtonPredefines kind) { Kind = kind; Visible = true; Enabled = true; }
		public EditorButton(ButtonPredefines kind, string caption) : this(kind) { Caption = caption; }
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation imageLocation,
			Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip, object tag, object superTip, bool enableImageTransparency) : this(kind, caption) {
			Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; Image = image; Shortcut = shortcut; ToolTip = toolTip; Tag = tag;
			if(appearance != null) Appearance.Assign(appearance);
		}
		public bool IsLeft { get; set; }
		public KeyShortcut Shortcut { get; set; }
		public ButtonPredefines Kind { get; set; }
		public string Caption { get; set; }
		public bool Visible { get; set; }
		public bool Enabled { get; set; }
		public object Tag { get; set; }
		public Image Image { get; set; }
		public string ToolTip { get; set; }
		public int Width { get; set; }
		public bool IsDefaultButton { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		internal EditorButtonCollection Collection { get; set; }
		/// <summary>The button's place among its editor's buttons; -1 while it is in none.</summary>
		public int Index { get { return Collection == null ? -1 : Collection.IndexOf(this); } }
		/// <summary>The text shown on the button: its caption, else a sign for its kind.</summary>
		internal string DisplayText {
			get {
				if(!string.IsNullOrEmpty(Caption)) return Caption;
				switch(Kind) {
					case ButtonPredefines.Combo: case ButtonPredefines.Down: case ButtonPredefines.DropDown: return "\u25BE";
					case ButtonPredefines.Plus: return "+";
					case ButtonPredefines.Minus: return "-";
					case ButtonPredefines.Close: case ButtonPredefines.Delete: case ButtonPredefines.Clear: return "x";
					case ButtonPredefines.Up: case ButtonPredefines.SpinUp: return "\u25B4";
					case ButtonPredefines.Left: case ButtonPredefines.SpinLeft: return "<";
					case ButtonPredefines.Right: case ButtonPredefines.SpinRight: return ">";
					case ButtonPredefines.OK: return "OK";
					default: return "...";
				}
			}
		}
	}

	public class EditorButtonCollection : CollectionBase {
		public event EventHandler CollectionChanged;
		public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
		public int Add(EditorButton button) { return List.Add(button); }
		public void AddRange(EditorButton[] buttons) { foreach(EditorButton b in buttons) List.Add(b); }
		public int IndexOf(EditorButton button) { return List.IndexOf(button); }
		protected override void OnInsertComplete(int index, object value) { ((EditorButton)value).Collection = this; Changed(); }
		protected override void OnRemoveComplete(int index, object value) { Changed(); }
		protected override void OnClearComplete() { Changed(); }
		void Changed() { if(CollectionChanged != null) CollectionChanged(this, EventArgs.Empty); }
	}

	public class ButtonPressedEventArgs : EventArgs {
		public ButtonPressedEventArgs(EditorButton button) { Button = button; }
		public EditorButton Button { get; private set; }
	}
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public class OpenLinkEventArgs : EventArgs {
		public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
		public object EditValue { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

	public enum StyleIndeterminate { Unchecked, Inactive, InactiveChecked, Grayed }

	public class CustomDisplayTextEventArgs : EventArgs {
		public CustomDisplayTextEventArgs(object value, string displayText) { Value = value; DisplayText = displayText; }
		public object Value { get; private set; }
		public string DisplayText { get; set; }
	}
	public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

	public class ConvertEditValueEventArgs : EventArgs {
		public ConvertEditValueEventArgs(object value) { Value = value; }
		public object Value { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

	public class ChangingEventArgs : CancelEventArgs {
		public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
		public object OldValue { get; private set; }
		public object NewValue { get; set; }
	}
	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class RadioGroupItem {
		public RadioGroupItem() { }
		public RadioGroupItem(object value, string description) { Value = value; Description = description; Enabled = true; }
		public object Value { get; set; }
		public string Description { get; set; }
		public bool Enabled { get; set; }
		public override string ToString() { return Description; }
	}

	public class ItemsCollectionBase<T> : CollectionBase {
		public event EventHandler CollectionChanged;
		public T this[int index] { get { return (T)List[index]; } set { List[index] = value; } }
		public int Add(T item) { return List.Add(item); }
		public void AddRange(T[] items) { foreach(T item in items) List.Add(item); }
		public void Insert(int index, T item) { List.Insert(index, item); }
		public void Remove(T item) { List.Remove(item); }
		public bool Contains(T item) { return List.Contains(item); }
		public int IndexOf(T item) { return List.IndexOf(item); }
		public void BeginUpdate() { }
		public void EndUpdate() { }
		protected override void OnInsertComplete(int index, object value) { Changed(); }
		protected override void OnRemoveComplete(int index, object value) { Changed(); }
		protected override void OnSetComplete(int index, object oldValue, object newValue) { Changed(); }
		protected override void OnClearComplete() { Changed(); }
		void Changed() { if(CollectionChanged != null) CollectionChanged(this, EventArgs.Empty); }
	}
	public class RadioGroupItemCollection : ItemsCollectionBase<RadioGroupItem> { }

	/// <summary>The items of a combo box; any objects, shown by their text.</summary>
	public class ComboBoxItemCollection : ItemsCollectionBase<object> {
		public void AddRange(ICollection items) { foreach(object item in items) Add(item); }
	}

	public class ImageComboBoxItem {
		public ImageComboBoxItem() { }
		public ImageComboBoxItem(string description, object value, int imageIndex) { Description = description; Value = value; ImageIndex = imageIndex; }
		public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }
		public ImageComboBoxItem(object value) : this(Convert.ToString(value), value, -1) { }
		public string Description { get; set; }
		public object Value { get; set; }
		public int ImageIndex { get; set; }
		public override string ToString() { return Description; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Mask {
	public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }
	/// <summary>The input mask of a text editor; a numeric mask also formats the shown value.</summary>
	public class MaskProperties {
		public MaskType MaskType { get; set; }
		public string EditMask { get; set; } = string.Empty;
		public bool ShowPlaceHolders { get; set; } = true;
		public bool UseMaskAsDisplayFormat { get; set; }
		public bool IgnoreMaskBlank { get; set; } = true;
		public bool SaveLiteral { get; set; } = true;
		public char PlaceHolder { get; set; } = '_';
		public bool BeepOnError { get; set; }
		/// <summary>Whether text is accepted: a regular expression mask must match all of it.</summary>
		public bool IsMatch(string text) {
			if(MaskType != MaskType.RegEx && MaskType != MaskType.Regular || string.IsNullOrEmpty(EditMask)) return true;
			return System.Text.RegularExpressions.Regex.IsMatch(text ?? string.Empty, "^(?:" + EditMask + ")$");
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>
	/// The settings of one kind of editor. A control's Properties is one of these, and a cell of a
	/// tree list or grid uses one to make the editor that edits it.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public partial class RepositoryItem : Component {
		int lockUpdate;
		bool readOnly;
		public RepositoryItem() {
			Appearance = new AppearanceObject();
			AppearanceDisabled = new AppearanceObject();
			AppearanceFocused = new AppearanceObject();
			AppearanceReadOnly = new AppearanceObject();
			LookAndFeel = new UserLookAndFeel();
			DisplayFormat = new FormatInfo();
			EditFormat = new FormatInfo();
			AutoHeight = true;
			NullText = string.Empty;
		}
		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;
		public event EventHandler PropertiesChanged;
		public event EventHandler Enter;
		public event KeyEventHandler KeyDown;
		public event EventHandler DoubleClick;
		public event CustomDisplayTextEventHandler CustomDisplayText;
		public event ConvertEditValueEventHandler FormatEditValue;
		public event ConvertEditValueEventHandler ParseEditValue;
		public string Name { get; set; }
		public DefaultBoolean AllowNullInput { get; set; }
		public ContextMenu ContextMenu { get; set; }
		public AccessibleRole AccessibleRole { get; set; }
		public object ExportMode { get; set; }
		internal void RaiseEnter(object sender) { if(Enter != null) Enter(sender, EventArgs.Empty); }
		internal void RaiseKeyDown(object sender, KeyEventArgs e) { if(KeyDown != null) KeyDown(sender, e); }
		internal void RaiseDoubleClick(object sender) { if(DoubleClick != null) DoubleClick(sender, EventArgs.Empty); }
		/// <summary>Turns a value into the editor's value (FormatEditValue) or back (ParseEditValue).</summary>
		internal object ConvertValue(object sender, object value, bool parse) {
			ConvertEditValueEventHandler handler = parse ? ParseEditValue : FormatEditValue;
			if(handler == null) return value;
			ConvertEditValueEventArgs e = new ConvertEditValueEventArgs(value);
			handler(sender, e);
			return e.Handled ? e.Value : value;
		}
		public AppearanceObject Appearance { get; private set; }
		public AppearanceObject AppearanceDisabled { get; private set; }
		public AppearanceObject AppearanceFocused { get; private set; }
		public AppearanceObject AppearanceReadOnly { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public FormatInfo DisplayFormat { get; private set; }
		public FormatInfo EditFormat { get; private set; }
		public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnPropertiesChanged(); } }
		public bool AutoHeight { get; set; }
		public bool AllowFocused { get; set; }
		public string NullText { get; set; }
		public BorderStyles BorderStyle { get; set; }
		public object Tag { get; set; }
		/// <summary>The control whose Properties these are; null for an item of a cell.</summary>
		public BaseEdit OwnerEdit { get; internal set; }
		public virtual string EditorTypeName { get { return GetType().Name.Replace("RepositoryItem", string.Empty); } }
		/// <summary>Makes an editor of this item's kind that carries these settings.</summary>
		public virtual BaseEdit CreateEditor() {
			BaseEdit editor = CreateEditorCore();
			editor.Properties.Assign(this);
			return editor;
		}
		protected virtual BaseEdit CreateEditorCore() { return new TextEdit(); }
		/// <summary>A new item of the same kind with the same settings.</summary>
		public virtual object Clone() {
			RepositoryItem item = (RepositoryItem)Activator.CreateInstance(GetType());
			item.Assign(this);
			return item;
		}
		public virtual void Assign(RepositoryItem item) {
			if(item == null) return;
			readOnly = item.readOnly;
			AutoHeight = item.AutoHeight;
			NullText = item.NullText;
			BorderStyle = item.BorderStyle;
			Appearance.Assign(item.Appearance);
			EditValueChanged += item.EditValueChanged;
			EditValueChanging += item.EditValueChanging;
		}
		/// <summary>The text a value is shown with.</summary>
		public virtual string GetDisplayText(object editValue) {
			string text = editValue == null || editValue is DBNull ? NullText : DisplayFormat.GetDisplayText(editValue);
			if(CustomDisplayText == null) return text;
			CustomDisplayTextEventArgs e = new CustomDisplayTextEventArgs(editValue, text);
			CustomDisplayText(this, e);
			return e.DisplayText;
		}
		public virtual void BeginUpdate() { lockUpdate++; }
		public virtual void EndUpdate() { if(--lockUpdate == 0) OnPropertiesChanged(); }
		public bool IsLockUpdate { get { return lockUpdate > 0; } }
		protected internal virtual void OnPropertiesChanged() {
			if(IsLockUpdate) return;
			if(PropertiesChanged != null) PropertiesChanged(this, EventArgs.Empty);
		}
		protected internal virtual void RaiseEditValueChanged(object sender, EventArgs e) { if(EditValueChanged != null) EditValueChanged(sender, e); }
		protected internal virtual void RaiseEditValueChanging(object sender, ChangingEventArgs e) { if(EditValueChanging != null) EditValueChanging(sender, e); }
	}

	public class RepositoryItemCollection : CollectionBase {
		public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
		public int Add(RepositoryItem item) { return List.Add(item); }
		public void AddRange(RepositoryItem[] items) { foreach(RepositoryItem i in items) List.Add(i); }
		public void Remove(RepositoryItem item) { List.Remove(item); }
	}

	/// <summary>Holds repository items that cells share.</summary>
	public class PersistentRepository : Component {
		public PersistentRepository() { Items = new RepositoryItemCollection(); }
		public PersistentRepository(IContainer container) : this() { container.Add(this); }
		public RepositoryItemCollection Items { get; private set; }
	}

	public class RepositoryItemTextEdit : RepositoryItem {
		int maxLength;
		public RepositoryItemTextEdit() { Mask = new DevExpress.ZenmeRix.Controls.XtraEditors.Mask.MaskProperties(); }
		public DevExpress.ZenmeRix.Controls.XtraEditors.Mask.MaskProperties Mask { get; private set; }
		public string NullValuePrompt { get; set; }
		public bool NullValuePromptShowForEmptyValue { get; set; }
		public int MaxLength { get { return maxLength; } set { maxLength = value; OnPropertiesChanged(); } }
		public char PasswordChar { get; set; }
		public bool UseSystemPasswordChar { get; set; }
		public CharacterCasing CharacterCasing { get; set; }
		public bool HideSelection { get; set; }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemTextEdit source = item as RepositoryItemTextEdit;
			if(source == null) return;
			maxLength = source.maxLength;
			PasswordChar = source.PasswordChar;
			CharacterCasing = source.CharacterCasing;
		}
		protected override BaseEdit CreateEditorCore() { return new TextEdit(); }
	}

	public class RepositoryItemMemoEdit : RepositoryItemTextEdit {
		public bool WordWrap { get; set; } = true;
		public ScrollBars ScrollBars { get; set; }
		protected override BaseEdit CreateEditorCore() { return new MemoEdit(); }
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit {
		public RepositoryItemButtonEdit() {
			Buttons = new EditorButtonCollection();
			Buttons.Add(new EditorButton());
			Buttons.CollectionChanged += delegate { OnPropertiesChanged(); };
		}
		public event ButtonPressedEventHandler ButtonClick;
		public event ButtonPressedEventHandler ButtonPressed;
		public EditorButtonCollection Buttons { get; private set; }
		TextEditStyles textEditStyle;
		public TextEditStyles TextEditStyle { get { return textEditStyle; } set { textEditStyle = value; OnPropertiesChanged(); } }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemButtonEdit source = item as RepositoryItemButtonEdit;
			if(source == null) return;
			Buttons.Clear();
			foreach(EditorButton b in source.Buttons) Buttons.Add(b);
			TextEditStyle = source.TextEditStyle;
			ButtonClick += source.ButtonClick;
			ButtonPressed += source.ButtonPressed;
		}
		protected internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) {
			if(ButtonPressed != null) ButtonPressed(sender, e);
			if(ButtonClick != null) ButtonClick(sender, e);
		}
		protected override BaseEdit CreateEditorCore() { return new ButtonEdit(); }
	}

	public class RepositoryItemPopupContainerEdit : RepositoryItemButtonEdit {
		public PopupContainerControl PopupControl { get; set; }
		public bool CloseOnLostFocus { get; set; } = true;
		public bool CloseOnOuterMouseClick { get; set; } = true;
		// The suite's own names of the two close settings, which callers set through reflection.
		bool _closeOnLostFocus { get { return CloseOnLostFocus; } set { CloseOnLostFocus = value; } }
		bool _closeOnOuterMouseClick { get { return CloseOnOuterMouseClick; } set { CloseOnOuterMouseClick = value; } }
		public ShowDropDown ShowDropDown { get; set; } = ShowDropDown.SingleClick;
		public PopupBorderStyles PopupBorderStyle { get; set; }
		public Point PopupOffset { get; set; }
		public event ClosedEventHandler Closed;
		internal void RaiseClosed(object sender, ClosedEventArgs e) { if(Closed != null) Closed(sender, e); }
		public bool ShowPopupCloseButton { get; set; }
		public bool PopupSizeable { get; set; }
		public event EventHandler Popup;
		public event EventHandler CloseUp;
		internal void RaisePopup(object sender) { if(Popup != null) Popup(sender, EventArgs.Empty); }
		internal void RaiseCloseUp(object sender) { if(CloseUp != null) CloseUp(sender, EventArgs.Empty); }
		protected override BaseEdit CreateEditorCore() { return new PopupContainerEdit(); }
	}

	public class RepositoryItemComboBox : RepositoryItemButtonEdit {
		public RepositoryItemComboBox() {
			Items = new ComboBoxItemCollection();
			Buttons.Clear();
			Buttons.Add(new EditorButton(ButtonPredefines.Combo));
			DropDownRows = 7;
		}
		public event ListBoxDrawItemEventHandler DrawItem;
		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		public ComboBoxItemCollection Items { get; private set; }
		public new ComboBoxEdit OwnerEdit { get { return base.OwnerEdit as ComboBoxEdit; } }
		public int DropDownRows { get; set; }
		public bool Sorted { get; set; }
		public bool ImmediatePopup { get; set; }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemComboBox source = item as RepositoryItemComboBox;
			if(source == null) return;
			Items.Clear();
			foreach(object o in source.Items) Items.Add(o);
			DropDownRows = source.DropDownRows;
			DrawItem += source.DrawItem;
			SelectedIndexChanged += source.SelectedIndexChanged;
			SelectedValueChanged += source.SelectedValueChanged;
		}
		internal bool HasDrawItem { get { return DrawItem != null; } }
		internal void RaiseDrawItem(object sender, ListBoxDrawItemEventArgs e) { if(DrawItem != null) DrawItem(sender, e); }
		internal void RaiseSelectedIndexChanged(object sender) {
			if(SelectedIndexChanged != null) SelectedIndexChanged(sender, EventArgs.Empty);
			if(SelectedValueChanged != null) SelectedValueChanged(sender, EventArgs.Empty);
		}
		protected override BaseEdit CreateEditorCore() { return new ComboBoxEdit(); }
	}

	public class RepositoryItemImageComboBox : RepositoryItemComboBox {
		public object SmallImages { get; set; }
	}

	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit {
		decimal minValue, maxValue = 100, increment = 1;
		public RepositoryItemSpinEdit() {
			Buttons.Clear();
			Buttons.Add(new EditorButton(ButtonPredefines.SpinUp));
		}
		public decimal MinValue { get { return minValue; } set { minValue = value; OnPropertiesChanged(); } }
		public decimal MaxValue { get { return maxValue; } set { maxValue = value; OnPropertiesChanged(); } }
		public decimal Increment { get { return increment; } set { increment = value; OnPropertiesChanged(); } }
		public bool IsFloatValue { get; set; } = true;
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemSpinEdit source = item as RepositoryItemSpinEdit;
			if(source == null) return;
			minValue = source.minValue; maxValue = source.maxValue; increment = source.increment; IsFloatValue = source.IsFloatValue;
		}
		protected override BaseEdit CreateEditorCore() { return new SpinEdit(); }
	}

	public class RepositoryItemCheckEdit : RepositoryItem {
		string caption = string.Empty;
		CheckStyles checkStyle;
		public RepositoryItemCheckEdit() {
			ValueChecked = true;
			ValueUnchecked = false;
			ImageIndexChecked = ImageIndexUnchecked = ImageIndexGrayed = -1;
			AutoWidth = false;
		}
		public event EventHandler CheckedChanged;
		public event EventHandler CheckStateChanged;
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; OnPropertiesChanged(); } }
		public CheckStyles CheckStyle { get { return checkStyle; } set { checkStyle = value; OnPropertiesChanged(); } }
		public int RadioGroupIndex { get; set; } = -1;
		public bool AllowGrayed { get; set; }
		public bool AutoWidth { get; set; }
		public HorzAlignment GlyphAlignment { get; set; }
		public object ValueChecked { get; set; }
		public object ValueUnchecked { get; set; }
		public object ValueGrayed { get; set; }
		public DevExpress.ZenmeRix.Controls.XtraEditors.Controls.StyleIndeterminate NullStyle { get; set; }
		public object Images { get; set; }
		public int ImageIndexChecked { get; set; }
		public int ImageIndexUnchecked { get; set; }
		public int ImageIndexGrayed { get; set; }
		public Image PictureChecked { get; set; }
		public Image PictureUnchecked { get; set; }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemCheckEdit source = item as RepositoryItemCheckEdit;
			if(source == null) return;
			caption = source.caption; checkStyle = source.checkStyle; RadioGroupIndex = source.RadioGroupIndex;
			AllowGrayed = source.AllowGrayed; GlyphAlignment = source.GlyphAlignment;
			ValueChecked = source.ValueChecked; ValueUnchecked = source.ValueUnchecked; ValueGrayed = source.ValueGrayed;
			CheckedChanged += source.CheckedChanged;
			CheckStateChanged += source.CheckStateChanged;
		}
		/// <summary>The check state a value stands for.</summary>
		public CheckState GetStateByValue(object value) {
			if(object.Equals(value, ValueChecked)) return CheckState.Checked;
			if(object.Equals(value, ValueUnchecked)) return CheckState.Unchecked;
			if(value is bool) return (bool)value ? CheckState.Checked : CheckState.Unchecked;
			return AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked;
		}
		public object GetValueByState(CheckState state) {
			return state == CheckState.Checked ? ValueChecked : state == CheckState.Unchecked ? ValueUnchecked : ValueGrayed;
		}
		public override string GetDisplayText(object editValue) { return Caption; }
		internal void RaiseCheckedChanged(object sender) {
			if(CheckedChanged != null) CheckedChanged(sender, EventArgs.Empty);
			if(CheckStateChanged != null) CheckStateChanged(sender, EventArgs.Empty);
		}
		protected override BaseEdit CreateEditorCore() { return new CheckEdit(); }
	}

	public class RepositoryItemTrackBar : RepositoryItem {
		public int Minimum { get; set; }
		public int Maximum { get; set; } = 10;
		public int TickFrequency { get; set; } = 1;
		public int SmallChange { get; set; } = 1;
		public int LargeChange { get; set; } = 5;
		public TickStyle TickStyle { get; set; } = TickStyle.BottomRight;
		public Orientation Orientation { get; set; }
		protected override BaseEdit CreateEditorCore() { return new TrackBarControl(); }
	}

	public class RepositoryItemRadioGroup : RepositoryItem {
		public RepositoryItemRadioGroup() {
			Items = new RadioGroupItemCollection();
			Items.CollectionChanged += delegate { OnPropertiesChanged(); };
		}
		public RadioGroupItemCollection Items { get; private set; }
		public int Columns { get; set; }
		protected override BaseEdit CreateEditorCore() { return new RadioGroup(); }
	}

	public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit {
		public event OpenLinkEventHandler OpenLink;
		public string Caption { get; set; }
		public bool SingleClick { get; set; }
		internal void RaiseOpenLink(object sender, OpenLinkEventArgs e) { if(OpenLink != null) OpenLink(sender, e); }
		protected override BaseEdit CreateEditorCore() { return new HyperLinkEdit(); }
	}
}
