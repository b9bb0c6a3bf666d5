// Stand-in for the control suite's checked combo box editor settings (not served by any registry):
// only the members the parts call. The popup of checked items is the popup container's.
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupContainerEdit {
		public BorderStyles ButtonsStyle { get; set; }
		public bool ShowPopupShadow { get; set; } = true;
		public bool UseParentBackground { get; set; }
	}
}
