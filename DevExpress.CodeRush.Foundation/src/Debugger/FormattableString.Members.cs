using System.Windows.Media;

namespace DevExpress.CodeRush.Foundation.Debugger {
	public partial class FormattableString {
		public Color GetColorAt(int index) => index >= 0 && index < colors.Length ? colors[index] : DefaultColor;

		/// <summary>
		/// Adds another string's text after this one's, each character keeping its font, colour and opacity; its icons
		/// join this one's (an assignment's current value, the arrow and the future value make one string).
		/// </summary>
		public void Append(FormattableString other) {
			if (other == null)
				return;
			int length = Text.Length;
			Text += other.Text;
			System.Array.Resize(ref fonts, Text.Length);
			System.Array.Resize(ref colors, Text.Length);
			System.Array.Resize(ref opacities, Text.Length);
			System.Array.Copy(other.fonts, 0, fonts, length, other.fonts.Length);
			System.Array.Copy(other.colors, 0, colors, length, other.colors.Length);
			System.Array.Copy(other.opacities, 0, opacities, length, other.opacities.Length);
			icons |= other.icons;
		}
	}
}
