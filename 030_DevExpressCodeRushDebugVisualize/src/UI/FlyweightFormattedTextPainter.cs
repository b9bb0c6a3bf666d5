using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	/// <summary>
	/// Draws text a character at a time from formatted characters shared by every view of the owner type: each
	/// character is formatted once per font, size and colour. The cache is cleared when the theme or the editor's font
	/// changes.
	/// </summary>
	static class FlyweightFormattedTextPainter<TOwner> {
		static readonly Dictionary<(char, Typeface, double, Color, double), FormattedText> characters = new Dictionary<(char, Typeface, double, Color, double), FormattedText>();

		public static void ClearCharactersCache() {
			lock (characters)
				characters.Clear();
		}

		/// <summary>Draws the text from the origin (its top left) and returns its width.</summary>
		public static double DrawText(DrawingContext drawingContext, string text, Point origin, Typeface typeface, double fontSize, Color color, double pixelsPerDip) {
			double x = origin.X;
			foreach (char character in text) {
				FormattedText formatted = GetCharacter(character, typeface, fontSize, color, pixelsPerDip);
				drawingContext?.DrawText(formatted, new Point(x, origin.Y));
				x += formatted.WidthIncludingTrailingWhitespace;
			}
			return x - origin.X;
		}

		static FormattedText GetCharacter(char character, Typeface typeface, double fontSize, Color color, double pixelsPerDip) {
			var key = (character, typeface, fontSize, color, pixelsPerDip);
			lock (characters) {
				if (!characters.TryGetValue(key, out FormattedText formatted)) {
					formatted = new FormattedText(character.ToString(), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface, fontSize, new SolidColorBrush(color), pixelsPerDip);
					characters.Add(key, formatted);
				}
				return formatted;
			}
		}
	}
}
