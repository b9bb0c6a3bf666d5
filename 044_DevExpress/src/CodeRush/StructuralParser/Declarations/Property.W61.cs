namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Property
	{
		/// <summary>
		/// Takes the parentheses of a parameter list from another property's ParensRange (its
		/// first and last characters); an empty range leaves the property without parentheses.
		/// </summary>
		public void SetParensRange(SourceRange range)
		{
			if (range.IsEmpty)
			{
				ParamOpenRange = SourceRange.Empty;
				ParamCloseRange = SourceRange.Empty;
				return;
			}
			ParamOpenRange = new SourceRange(range.Start, range.Start.OffsetPoint(0, 1));
			ParamCloseRange = new SourceRange(range.End.OffsetPoint(0, -1), range.End);
		}
	}
}
