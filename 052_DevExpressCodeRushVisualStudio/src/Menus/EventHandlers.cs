/*
 * Event delegate types for menu button clicks and combo box changes.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public delegate void MenuButtonClickEventHandler(object sender, MenuButtonClickEventArgs e);
    public delegate void MenuComboBoxEventHandler(object sender, MenuComboBoxEventArgs e);
}
