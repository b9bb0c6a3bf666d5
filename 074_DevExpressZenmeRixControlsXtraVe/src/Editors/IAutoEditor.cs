/*
 * Internal editor kinds, and an interface for objects that report their kind.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	internal enum EditorType { PopupContainer,ComboBox,Button, Text }
	internal interface IAutoEditor {
		EditorType GetEditorType();
	}
}
