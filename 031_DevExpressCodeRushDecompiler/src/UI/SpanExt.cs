using DevExpress.Xpf.CodeView;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.UI.CodeView.RoslynImpl {
	/// <summary>Roslyn's text spans as the code view's spans.</summary>
	public static class SpanExt {
		public static Span Convert(this TextSpan span) => new Span(span.Start, span.Length);
	}
}
