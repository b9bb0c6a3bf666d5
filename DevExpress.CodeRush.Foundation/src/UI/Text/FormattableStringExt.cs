using System.Globalization;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.Debugger;

namespace DevExpress.CodeRush.Foundation.UI.Text {
	public static class FormattableStringExt {
		/// <summary>The text as WPF draws it: each character in its font, colour and opacity.</summary>
		public static FormattedText ToFormattedText(this FormattableString value) {
			FormattedStringFont font = value.DefaultFont;
			var result = new FormattedText(value.Text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, ToTypeface(font), font?.Size > 0 ? font.Size : 12,
				new SolidColorBrush(value.DefaultColor), 1.0);
			for(int i = 0; i < value.Text.Length; i++) {
				FormattedStringFont characterFont = value.GetFontAt(i);
				if(characterFont != null && characterFont != font) {
					result.SetFontTypeface(ToTypeface(characterFont), i, 1);
					if(characterFont.Size > 0)
						result.SetFontSize(characterFont.Size, i, 1);
				}
				var brush = new SolidColorBrush(value.GetColorAt(i)) { Opacity = value.GetOpacityAt(i) };
				result.SetForegroundBrush(brush, i, 1);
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
