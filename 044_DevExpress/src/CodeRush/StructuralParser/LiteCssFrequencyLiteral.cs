/*
 * Marks a measured CSS number as a frequency literal; the value and unit are inherited, so Clone
 * only creates a new instance and copies that inherited data.
 */
namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Represents a CSS frequency literal.
	/// Example: 10Hz, 60KHz.
	/// </summary>
	internal class LiteCssFrequencyLiteral : LiteCssMeasuredNumber, ICssFrequencyLiteral {
		#region Overrides
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCssFrequencyLiteral result = new LiteCssFrequencyLiteral();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.CssFrequencyLiteral;
			}
		}
	}
}
