/*
 * Immutable record of an ArgbColor found in code, the text span of the type reference that
 * contains it, and the name of the provider that reported it. Equality and hashing use only the
 * span and the color.
 */
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
	sealed class ColorInfo {
		public ColorInfo(ArgbColor argbColor, TextSpan containingTypeReferenceSpan, string providerName) {
			Color = argbColor;
			ContainingTypeReferenceSpan = containingTypeReferenceSpan;
			ProviderName = providerName;
		}
		public ArgbColor Color { get; }
		public TextSpan ContainingTypeReferenceSpan { get; }
		public string ProviderName { get; }
		public override string ToString() {
			return $"ContainingTypeReferenceSpan: {ContainingTypeReferenceSpan}; Color: {Color}";
		}
		public override bool Equals(object obj) {
			return obj is ColorInfo && Equals((ColorInfo)obj);
		}
		public override int GetHashCode() {
			return Color.GetHashCode() ^ ContainingTypeReferenceSpan.GetHashCode();
		}
		/// <summary>
		/// ProviderName is ignored, so two providers reporting the same color at the same span
		/// compare equal and hash alike.
		/// </summary>
		public bool Equals(ColorInfo other) {
			return ContainingTypeReferenceSpan == other.ContainingTypeReferenceSpan && Color.Equals(other.Color);
		}
	}
}
