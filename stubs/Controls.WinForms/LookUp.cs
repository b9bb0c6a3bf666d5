// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the look-up editor and the checked list items, with only the members the parts call.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	/// <summary>A column of a look-up editor's drop-down list.</summary>
	public class LookUpColumnInfo {
		public LookUpColumnInfo() : this(string.Empty, string.Empty) { }
		public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; Visible = true; }
		public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString, bool visible, HorzAlignment alignment, ColumnSortOrder sortOrder)
			: this(fieldName, caption) { Width = width; FormatType = formatType; FormatString = formatString; Visible = visible; Alignment = alignment; SortOrder = sortOrder; }
		public string FieldName { get; set; }
		public string Caption { get; set; }
		public int Width { get; set; }
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; }
		public bool Visible { get; set; }
		public HorzAlignment Alignment { get; set; }
		public ColumnSortOrder SortOrder { get; set; }
	}
	public class LookUpColumnInfoCollection : ItemsCollectionBase<LookUpColumnInfo> { }

	/// <summary>An item of a checked list: a value, its text and whether it is checked.</summary>
	public class CheckedListBoxItem {
		CheckState checkState;
		public CheckedListBoxItem() { Enabled = true; }
		public CheckedListBoxItem(object value) : this() { Value = value; }
		public CheckedListBoxItem(object value, bool isChecked) : this(value) { checkState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
		public CheckedListBoxItem(object value, CheckState checkState) : this(value) { this.checkState = checkState; }
		public CheckedListBoxItem(object value, string description) : this(value) { Description = description; }
		public CheckedListBoxItem(object value, string description, CheckState checkState) : this(value, checkState) { Description = description; }
		internal DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl Owner { get; set; }
		public object Value { get; set; }
		public string Description { get; set; }
		public bool Enabled { get; set; }
		public object Tag { get; set; }
		/// <summary>The check state; setting it checks the item in its list.</summary>
		public CheckState CheckState {
			get { return checkState; }
			set { checkState = value; if(Owner != null) Owner.SyncCheckState(this); }
		}
		public override string ToString() { return Description ?? (Value == null ? string.Empty : Value.ToString()); }
	}

	/// <summary>The items of a list box; BeginUpdate/EndUpdate hold its repaint while the list is refilled.</summary>
	public partial class ListBoxItemCollection : System.Windows.Forms.ListBox.ObjectCollection {
		readonly System.Windows.Forms.ListBox owner;
		public ListBoxItemCollection(System.Windows.Forms.ListBox owner) : base(owner) { this.owner = owner; }
		public void BeginUpdate() { owner.BeginUpdate(); }
		public void EndUpdate() { owner.EndUpdate(); }
	}

	/// <summary>The items of a checked list control; adding a plain value wraps it in an item.</summary>
	public class CheckedListBoxItemCollection : IEnumerable {
		readonly DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl owner;
		internal CheckedListBoxItemCollection(DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl owner) { this.owner = owner; }
		CheckedListBox.ObjectCollection Inner { get { return owner.InnerItems; } }
		public int Count { get { return Inner.Count; } }
		public CheckedListBoxItem this[int index] { get { return (CheckedListBoxItem)Inner[index]; } }
		public CheckedListBoxItem this[object value] { get { foreach(CheckedListBoxItem i in Inner) if(object.Equals(i.Value, value)) return i; return null; } }
		public int Add(object value) { return Add(value as CheckedListBoxItem ?? new CheckedListBoxItem(value)); }
		public int Add(object value, bool isChecked) { return Add(new CheckedListBoxItem(value, isChecked)); }
		public int Add(object value, CheckState state) { return Add(new CheckedListBoxItem(value, state)); }
		public int Add(object value, string description) { return Add(new CheckedListBoxItem(value, description)); }
		int Add(CheckedListBoxItem item) {
			item.Owner = owner;
			int index = Inner.Add(item);
			owner.SyncCheckState(item);
			return index;
		}
		public void AddRange(object[] values) { foreach(object v in values) Add(v); }
		public void Insert(int index, object value) { CheckedListBoxItem item = value as CheckedListBoxItem ?? new CheckedListBoxItem(value); item.Owner = owner; Inner.Insert(index, item); owner.SyncCheckState(item); }
		public void Remove(object item) { Inner.Remove(item); }
		public void RemoveAt(int index) { Inner.RemoveAt(index); }
		public void Clear() { Inner.Clear(); }
		public int IndexOf(object item) { return Inner.IndexOf(item); }
		public bool Contains(object item) { return Inner.Contains(item); }
		public void BeginUpdate() { owner.BeginUpdate(); }
		public void EndUpdate() { owner.EndUpdate(); }
		public IEnumerator GetEnumerator() { return Inner.GetEnumerator(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>A drop-down editor over a data source: it shows DisplayMember and edits ValueMember.</summary>
	public partial class RepositoryItemLookUpEdit : RepositoryItemButtonEdit {
		public RepositoryItemLookUpEdit() {
			Columns = new LookUpColumnInfoCollection();
			Buttons.Clear();
			Buttons.Add(new EditorButton(ButtonPredefines.Combo));
			DropDownRows = 7;
		}
		public object DataSource { get; set; }
		public string DisplayMember { get; set; } = string.Empty;
		public string ValueMember { get; set; } = string.Empty;
		public LookUpColumnInfoCollection Columns { get; private set; }
		public bool ShowHeader { get; set; } = true;
		public bool ShowFooter { get; set; } = true;
		public int DropDownRows { get; set; }
		public int PopupWidth { get; set; }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemLookUpEdit source = item as RepositoryItemLookUpEdit;
			if(source == null) return;
			DataSource = source.DataSource; DisplayMember = source.DisplayMember; ValueMember = source.ValueMember; DropDownRows = source.DropDownRows;
		}
		/// <summary>The text of the record whose value is given: its DisplayMember field.</summary>
		public override string GetDisplayText(object editValue) {
			object record = GetRecordByValue(editValue);
			if(record == null) return base.GetDisplayText(editValue);
			PropertyDescriptor p = string.IsNullOrEmpty(DisplayMember) ? null : TypeDescriptor.GetProperties(record)[DisplayMember];
			return base.GetDisplayText(p == null ? record : p.GetValue(record));
		}
		public object GetRecordByValue(object value) {
			IEnumerable records = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource as IEnumerable;
			if(records == null || value == null) return null;
			foreach(object record in records) {
				PropertyDescriptor p = string.IsNullOrEmpty(ValueMember) ? null : TypeDescriptor.GetProperties(record)[ValueMember];
				if(object.Equals(p == null ? record : p.GetValue(record), value)) return record;
			}
			return null;
		}
		protected override BaseEdit CreateEditorCore() { return new LookUpEdit(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>A look-up editor over a Windows Forms combo box bound to Properties.DataSource.</summary>
	public partial class LookUpEdit : BaseEdit {
		readonly ComboBox comboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
		bool syncing;
		public LookUpEdit() {
			Controls.Add(comboBox);
			Size = new Size(100, 21);
			comboBox.SelectedIndexChanged += delegate { if(!syncing) EditValue = SelectedValue(); };
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemLookUpEdit(); }
		public new RepositoryItemLookUpEdit Properties { get { return (RepositoryItemLookUpEdit)base.Properties; } }
		public object GetSelectedDataRow() { return comboBox.SelectedItem; }
		object SelectedValue() {
			object record = comboBox.SelectedItem;
			if(record == null) return null;
			PropertyDescriptor p = string.IsNullOrEmpty(Properties.ValueMember) ? null : TypeDescriptor.GetProperties(record)[Properties.ValueMember];
			return p == null ? record : p.GetValue(record);
		}
		void Bind() {
			syncing = true;
			try {
				comboBox.DisplayMember = Properties.DisplayMember;
				comboBox.DataSource = Properties.DataSource;
				comboBox.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
				comboBox.SelectedItem = Properties.GetRecordByValue(EditValue);
			} finally { syncing = false; }
		}
		protected override void OnCreateControl() { Bind(); base.OnCreateControl(); }
		protected override void OnPropertiesChanged() { Bind(); base.OnPropertiesChanged(); }
		protected override void OnEditValueChanged() {
			if(!syncing) { syncing = true; try { comboBox.SelectedItem = Properties.GetRecordByValue(EditValue); } finally { syncing = false; } }
			base.OnEditValueChanged();
		}
		public void ShowPopup() { comboBox.DroppedDown = true; }
		public void ClosePopup() { comboBox.DroppedDown = false; }
	}
}
