// Stand-in for the control suite's checked combo box editor settings (not served by any registry):
// only the members the parts call. The popup of checked items is the popup container's.
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>
	/// The settings of a combo box whose list items are checked on and off; it starts with no button:
	/// the designer adds its drop-down button.
	/// </summary>
	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupContainerEdit {
		public RepositoryItemCheckedComboBoxEdit() {
			Buttons.Clear();
		}
		public BorderStyles ButtonsStyle { get; set; }
		public bool ShowPopupShadow { get; set; } = true;
		public bool UseParentBackground { get; set; }
	}
}
