/*
 * Delegate types behind IMenuButton.Click and IMenuComboBox.Change.
 */
namespace DevExpress.CodeRush.Menus {
	public delegate void MenuButtonClickEventHandler(object sender, MenuButtonClickEventArgs e);
	public delegate void MenuComboBoxEventHandler(object sender, MenuComboBoxEventArgs e);
}
