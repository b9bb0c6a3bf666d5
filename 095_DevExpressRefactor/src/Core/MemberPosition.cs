namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Lists where a new member is placed, UsePicker meaning the user picks.
	/// </summary>
	public enum MemberPosition {
		TopOfType,
		BelowSource,
		UsePicker,
		/* create setter method's names: its options page's (Top, Below, FromPicker) and its plug-in's (Above, PickLocation), the picker as default (Custom) */
		Top = TopOfType, Above = TopOfType, Below = BelowSource, FromPicker = UsePicker, PickLocation = UsePicker, Custom = UsePicker,
		/* encapsulate field's names: its options page's picker (AskUser), its plug-in's (Picker) and its default, at the field (Here, as Above) */
		AskUser = UsePicker, Picker = UsePicker, Here = Above,
		/* property to method's names: in the property's place, above it (its default, TreeOrder), below it, and where the picker points */
		TreeOrder = TopOfType, InsertBeforeEndOfSource = TopOfType, InsertAfterEndOfSource = BelowSource, InsertBeforeCurrentMember = UsePicker, TargetPicker = UsePicker
	}
}
