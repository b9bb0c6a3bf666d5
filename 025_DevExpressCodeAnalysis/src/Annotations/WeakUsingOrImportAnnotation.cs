using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Annotations {
	/// <summary>
	/// Marks a using directive or Imports statement that a change added or touched and that is kept only while the
	/// document still needs it: the code manager removes it after the change when the compiler reports it unused or
	/// repeated.
	/// </summary>
	public static class WeakUsingOrImportAnnotation {
		public const string Kind = "DevExpress.WeakUsingOrImport";
		public static readonly SyntaxAnnotation Annotation = new SyntaxAnnotation(Kind);
	}
}
