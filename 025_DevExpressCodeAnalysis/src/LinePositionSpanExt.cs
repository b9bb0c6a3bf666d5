using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis {
	public static class LinePositionSpanExt {
		/// <summary>The span starts at or after the other one's end.</summary>
		public static bool StartsAfter(this LinePositionSpan span, LinePositionSpan other) => span.Start >= other.End;
		/// <summary>The other span lies within this one.</summary>
		public static bool Contains(this LinePositionSpan span, LinePositionSpan other) => span.Start <= other.Start && other.End <= span.End;
		/// <summary>The position (a line and a character in it) lies within the span, its ends included.</summary>
		public static bool Contains(this LinePositionSpan span, int line, int character) {
			var position = new LinePosition(line, character);
			return span.Start <= position && position <= span.End;
		}
	}
}
