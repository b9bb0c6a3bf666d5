namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>
		/// The text to delete when the element alone is cut out (a statement, a guard clause): its
		/// range, widened to its whole lines, line break included, where only white space stands
		/// before it on its first line and after it on its last, so no blank line stays. Without
		/// the document's text it is the element's range.
		/// </summary>
		public SourceRange GetCutRange()
		{
			return WidenToWholeLines(Range);
		}
	}
}
