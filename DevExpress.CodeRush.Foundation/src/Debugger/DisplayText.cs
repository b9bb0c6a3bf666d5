using System;

namespace DevExpress.CodeRush.Foundation.Debugger {
	/// <summary>
	/// A runtime value's text as the debug visualizer shows it, with its format parts: (start, length) pairs that mark
	/// the spans of the text that stand for the value itself (the rest, such as separators, may be faded).
	/// </summary>
	public class DisplayText {
		public DisplayText(string value, Tuple<int, int>[] formatParts) {
			Value = value;
			FormatParts = formatParts ?? new Tuple<int, int>[0];
		}
		public string Value { get; }
		public Tuple<int, int>[] FormatParts { get; }
		public override string ToString() => Value;
	}
}
