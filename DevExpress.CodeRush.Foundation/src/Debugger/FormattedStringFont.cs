using System.Windows;

namespace DevExpress.CodeRush.Foundation.Debugger {
	/// <summary>The font of a span of a <see cref="FormattableString"/>.</summary>
	public partial class FormattedStringFont {
		public FormattedStringFont(string name, double size)
			: this(name, size, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal) {
		}
		public FormattedStringFont(string name, double size, FontStyle style, FontWeight weight, FontStretch stretch) {
			Name = name;
			Size = size;
			Style = style;
			Weight = weight;
			Stretch = stretch;
		}
		public string Name { get; }
		public double Size { get; }
		public FontStyle Style { get; }
		public FontWeight Weight { get; }
		public FontStretch Stretch { get; }
	}
}
