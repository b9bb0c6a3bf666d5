/*
 * Declares string identifiers for the layout view customization form and a parameterless
 * notification delegate for designer changes. The enum keys the texts of the form's buttons,
 * pages, groups and labels. Its implicit values run from 0 in declaration order.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Designer {
	using System.Resources;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using DevExpress.ZenmeRix.Portability;
	using DevExpress.ZenmeRix.Utils;
	using DevExpress.ZenmeRix.Utils.Serializing;
	using DevExpress.ZenmeRix.Utils.Serializing.Helpers;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Design;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;

	/// <summary>
	/// It has no access modifier, so it is internal to the assembly. Inserting a member in the
	/// middle renumbers every member after it, which matters wherever a lookup depends on the
	/// numbers.
	/// </summary>
	enum CustomizationStringID {
		CustomizationFormCaption,
		CustomizationFormDescription,
		ModifiedMessage,
		ButtonOk,
		ButtonCancel,
		ButtonApply,
		ButtonPreview,
		ButtonSaveLayout,
		ButtonLoadLayout,
		ButtonCustomizeShow,
		ButtonCustomizeHide,
		ButtonReset,
		ButtonShrinkToMinimum,
		PageTemplateCard,
		PageViewLayout,
		GroupCustomization,
		GroupCaptions,
		GroupIndents,
		GroupHiddenItems,
		GroupTreeView,
		GroupPropertyGrid,
		LabelTextIndent,
		LabelPadding,
		LabelSpacing,
		LabelCaptionLocation,
		LabelGroupCaptionLocation,
		LabelTextAlignment,
		GroupView,
		GroupLayout,
		GroupCards,
		GroupFields,
		LabelShowLines,
		LabelShowHeaderPanel,
		LabelShowFilterPanel,
		LabelScrollVisibility,
		LabelViewMode,
		LabelCardArrangeRule,
		LabelCardEdgeAlignment,
		IntervalsGroup,
		LabelHorizontal,
		LabelVertical,
		LabelShowCardCaption,
		LabelShowCardExpandButton,
		LabelShowCardBorder,
		LabelAllowFieldHotTracking,
		LabelShowFieldBorder,
		LabelShowFieldHint
	}
	/// <summary>
	/// Takes and returns nothing, so a handler learns only that the call happened.
	/// </summary>
	public delegate void DesignerControlModifiedHandler();
}
