namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>How a formatting rule's value is edited and stored: a check box (yes or no), a number or a text.</summary>
	public enum FormattingOption {
		None,
		YesNo = None,
		Numeric,
		Text
	}
}
