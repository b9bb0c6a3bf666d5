namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting
{
	public partial class FormattingElements
	{
		/// <summary>Appends one space.</summary>
		public void AddWhiteSpace()
		{
			Add(new FormattingElement(FormattingElementType.WS));
		}
	}
}
