using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Annotations {
	/// <summary>
	/// Marks a type declaration that a refactoring moved, so that it can be found again in the changed tree.
	/// </summary>
	public static class MoveTypeToFileAnnotation {
		public const string Kind = "DevExpress.MoveTypeToFile";
		public static readonly SyntaxAnnotation Annotation = new SyntaxAnnotation(Kind);
	}
}
