using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Annotations.CodeStyle {
	/// <summary>
	/// Marks a node that a change generated and that the user's code style (type names, braces, qualification) is to be
	/// applied to.
	/// </summary>
	public static class ApplyCodeStyleAnnotation {
		public const string Kind = "DevExpress.ApplyCodeStyle";
		public static readonly SyntaxAnnotation Annotation = new SyntaxAnnotation(Kind);
	}
}
