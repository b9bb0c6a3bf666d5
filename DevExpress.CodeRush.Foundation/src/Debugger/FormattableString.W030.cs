using System.Windows.Media;

namespace DevExpress.CodeRush.Foundation.Debugger {
	public partial class FormattableString {
		public Color GetColorAt(int index) => index >= 0 && index < colors.Length ? colors[index] : DefaultColor;
	}
}
