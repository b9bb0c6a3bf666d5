using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// Marks a node where a change leaves a marker, the place the user can jump back to once done with the change.
	/// </summary>
	public static class MarkersAnnotation {
		public const string Kind = "DevExpress.Marker";
		public static readonly SyntaxAnnotation MarkerAnnotation = new SyntaxAnnotation(Kind);
	}
}
