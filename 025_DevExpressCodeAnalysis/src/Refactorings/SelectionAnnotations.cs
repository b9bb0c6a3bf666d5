using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// Where the caret and the selection go once a change is applied: the caret before the node marked with
	/// <see cref="CaretAnnotation"/>, the selection over the node marked with <see cref="SelectionAnnotation"/>; the
	/// span marked with <see cref="InitSpanAnnotation"/> is the one a text field starts with, and
	/// <see cref="SelectionForInitAnnotation"/> the part of it selected first.
	/// </summary>
	public static class SelectionAnnotations {
		public const string CaretKind = "DevExpress.Caret";
		public const string SelectionKind = "DevExpress.Selection";
		public const string InitSpanKind = "DevExpress.InitSpan";
		public const string SelectionForInitKind = "DevExpress.SelectionForInit";
		public static readonly SyntaxAnnotation CaretAnnotation = new SyntaxAnnotation(CaretKind);
		public static readonly SyntaxAnnotation SelectionAnnotation = new SyntaxAnnotation(SelectionKind);
		public static readonly SyntaxAnnotation InitSpanAnnotation = new SyntaxAnnotation(InitSpanKind);
		public static readonly SyntaxAnnotation SelectionForInitAnnotation = new SyntaxAnnotation(SelectionForInitKind);
	}
}
