/*
 * Connects a command-bar combo box to IMenuComboBox. List, text, style and size settings are
 * forwarded to the underlying control. Callers' 0-based item indexes are converted to the
 * control's 1-based positions by adding one. Change handlers are collected in one delegate, and
 * the control's Change event is hooked when a handler is added and unhooked on removal or before
 * the control is deleted. Each change reuses a single args object.
 */
using Microsoft.VisualStudio.CommandBars;
using System;
namespace DevExpress.CodeRush.Menus {
	public partial class MenuComboBox10 : MenuControl10, IMenuComboBox {
		/// <summary>
		/// Guards against attaching ehChange to the control twice.
		/// </summary>
		private bool _ChangeHooked;
		private MenuComboBoxEventHandler _Change;
		private MenuComboBoxEventArgs _ChangeArgs;

		internal MenuComboBox10(CommandBarComboBox comboBox) : base(comboBox) { }

		#region Private Methods
		/// <summary>
		/// The shared args object is filled with this control, passed to the handlers and cleared
		/// afterwards, so it holds no reference between changes.
		/// </summary>
		private void ehChange(CommandBarComboBox Ctrl) {
			if (_Change == null) return;
			MenuComboBoxEventArgs args = ChangeArgs;
			args.SetValues(this);
			_Change(this, args);
			args.ClearValues();
		}

		private void HookChangeIfNeeded() {
			if (_ChangeHooked || _Change == null) return;
			ComboBox.Change += ehChange;
			_ChangeHooked = true;
		}

		private void UnhookChangeIfNeeded() {
			if (!_ChangeHooked) return;
			ComboBox.Change -= ehChange;
			_ChangeHooked = false;
		}

		private MenuComboBoxEventArgs ChangeArgs {
			get {
				if (_ChangeArgs == null) _ChangeArgs = new MenuComboBoxEventArgs();
				return _ChangeArgs;
			}
		}
		#endregion
		#region Protected
		protected override void DeleteControl() {
			UnhookChangeIfNeeded();
			base.DeleteControl();
		}
		#endregion

		#region Public Properties
		internal CommandBarComboBox ComboBox { get { return (CommandBarComboBox)Control; } }
		#endregion
		#region IMenuComboBox Implementation
		#region Public Methods
		/// <summary>
		/// Rejects null text, then shifts the index by one. Index 2 is passed as 3, and the default
		/// -1 from AddItem(text) is passed as 0.
		/// </summary>
		public void AddItem(string text, int index) {
			if (text == null) throw new ArgumentNullException("text");
			index += 1;
			ComboBox.AddItem(text, index);
		}
		public void AddItem(string text) {
			AddItem(text, -1);
		}
		public void Clear() { ComboBox.Clear(); }
		/// <summary>
		/// Same shift as AddItem. Index 0 removes list position 1.
		/// </summary>
		public void RemoveItem(int index) {
			index += 1;
			ComboBox.RemoveItem(index);
		}
		#endregion
		#region Public Properties
		public int Count { get { return ComboBox.ListCount; } }
		public int DropDownLines {
			get { return ComboBox.DropDownLines; }
			set {
				if (!BuiltIn) {
					// Drop-down lines and width are applied only to non-built-in combo or drop-down
					// controls; other controls ignore the value silently.
					if (Type == ControlType.ComboBox || Type == ControlType.Dropdown) {
						ComboBox.DropDownLines = value;
					}
				}
			}
		}
		/// <summary>
		/// Follows the same non-built-in, combo or drop-down rule as DropDownLines.
		/// </summary>
		public int DropDownWidth {
			get { return ComboBox.DropDownWidth; }
			set {
				if (!BuiltIn) {
					if (Type == ControlType.ComboBox || Type == ControlType.Dropdown) {
						ComboBox.DropDownWidth = value;
					}
				}
			}
		}
		public int HeaderCount { get { return ComboBox.ListHeaderCount; } set { ComboBox.ListHeaderCount = value; } }
		/// <summary>
		/// Converts between the control's 1-based ListIndex and a 0-based index. ListIndex 0 reads
		/// as -1, and setting -1 stores 0.
		/// </summary>
		public int SelectedIndex { get { return ComboBox.ListIndex - 1; } set { ComboBox.ListIndex = value + 1; } }
		public ComboStyle Style { get { return EnumConverter.ToComboStyle(ComboBox.Style); } set { ComboBox.Style = EnumConverter.ToMsoComboStyle(value); } }
		public string Text { get { return ComboBox.Text; } set { ComboBox.Text = value; } }
		#endregion
		#region Public Event
		public event MenuComboBoxEventHandler Change {
			add { _Change += value; HookChangeIfNeeded(); }
			remove { _Change -= value; UnhookChangeIfNeeded(); }
		}
		#endregion
		public string this[int index] {
			get {
				// Bounds are checked against Count before the shift. With 3 items, index 2 reads
				// List[3], while index 3 throws with "Valid values are 0 to 2". An empty list
				// rejects every index.
				if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", Count - 1));
				index += 1;
				return ComboBox.List[index];
			}
			set {
				// Same bounds check and shift as the getter, so writes stay within the existing
				// items.
				if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", Count - 1));
				index += 1;
				ComboBox.List[index] = value;
			}
		}
		#endregion
	}
}
