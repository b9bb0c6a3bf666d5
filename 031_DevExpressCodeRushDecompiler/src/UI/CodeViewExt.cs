using DevExpress.Xpf.CodeView;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.UI.CodeView {
	/// <summary>Roslyn's text spans as the code view's spans.</summary>
	public static class CodeViewExt {
		public static Span Convert(this TextSpan span) => new Span(span.Start, span.Length);
	}
}
