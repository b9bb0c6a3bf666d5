using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis {
	public static class SyntaxNodeFormattingExt {
		/// <summary>
		/// The span widened to the whole tokens it touches, from the start of the first one's line to the end of the
		/// last one, so that a formatter given part of a construct formats it whole.
		/// </summary>
		public static TextSpan AdjustFormattingSpan(this SyntaxNode root, TextSpan span) {
			if(root == null)
				return span;
			TextSpan full = root.FullSpan;
			int start = Math.Max(full.Start, Math.Min(span.Start, full.End));
			int end = Math.Max(start, Math.Min(span.End, full.End));
			SyntaxToken first = root.FindToken(start);
			SyntaxToken last = root.FindToken(end > start ? end - 1 : end);
			SourceText text = root.SyntaxTree?.GetText();
			int adjustedStart = Math.Min(start, first.SpanStart);
			if(text != null)
				adjustedStart = text.Lines.GetLineFromPosition(adjustedStart).Start;
			int adjustedEnd = Math.Max(end, last.Span.End);
			return TextSpan.FromBounds(adjustedStart, Math.Min(adjustedEnd, full.End));
		}
	}
}
