/*
 * Identifiers for localizable grid texts: customization form captions, category creation and
 * deletion, the invalid record message, the style creator name and menu items.
 */
using System.Resources;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization {
	public enum VGridStringId {
		RowCustomizationText,
		RowCustomizationNewCategoryFormText,
		RowCustomizationNewCategoryFormLabelText,
		RowCustomizationNewCategoryText,
		RowCustomizationDeleteCategoryText,
		RowCustomizationTabPageCategoriesText,
		RowCustomizationTabPageRowsText,
		InvalidRecordExceptionText,
		StyleCreatorName,
		MenuReset,
		MenuRowPropertiesExpressionEditor
	}

}
