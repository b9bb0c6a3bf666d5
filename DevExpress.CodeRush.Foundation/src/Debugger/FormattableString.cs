using System;
using System.Windows.Media;

namespace DevExpress.CodeRush.Foundation.Debugger {
	/// <summary>
	/// A value's text with a font, a colour and an opacity for each character, and the icons shown before it. The
	/// debug visualizer's formatters set them on spans of the text; a span past the text's end is cut at the end.
	/// </summary>
	public partial class FormattableString {
		FormattedStringFont[] fonts;
		Color[] colors;
		double[] opacities;
		EvaluationIcon icons;

		public FormattableString(string text, FormattedStringFont font, Color color) {
			Text = text ?? string.Empty;
			fonts = new FormattedStringFont[Text.Length];
			colors = new Color[Text.Length];
			opacities = new double[Text.Length];
			for (int i = 0; i < Text.Length; i++) {
				fonts[i] = font;
				colors[i] = color;
				opacities[i] = 1.0;
			}
			DefaultFont = font;
			DefaultColor = color;
		}

		public string Text { get; private set; }
		public FormattedStringFont DefaultFont { get; private set; }
		public Color DefaultColor { get; private set; }

		public void AddIcon(EvaluationIcon icon) => icons |= icon;
		public void RemoveIcon(EvaluationIcon icon) => icons &= ~icon;
		public bool HasIcon(EvaluationIcon icon) => icon != EvaluationIcon.None && (icons & icon) == icon;

		public FormattedStringFont GetFontAt(int index) => index >= 0 && index < fonts.Length ? fonts[index] : DefaultFont;
		public double GetOpacityAt(int index) => index >= 0 && index < opacities.Length ? opacities[index] : 1.0;

		public void SetOpacity(double opacity) => SetOpacity(opacity, 0, Text.Length);
		public void SetOpacity(double opacity, int start, int length) => Fill(opacities, opacity, start, length);
		public void SetColor(Color color) => SetColor(color, 0, Text.Length);
		public void SetColor(Color color, int start, int length) => Fill(colors, color, start, length);
		public void SetFont(string name, double size) => SetFont(new FormattedStringFont(name, size));
		public void SetFont(string name, double size, System.Windows.FontStyle style, System.Windows.FontWeight weight, System.Windows.FontStretch stretch)
			=> SetFont(new FormattedStringFont(name, size, style, weight, stretch));
		void SetFont(FormattedStringFont font) => Fill(fonts, font, 0, Text.Length);

		/// <summary>Changes the characters that still have the default colour to the given one, which becomes the default.</summary>
		public void SetDefaultColor(Color color) {
			for (int i = 0; i < colors.Length; i++)
				if (colors[i] == DefaultColor)
					colors[i] = color;
			DefaultColor = color;
		}
		/// <summary>Changes the characters that still have the default font to the given one, which becomes the default.</summary>
		public void SetDefaultFont(FormattedStringFont font) {
			for (int i = 0; i < fonts.Length; i++)
				if (fonts[i] == DefaultFont)
					fonts[i] = font;
			DefaultFont = font;
		}

		static void Fill<T>(T[] target, T value, int start, int length) {
			int from = Math.Max(0, start);
			int to = Math.Min(target.Length, start + length);
			for (int i = from; i < to; i++)
				target[i] = value;
		}

		public override string ToString() => Text;
	}
}
