/*
 * Measures the space a string takes in a given font using WPF FormattedText, and returns it as the
 * platform Size.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Windows;
using System.Windows.Media;
using FontStyle = DevExpress.ZenmeRix.Platform.Drawing.FontStyle;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	class WpfMeasureStringProvider : IMeasureStringProvider {
		NumberSubstitution _NumberSubstitution = new NumberSubstitution();
		public Size MeasureString<T>(T context, string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat) {
			// Checks the generic argument's name, not the runtime type of context; names that do
			// not start with "Wpf" give a zero size.
			if(!typeof(T).Name.StartsWith("Wpf")) return Size.Zero;
			if(string.IsNullOrEmpty(text) || string.IsNullOrEmpty(fontName)) return Size.Zero;
			// Only the Italic and Bold flags affect the measurement; the other style flags are
			// ignored here.
			System.Windows.FontStyle style = fontStyle.HasFlag(FontStyle.Italic) ? FontStyles.Italic : FontStyles.Normal;
			FontWeight weight = fontStyle.HasFlag(FontStyle.Bold) ? FontWeights.Bold : FontWeights.Normal;
			FontStretch stretch = FontStretches.Normal;
			Typeface typeFace = new Typeface(new FontFamily(fontName), style, weight, stretch);
			Brush brush = Brushes.Black;
			// Converts points to WPF device-independent units at 96/72: a 12 pt font becomes 16.
			fontSize = (4.0 / 3.0) * fontSize;
			// Display mode measures with display text metrics, which can give a different width
			// than the default ideal mode.
			FormattedText formattedText = useDisplayFormat ?
				new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeFace, 
					fontSize, brush, _NumberSubstitution, TextFormattingMode.Display) :
				new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeFace, fontSize, brush);
			return new Size((Coordinate)formattedText.Width, (Coordinate)formattedText.Height);
		} 
	}
}
