namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>The options page group a formatting rule is shown and stored under.</summary>
	public enum FormattingCategory {
		General,
		BlankLines,
		LineBreaks,
		Indentation,
		Spacing,
		WrappingAndAlignment,
		SortingAndOrdering,
		OtherAndLanguageSpecific
	}
}
