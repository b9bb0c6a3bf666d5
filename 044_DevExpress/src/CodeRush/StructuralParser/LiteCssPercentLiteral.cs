/*
 * Percent literal whose constructor presets the unit to Percents; Clone runs that constructor and
 * then copies the inherited number data, replacing the preset unit with the source's.
 */
namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents a CSS percent literal. Example: 66%.
	/// </summary>
	internal class LiteCssPercentLiteral : LiteCssMeasuredNumber, ICssPercentLiteral {
		public LiteCssPercentLiteral()
			: base() {
			Unit = CssMeasureUnit.Percents;
		}
		#region Overrides
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssPercentLiteral result = new LiteCssPercentLiteral();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.CssPercentLiteral;
			}
		}
	}
}
