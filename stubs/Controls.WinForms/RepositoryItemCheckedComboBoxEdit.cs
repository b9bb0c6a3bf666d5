// Stand-in for the control suite's checked combo box settings (DevExpress.ZenmeRix.Controls.XtraEditors.Repository):
// only the members the parts call.
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>
	/// The settings of a combo box whose list items are checked on and off; it starts with no button:
	/// the designer adds its drop-down button.
	/// </summary>
	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemButtonEdit {
		public RepositoryItemCheckedComboBoxEdit() {
			Buttons.Clear();
		}
	}
}
