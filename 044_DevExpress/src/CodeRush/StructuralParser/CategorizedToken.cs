namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>The kind of text a categorized token holds.</summary>
	public enum TokenCategory {
		Miscellaneous,
		Identifier,
		Comment
	}

	/// <summary>
	/// A token that carries its category, so code that splits or joins tokens keeps how they are
	/// read.
	/// </summary>
	public class CategorizedToken : Token {
		public CategorizedToken() {
		}
		public CategorizedToken(int line, int column, int endLine, int endColumn, int type, string value)
			: base(line, column, endLine, endColumn, type, value) {
		}
		public override Token Clone(ElementCloneOptions options) {
			CategorizedToken result = new CategorizedToken();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(Token source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			CategorizedToken categorizedSource = source as CategorizedToken;
			if (categorizedSource != null) {
				Category = categorizedSource.Category;
				Language = categorizedSource.Language;
			}
		}
		public TokenCategory Category { get; set; }
		/// <summary>The language of the code the token was read from.</summary>
		public ParserLanguageID Language { get; set; }
	}
}
