using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// One line of an expression: the part of the expression on that line (Span, leading and trailing white space
	/// left out), the part its value is shown for (PreferredSpan: the line's last part for a member access or call, the
	/// whole part otherwise) and the part the value may cover without overlapping its neighbours (SafeSpan).
	/// </summary>
	public class ExpressionLineInfo {
		public ExpressionLineInfo(TextSpan span, TextSpan preferredSpan, TextSpan safeSpan) {
			Span = span;
			PreferredSpan = preferredSpan;
			SafeSpan = safeSpan;
		}

		public TextSpan Span { get; }
		public TextSpan PreferredSpan { get; }
		public TextSpan SafeSpan { get; }
	}
}
