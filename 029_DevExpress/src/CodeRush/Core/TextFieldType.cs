namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Values run explicitly from 0 to 3, and Normal is the default.
	/// </summary>
	public enum TextFieldType {
		Normal = 0x00,
		Paren = 0x01,
		Bracket = 0x02,
		Quote = 0x03,
		// The text field engine's (138) names.
		Regular = Normal,
		Parentheses = Paren,
		Brackets = Bracket,
		Quotation = Quote,
	};
}
