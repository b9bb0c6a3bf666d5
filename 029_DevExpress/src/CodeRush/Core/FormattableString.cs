/*
 * Holds a string together with three independent run lists, one for font, one for color and one
 * for opacity. Each list is an ordered, gap-free sequence of spans that starts as one span
 * covering the whole string with the defaults. The Set methods split spans so the requested range
 * begins and ends on span edges, assign the value, and then join neighbouring spans with equal
 * values in one forward pass. FormattedValues walks the three lists together and cuts the text at
 * every edge of any list, so each piece has one font and one color, with opacity folded into the
 * color's alpha.
 */
using DD = DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Core {
	public class FormattableString {
		FormattedStringFont _DefaultFont;
		DD.Color _DefaultColor;
		string _Value;
		/// <summary>
		/// Span lists are kept sorted by Start and contiguous, so span i ends where span i+1
		/// starts; FormattedValues and SetValue both depend on this.
		/// </summary>
		List<Span<FormattedStringFont>> _Fonts = new List<Span<FormattedStringFont>>();
		List<Span<DD.Color>> _Colors = new List<Span<DD.Color>>();
		List<Span<double>> _Opacities = new List<Span<double>>();

		/// <summary>
		/// The value must not be null. With an empty string every span has length zero,
		/// FormattedValues yields nothing and every Set call throws.
		/// </summary>
		public FormattableString(string value, FormattedStringFont defaultFont, DD.Color defaultColor) {
			_Value = value;
			_DefaultFont = defaultFont;
			_DefaultColor = defaultColor;
			_Fonts.Add(new Span<FormattedStringFont> { 
				Start = 0, 
				Length = value.Length, 
				Value = _DefaultFont });
			_Colors.Add(new Span<DD.Color> { 
				Start = 0, 
				Length = value.Length, 
				Value = _DefaultColor });
			_Opacities.Add(new Span<double> { 
				Start = 0, 
				Length = value.Length, 
				Value = 1.0 });
		}
		public string Value {
			get { return _Value; }
		}
		public IEnumerable<FormattedString> FormattedValues {
			get {
				int curLocation = 0;
				int festIndex = 0;
				int colorIndex = 0;
				int opacityIndex = 0;
				Span<FormattedStringFont> fontSpan;
				Span<DevExpress.ZenmeRix.Platform.Drawing.Color> colorSpan;
				Span<double> opacitySpan;
				// Despite its name this holds the length of the next piece, measured from
				// curLocation to the nearest end of the current font, color or opacity span.
				int nextLocation;
				while (curLocation < Value.Length) {
					fontSpan = _Fonts[festIndex];
					colorSpan = _Colors[colorIndex];
					opacitySpan = _Opacities[opacityIndex];
					// Example: for "abcdef" with font spans [0,4) and [4,6) and one color and
					// opacity span [0,6), the first piece has length min(6,4,6) = 4, giving
					// "abcd"; only the font index then advances, and the next piece has length 2.
					nextLocation = Math.Min(opacitySpan.Start + opacitySpan.Length - curLocation, Math.Min(fontSpan.Start + fontSpan.Length - curLocation, colorSpan.Start + colorSpan.Length - curLocation));
					// An opacity below 1 scales the alpha channel: 0.5 on alpha 255 gives 127.5,
					// which Convert.ToByte rounds to 128.
					yield return new FormattedString(Value.Substring(curLocation, nextLocation), fontSpan.Value, opacitySpan.Value == 1.0 ? colorSpan.Value : DD.Color.FromArgb(Convert.ToByte(opacitySpan.Value * colorSpan.Value.A), colorSpan.Value));
					// A list's index moves on only when its current span ends exactly at the cut,
					// so a longer span is shared by several pieces.
					if (fontSpan.EndsAt(curLocation + nextLocation))
						festIndex++;
					if (colorSpan.EndsAt(curLocation + nextLocation))
						colorIndex++;
					if (opacitySpan.EndsAt(curLocation + nextLocation))
						opacityIndex++;
					curLocation += nextLocation;
				}
			}
		}
		/// <summary>
		/// Finds the font by a linear scan of the spans; indexes outside the string throw.
		/// </summary>
		public FormattedStringFont GetFontAt(int index) {
			if (index < 0 || index >= Value.Length)
				throw new ArgumentOutOfRangeException("index");
			foreach (Span<FormattedStringFont> fontSpan in _Fonts) {
				if (fontSpan.ContainsIndex(index))
					return fontSpan.Value;
			}
			return _DefaultFont; // this should not happen, cause all portions of text should be covered by one of font spans  
		}
		public DD.Color GetColorAt(int index) {
			if (index < 0 || index >= Value.Length)
				throw new ArgumentOutOfRangeException("index");
			foreach (Span<DevExpress.ZenmeRix.Platform.Drawing.Color> colorSpan in _Colors) {
				if (colorSpan.ContainsIndex(index))
					return colorSpan.Value;
			}
			return _DefaultColor; // this should not happen, cause all portions of text should be covered by one of color spans  
		}
		public double GetOpacityAt(int index) {
			if (index < 0 || index >= Value.Length)
				throw new ArgumentOutOfRangeException("index");
			foreach (Span<double> opacitySpan in _Opacities) {
				if (opacitySpan.ContainsIndex(index))
					return opacitySpan.Value;
			}
			return 1.0; // this should not happen, cause all portions of text should be covered by one of opacity spans  
		}
		/// <summary>
		/// The name-and-size overloads use a regular style, and the overloads with only a start
		/// index run to the end of the string.
		/// </summary>
		public void SetFont(string fontName, double fontSize) {
			SetFont(new FormattedStringFont(fontName, fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle.Regular), 0, _Value.Length);
		}
		public void SetFont(string fontName, double fontSize, int startIndex) {
			SetFont(new FormattedStringFont(fontName, fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle.Regular), startIndex, _Value.Length - startIndex);
		}
		public void SetFont(string fontName, double fontSize, int startIndex, int length) {
			SetFont(new FormattedStringFont(fontName, fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle.Regular), startIndex, length);
		}
		public void SetFont(string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle) {
			SetFont(new FormattedStringFont(fontName, fontSize, fontStyle), 0, _Value.Length);
		}
		public void SetFont(string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle, int startIndex) {
			SetFont(new FormattedStringFont(fontName, fontSize, fontStyle), startIndex, _Value.Length - startIndex);
		}
		public void SetFont(string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle, int startIndex, int length) {
			SetFont(new FormattedStringFont(fontName, fontSize, fontStyle), startIndex, length);
		}
		public void SetFont(FormattedStringFont font) {
			SetFont(font, 0, _Value.Length);
		}
		public void SetFont(FormattedStringFont font, int startIndex) {
			SetFont(font, startIndex, _Value.Length - startIndex);
		}
		public void SetFont(FormattedStringFont font, int startIndex, int length) {
			SetValue(_Fonts, font, startIndex, length);
			MergeSameValues(_Fonts, (x, y) => x == y);
		}
		public void SetColor(DD.Color color) {
			SetColor(color, 0, _Value.Length);
		}
		public void SetColor(DD.Color color, int startIndex) {
			SetColor(color, startIndex, _Value.Length - startIndex);
		}
		public void SetColor(DD.Color color, int startIndex, int length) {
			SetValue(_Colors, color, startIndex, length);
			MergeSameValues(_Colors, (x, y) => x == y);
		}
		public void SetOpacity(double opacity) {
			SetOpacity(opacity, 0, _Value.Length);
		}
		public void SetOpacity(double opacity, int startIndex) {
			SetOpacity(opacity, startIndex, _Value.Length - startIndex);
		}
		/// <summary>
		/// Opacity is clamped to the range 0 to 1 before it is stored.
		/// </summary>
		public void SetOpacity(double opacity, int startIndex, int length) {
			// Set bounds
			if (opacity < 0)
				opacity = 0;
			if (opacity > 1)
				opacity = 1;
			SetValue(_Opacities, opacity, startIndex, length);
			MergeSameValues(_Opacities, (x, y) => x == y);
		}
		/// <summary>
		/// The range must start inside the string and have a length of at least 1 that stays within
		/// it. Spans are visited in order: a span that merely contains startIndex is split there,
		/// so the next span starts exactly at it; a span starting at startIndex is then replaced,
		/// cut in two with the new value in front, or replaced while the rest of the range goes on
		/// to the next span. Example: with one span [0,6) of A, setting B on (2,2) splits it into
		/// [0,2) and [2,6), then inserts [2,4) B and moves the tail to [4,6) A.
		/// </summary>
		void SetValue<T>(List<Span<T>> list, T value, int startIndex, int length) {
			if (startIndex < 0 || startIndex >= Value.Length)
				throw new ArgumentOutOfRangeException("startIndex");
			if (length < 1 || startIndex + length > Value.Length)
				throw new ArgumentException("length value exceeds the length of display text.", "length");
			for (int i = 0; i < list.Count; i++) {
				Span<T> current = list[i];
				if (current.Start == startIndex) {
					if (current.Length == length) {
						// Replace complete span
						current.Value = value;
						return;
					} else if (current.Length > length) {
						// Add a new span at current location
						list.Insert(i, new Span<T>() { 
							Start = startIndex, 
							Length = length, 
							Value = value });
						// Shift the current span
						current.Start += length;
						current.Length -= length;
						return;
					} else { // current.Length < length
						// Replace the current span and try again with next
						current.Value = value;
						// Because spans are contiguous, the next span begins at exactly this new
						// startIndex, so the branch above handles it on the next pass.
						startIndex += current.Length;
						length -= current.Length;
					}
				} else {
					if (current.ContainsIndex(startIndex)) {
						int offset = startIndex - current.Start;
						if (offset > 0) {
							// Split the current Span
							list.Insert(i + 1, new Span<T>() {
								Start = startIndex,
								Length = current.Length - offset,
								Value = current.Value
							});
							// The left part keeps the old value; the right part is handled by the
							// next iteration.
							current.Length = offset;
						}
					}
				}
			}
		}
		/// <summary>
		/// Each pass compares span i with span i+1 using the given comparison and, when they are
		/// equal, extends span i by the length of the next and removes it.
		/// </summary>
		static void MergeSameValues<T>(List<Span<T>> list, Func<T, T, bool> areSame) {
			for (int i = 0; i < list.Count; i++) {
				// Stops at the last span so list[i + 1] is never read past the end.
				if (i + 1 == list.Count)
					return;
				if (areSame(list[i].Value, list[i + 1].Value)) {
					list[i].Length = list[i].Length + list[i + 1].Length;
					list.RemoveAt(i + 1);
				}
			}
		}
		/// <summary>
		/// A half-open run [Start, Start + Length) of one value; being a reference type, it lets
		/// SetValue edit spans in place.
		/// </summary>
		class Span<T> {
			public int Start;
			public int Length;
			public T Value;
			public bool ContainsIndex(int index) {
				return index >= Start && index < Start + Length;
			}
			/// <summary>
			/// True when index is one past the span's last character, which is where
			/// FormattedValues cuts.
			/// </summary>
			public bool EndsAt(int index) {
				return index == Start + Length;
			}
		}
	}
	/// <summary>
	/// One piece of output text with a single font and a color that already includes any opacity.
	/// </summary>
	public class FormattedString {
		FormattedStringFont _Font;
		DD.Color _Color;
		string _Value;
		public FormattedString(string value, FormattedStringFont font, DD.Color color) {
			_Value = value;
			_Font = font;
			_Color = color;
		}
		public string Value {
			get { return _Value; }
		}
		public DD.Color Color {
			get { return _Color; }
		}
		public FormattedStringFont Font {
			get { return _Font; }
		}
	}
}
