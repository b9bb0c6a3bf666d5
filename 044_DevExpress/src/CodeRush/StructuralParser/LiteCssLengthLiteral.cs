namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents a CSS length literal. Example: mm, cm, in.
	/// </summary>
	internal class LiteCssLengthLiteral : LiteCssMeasuredNumber, ICssLengthLiteral {
		#region Overrides
		/// <summary>
		/// Unit and number are copied by the base classes; this only picks the concrete element
		/// type.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssLengthLiteral element = new LiteCssLengthLiteral();
			element.CloneDataFrom(this, options);
			return element;
		}
		#endregion
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.CssLengthLiteral;
			}
		}
	}
}
