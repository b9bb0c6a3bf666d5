namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// The element whose body holds the statement this element stands in: the nearest statement with a body, anonymous
		/// method or member with code (split initialization from declaration scans its nodes); see GetParentCodeBlock.
		/// </summary>
		public LanguageElement GetParentingStatementParent()
		{
			return GetParentCodeBlock();
		}
	}
}
