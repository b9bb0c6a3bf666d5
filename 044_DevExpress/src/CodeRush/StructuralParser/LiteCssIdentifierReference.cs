namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represent a CSS identifier reference (Example: border solid green). 
	/// </summary>
	internal class LiteCssIdentifierReference : LiteCssTerm, ICssIdentifierReference {
		#region Overrides
		/// <summary>
		/// The term's data is copied by the inherited CloneDataFrom; this only creates the concrete
		/// type.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssIdentifierReference element = new LiteCssIdentifierReference();
			element.CloneDataFrom(this, options);
			return element;
		}
		#endregion
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.CssIdentifierReference;
			}
		}
	}
}
