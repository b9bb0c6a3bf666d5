// Stand-in for the control suite's bar edit item (see Bars.cs): its check mark in a menu of
// check items, and setting its value without telling EditValueChanged.
namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public partial class BarEditItem {
		bool isChecked;
		/// <summary>Whether the item is the checked one of its menu (a typed value in place of the preset items).</summary>
		public bool Checked {
			get { return isChecked; }
			set {
				if(isChecked == value) return;
				isChecked = value;
				Update();
			}
		}
		/// <summary>Sets the value (and its editors') without raising EditValueChanged.</summary>
		public void SetEditValue(object value) {
			editValue = value;
			foreach(DevExpress.ZenmeRix.Controls.XtraEditors.BaseEdit editor in editors) editor.SetEditValue(value);
		}
	}
}
