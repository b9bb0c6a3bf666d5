using System.Globalization;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.Debugger;

namespace DevExpress.CodeRush.Foundation.UI.Text {
	public static class FormattableStringExt {
		/// <summary>The text as WPF draws it: each character in its font, colour and opacity.</summary>
		public static FormattedText ToFormattedText(this FormattableString value) => value.ToFormattedText(0, value.Text.Length);

		/// <summary>
		/// A part of the text (the characters from start, as many as length), after a prefix drawn in the default font
		/// and colour (an ellipsis where the rest is cut off).
		/// </summary>
		public static FormattedText ToFormattedText(this FormattableString value, int start, int length, string prefix = null) {
			start = System.Math.Max(0, System.Math.Min(start, value.Text.Length));
			length = System.Math.Max(0, System.Math.Min(length, value.Text.Length - start));
			prefix = prefix ?? string.Empty;
			FormattedStringFont font = value.DefaultFont;
			var result = new FormattedText(prefix + value.Text.Substring(start, length), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, ToTypeface(font),
				font?.Size > 0 ? font.Size : 12, new SolidColorBrush(value.DefaultColor), 1.0);
			for(int i = 0; i < length; i++) {
				int index = start + i, at = prefix.Length + i;
				FormattedStringFont characterFont = value.GetFontAt(index);
				if(characterFont != null && characterFont != font) {
					result.SetFontTypeface(ToTypeface(characterFont), at, 1);
					if(characterFont.Size > 0)
						result.SetFontSize(characterFont.Size, at, 1);
				}
				var brush = new SolidColorBrush(value.GetColorAt(index)) { Opacity = value.GetOpacityAt(index) };
				result.SetForegroundBrush(brush, at, 1);
			}
			return result;
		}

		static Typeface ToTypeface(FormattedStringFont font) {
			if(font == null)
				return new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
			return new Typeface(new FontFamily(font.Name), font.Style, font.Weight, font.Stretch);
		}
	}
}
