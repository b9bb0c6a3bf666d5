/*
 * Marks a CSS term as a color reference; it adds no data of its own, so Clone creates a fresh
 * instance and copies the inherited term data.
 */
namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents a CSS color reference.
	/// </summary>
	internal class LiteCssColorReference : LiteCssTerm, ICssColorReference {
		#region Overrides
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssColorReference element = new LiteCssColorReference();
			element.CloneDataFrom(this, options);
			return element;
		}
		#endregion
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.CssColorReference;
			}
		}
	}
}
