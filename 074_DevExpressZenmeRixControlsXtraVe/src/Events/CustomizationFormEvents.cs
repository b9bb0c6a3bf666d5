/*
 * Declares handler signatures for the customization form's category creating and deleting events,
 * each with its own event args type.
 */
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CustomizationFormCreatingCategoryEventHandler(object sender, CustomizationFormCreatingCategoryEventArgs e);
	public delegate void CustomizationFormDeletingCategoryEventHandler(object sender, CustomizationFormDeletingCategoryEventArgs e);
}
