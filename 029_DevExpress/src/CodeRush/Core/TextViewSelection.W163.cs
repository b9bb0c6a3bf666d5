using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	/// <summary>The source model's extraction helpers over a view's selection.</summary>
	public static class SelectionExtractionExtensions
	{
		/// <summary>The nodes under scope that the selection covers (SourceModelExtensions.GetExtractionNodes over its range).</summary>
		public static LanguageElementCollection GetExtractionNodes(this LanguageElement scope, TextViewSelection selection, bool partly)
		{
			return scope.GetExtractionNodes(selection == null ? SourceRange.Empty : selection.Range, partly);
		}
	}
}
