using System.Windows.Media;

namespace DevExpress.CodeRush.Foundation.Debugger {
	public partial class FormattedStringFont {
		/// <summary>A font of the typeface's family, style, weight and stretch.</summary>
		public FormattedStringFont(Typeface typeface, double size)
			: this(typeface.FontFamily.Source, size, typeface.Style, typeface.Weight, typeface.Stretch) { }
	}
}
