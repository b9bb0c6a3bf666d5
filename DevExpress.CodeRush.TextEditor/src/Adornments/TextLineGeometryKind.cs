namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>Which part of the span's line a visual covers.</summary>
	public enum TextLineGeometryKind {
		TextLine,
		FullLine,
		TopLine,
		BottomLine,
		DocumentLine,
		LineEnd,
		AfterText,
		NextLine,
		ReplaceContent,
		SpaceReserve,
		ExpandToTextMargin,
		ShowAllTextLines,
		ShowAllTextLinesFullLine
	}
}
