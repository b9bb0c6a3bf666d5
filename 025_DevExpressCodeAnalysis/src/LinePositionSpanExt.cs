using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis {
	public static class LinePositionSpanExt {
		/// <summary>The span starts at or after the other one's end.</summary>
		public static bool StartsAfter(this LinePositionSpan span, LinePositionSpan other) => span.Start >= other.End;
		/// <summary>The other span lies within this one.</summary>
		public static bool Contains(this LinePositionSpan span, LinePositionSpan other) => span.Start <= other.Start && other.End <= span.End;
	}
}
