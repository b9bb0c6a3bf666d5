using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// Marks a qualified name whose namespace is to be imported by the document (a using directive or Imports
	/// statement added), so that the name can then be simplified.
	/// </summary>
	public static class AddUsingOrImportAnnotations {
		public const string Kind = "DevExpress.AddUsingOrImport";
		public static readonly SyntaxAnnotation Annotation = new SyntaxAnnotation(Kind);
	}
}
